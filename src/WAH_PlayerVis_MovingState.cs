/*
 * Player moving state: each frame it advances the player's move through UpdateMovement.
 */
using UnityEngine;

public class WAH_PlayerVis_MovingState : GALRINIA_FSMState<WAH_PlayerVis>
{
	public WAH_PlayerVis_MovingState(WAH_PlayerVis rSubj) : base(rSubj)
	{
	}


	public override void Update()
	{
		subject.UpdateMovement();
	}
}
