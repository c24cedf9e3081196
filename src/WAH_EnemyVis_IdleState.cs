/// <summary>
/// Enemy idle state; it adds no per-frame work to its base state.
/// </summary>
public class WAH_EnemyVis_IdleState : GALRINIA_FSMState<WAH_EnemyVis>
{
	public WAH_EnemyVis_IdleState(WAH_EnemyVis rSubj) : base(rSubj)
	{
	}
}
