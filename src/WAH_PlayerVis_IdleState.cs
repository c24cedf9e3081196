/*
 * Player idle state; it adds no per-frame work to its base state.
 */
using UnityEngine;

public class WAH_PlayerVis_IdleState : GALRINIA_FSMState<WAH_PlayerVis>
{
	public WAH_PlayerVis_IdleState(WAH_PlayerVis rSubj) : base(rSubj)
	{
	}
}
