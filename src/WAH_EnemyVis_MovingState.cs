/// <summary>
/// Enemy moving state: each frame it advances the enemy's move through UpdateMovement.
/// </summary>
public class WAH_EnemyVis_MovingState : GALRINIA_FSMState<WAH_EnemyVis>
{
	public WAH_EnemyVis_MovingState(WAH_EnemyVis rSubj) : base(rSubj)
	{
	}


	public override void Update()
	{
		subject.UpdateMovement();
	}
}
