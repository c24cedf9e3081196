/// <summary>
/// <para>Finite state machine for gameplay logic.</para>
/// <para>See the following link for an introduction to the design pattern.</para>
/// <para>http://gameprogrammingpatterns.com/state.html</para>
/// <para>This version differs from the GP-pattern in that the states aren't kept track of
/// with a stack here.</para>
/// </summary>
public interface GALRINIA_IFSMState
{
	/// <summary>
	/// <para>Called when state is entered from another state.</para>
	/// </summary>
	void Enter();
	
	
	/// <summary>
	/// <para>Called most every frame.</para>
	/// </summary>
	void Update();
	
	
	/// <summary>
	/// <para>Called when state is exited.</para>
	/// </summary>
	void Exit();
	
	
	/// <summary>
	/// <para>Called when another state is entered on top of this state.</para>
	/// <para>Usefull for implementing overlays/menus.</para>
	/// </summary>
	void Pause();
	
	
	/// <summary>
	/// <para>Called when an underlying state exits and puts this state on top of the stack.</para>
	/// <para>In this case, old state isn't exited, so gameplay state isn't restarted.</para>
	/// </summary>
	void Unpause();
}
