/*
 * Drives the player's visual. StartMovement eases it from its current position to a target over
 * MovementDuration: the moving state calls UpdateMovement each frame, then switches back to idle
 * at the end, which lets the board accept the next move. It also plays the step, fall and explode
 * sounds and animations.
 */
using UnityEngine;

public class WAH_PlayerVis : GALRINIA_BaseBehaviour 
{
	public float MovementDuration = 0.75f;
	public AudioClip StepsClip;
	public AudioClip FallClip;
	public AudioClip ExplodeClip;

	WAH_PlayerVis_IdleState m_rIdleState;
	WAH_PlayerVis_MovingState m_rMovingState;
	Vector3 m_vStartingPos = Vector3.zero;
	Vector3 m_vCurrentPos = Vector3.zero;
	Vector3 m_vDestinationPos = Vector3.zero;
	float m_fMovementCounter;
	private Transform m_rTransform;
	private Animator m_rAnimator;
	private AudioSource m_rAudioSource;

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
		m_rAudioSource.clip = StepsClip;
		m_rAudioSource.Play();
		m_rFsm.SwitchState(m_rMovingState);
	}


	public void UpdateMovement()
	{
		// The counter is clamped at 0, so fTime, which is 1 minus the remaining fraction of
		// MovementDuration, never passes 1.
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


	public void SetPosition(Vector3 vPos)
	{
		m_vDestinationPos = m_vCurrentPos = vPos;
		m_rTransform.localPosition = m_vCurrentPos;
	}


	public override void Awake()
	{
		base.Awake(); 

		m_rIdleState = new WAH_PlayerVis_IdleState(this);
		m_rMovingState = new WAH_PlayerVis_MovingState(this);
		m_rTransform = this.transform;
		m_rAnimator = GetComponent<Animator>();
		m_rAudioSource = GetComponent<AudioSource>();

		m_rFsm.SwitchState(m_rIdleState);
	}


	/// <summary>
	/// Explode and Fall only play a sound and an animation; they leave the state machine and the
	/// position unchanged.
	/// </summary>
	public void Explode()
	{
		m_rAudioSource.clip = ExplodeClip;
		m_rAudioSource.Play();
		m_rAnimator.SetTrigger("Explode");
	}


	public void Fall()
	{
		m_rAudioSource.clip = FallClip;
		m_rAudioSource.Play();
		m_rAnimator.SetTrigger("Fall");
	}
}
