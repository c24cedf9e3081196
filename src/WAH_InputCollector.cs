/*
 * Each frame, turns every player's analog axes into one direction code and combines them into a
 * single shared input, which the board uses to move the player. Instance is set in Awake.
 */
using UnityEngine;

public class WAH_InputCollector : GALRINIA_BaseBehaviour 
{
	private static WAH_InputCollector m_rInstance;

	public const int NoInput = 0;
	public const int UpInput = 1;
	public const int RightInput = 2;
	public const int DownInput = 3;
	public const int LeftInput = 4;

	public float DirectionTreshold = 0.6f;

	private int m_iCurrentTotalInput = NoInput;
	int[] m_iCurrentInputs;
	private int m_iNumPlayers;

	public static WAH_InputCollector Instance
	{
		get
		{
			return m_rInstance;
		}
	}


    public int CurrentTotalInput
	{
		get
		{
			return m_iCurrentTotalInput;
		}
	}


	public override void Awake()
	{
		base.Awake(); 

		m_iNumPlayers = WAH_SceneManager.Instance.NumPlayers;
		m_iCurrentInputs = new int[m_iNumPlayers];
		m_rInstance = this;
	}

		
	public override void Update()
	{
		base.Update();

		for (int i = 0; i < m_iNumPlayers; ++i)
		{
			Vector2 vAxis = Vector2.zero;
			vAxis.x = Input.GetAxis("Horizontal" + i);
			vAxis.y = Input.GetAxis("Vertical" + i);

			m_iCurrentInputs[i] = NoInput;
			// Checks run up, right, down, left, and the first axis past DirectionTreshold in that
			// order wins; for example, x 0.9 with y -0.9 gives Right.
			if (vAxis.y > DirectionTreshold)
			{
				m_iCurrentInputs[i] = UpInput;
			}
			else if (vAxis.x > DirectionTreshold)
			{
				m_iCurrentInputs[i] = RightInput;
			}
			else if (vAxis.y < -DirectionTreshold)
			{
				m_iCurrentInputs[i] = DownInput;
			}
			else if (vAxis.x < -DirectionTreshold)
			{
				m_iCurrentInputs[i] = LeftInput;
			}
		}

		// The total is a direction only if every player gives the same code: Up and Up gives Up,
		// while Up and Left gives NoInput. With no players it stays -1.
		int iCurrTotalInput = -1;

		for (int i = 0; i < m_iNumPlayers; ++i)
		{
			if (iCurrTotalInput == -1)
			{
				iCurrTotalInput = m_iCurrentInputs[i];
			}
			else if (iCurrTotalInput != m_iCurrentInputs[i])
			{
				iCurrTotalInput = NoInput;
				break;
			}
		}

		m_iCurrentTotalInput = iCurrTotalInput; 
	}


    public int GetCurrentInput( int iIdx )
	{
		return m_iCurrentInputs[iIdx];
	}
}
