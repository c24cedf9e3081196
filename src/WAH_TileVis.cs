/*
 * The board's fall checks read Fallen; Fall sets it and plays the tile's fall animation.
 */
using UnityEngine;

public class WAH_TileVis : MonoBehaviour 
{
	public bool Fallen; 

	Animator m_rAnimator;

	void Awake () 
	{
		m_rAnimator = GetComponent<Animator>();
	}


	public void Fall()
	{
		Fallen = true;
		m_rAnimator.SetTrigger("Fall");
	}
}
