/*
 * Lets players pick a player count from 1 to 6 with the vertical axis, and starts the game scene
 * on any key press.
 */
using UnityEngine;
using UnityEngine.UI;

public class WAH_MenuVis : MonoBehaviour 
{
	public Image BackGroundImage;
	public Text NumPlayersText;

	public float InputTreshold = 0.2f; 
	private bool m_bPressed; 

	private AudioSource m_rBlipSource;

	void Awake () 
	{
		NumPlayersText.text = WAH_SceneManager.Instance.NumPlayers.ToString();
		m_rBlipSource = GetComponent<AudioSource>();
	}


	void Update () 
	{
		if (Input.anyKeyDown)
		{
			m_rBlipSource.Play(); 
			Application.LoadLevel("game"); 
		}
		else
		{
			float fCurrVert = Input.GetAxis("Vertical"); 
			// The flag latches after each change until the axis returns inside InputTreshold, so
			// one push changes the count by exactly one. Down raises the count and up lowers it.
			if( m_bPressed )
			{
				if( Mathf.Abs(fCurrVert) < InputTreshold )
				{
					m_bPressed = false; 
				}
			}
			else
			{
				if( fCurrVert <= -InputTreshold && WAH_SceneManager.Instance.NumPlayers < 6 )
				{
					WAH_SceneManager.Instance.NumPlayers++;
					m_bPressed = true;
					m_rBlipSource.Play(); 
				}
				else if( fCurrVert >= InputTreshold && WAH_SceneManager.Instance.NumPlayers > 1 )
				{
					WAH_SceneManager.Instance.NumPlayers--;
					m_bPressed = true;
					m_rBlipSource.Play(); 
				}

				if( m_bPressed )
				{
					NumPlayersText.text = WAH_SceneManager.Instance.NumPlayers.ToString();
				}
			}
		}
	}
}
