/*
 * Animates one enemy between grid cells. StartMovement sets a target and switches the state
 * machine to the moving state, whose Update calls UpdateMovement each frame until the eased move
 * ends and the enemy returns to idle.
 */
using UnityEngine;

public class WAH_EnemyVis : GALRINIA_BaseBehaviour 
{
	public float MovementDuration = 0.75f;

	private WAH_EnemyVis_IdleState m_rIdleState;
	private WAH_EnemyVis_MovingState m_rMovingState;
	private Vector3 m_vStartingPos = Vector3.zero;
	private Vector3 m_vCurrentPos = Vector3.zero;
	private Vector3 m_vDestinationPos = Vector3.zero;
	private float m_fMovementCounter;
	private Transform m_rTransform;
	private Animator m_rAnimator;


	public Vector3 CurrentPos
	{
		get
		{
			return m_vCurrentPos;
		}
	}


	public void StartMovement( Vector3 vDestPos )
	{
		m_vStartingPos = m_vCurrentPos;
		m_vDestinationPos = vDestPos;
		m_fMovementCounter = MovementDuration;

		m_rAnimator.SetTrigger("Walk");
		m_rFsm.SwitchState(m_rMovingState);
	}


	/// <summary>
	/// fTime rises from 0 to 1 as the counter runs down; with MovementDuration 0.75, after 0.375 s
	/// fTime is 0.5 before OutCubic easing. The counter is clamped at 0, so fTime stops at 1.
	/// </summary>
	public void UpdateMovement()
	{
		m_fMovementCounter -= Time.deltaTime;
		if (m_fMovementCounter <= 0.0f)
		{
			m_fMovementCounter = 0.0f;
		}

		float fTime = 1.0f - (m_fMovementCounter / MovementDuration);
		m_vCurrentPos = GALRINIA_Math.Interpolation.Vector3UncappedLerp( 
							m_vStartingPos, 
							m_vDestinationPos, 
							GALRINIA_Math.Interpolation.Time.OutCubic( fTime ) );
		m_rTransform.localPosition = m_vCurrentPos;

		if (m_fMovementCounter <= 0.0f)
		{
			m_rFsm.SwitchState(m_rIdleState);
		}
	}


	/// <summary>
	/// Places the enemy at once, with no animation or state change.
	/// </summary>
	public void SetPosition(Vector3 vPos)
	{
		m_vDestinationPos = m_vCurrentPos = vPos;
		m_rTransform.localPosition = m_vCurrentPos;
	}


	public override void Awake()
	{
		base.Awake(); 

		m_rIdleState = new WAH_EnemyVis_IdleState(this);
		m_rMovingState = new WAH_EnemyVis_MovingState(this);
		m_rTransform = this.transform;
		m_rAnimator = GetComponent<Animator>();

		m_rFsm.SwitchState(m_rIdleState);
	}
}
