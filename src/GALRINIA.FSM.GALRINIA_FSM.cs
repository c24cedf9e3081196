/*
 * Keeps states on a stack and runs only the top one each Update. SwitchState exits and replaces
 * the top state, PushState pauses the top and stacks the new state, and PopState exits the top and
 * unpauses the state below it.
 */
using System.Collections.Generic;

public class GALRINIA_FSM
{
	private Stack< GALRINIA_IFSMState > statesStack = new Stack< GALRINIA_IFSMState >();

	public GALRINIA_IFSMState CurrentState
    {
		get
        {
            if( statesStack.Count > 0 )
            {
                return statesStack.Peek();
            }
            return null;
        }
    }
    
	public void Update()
	{
		if( statesStack.Count > 0 )
		{
			statesStack.Peek().Update();
		}
	}

	public void SwitchState( GALRINIA_IFSMState newState )
	{
		if( statesStack.Count > 0 )
		{
			GALRINIA_IFSMState oldState = statesStack.Pop();
			oldState.Exit();
		}
		
		// Enter runs before the push, so inside Enter CurrentState still returns the state below,
		// or null on an empty stack.
		newState.Enter();
		statesStack.Push( newState );
	}
	
	public void PushState(GALRINIA_IFSMState newState )
	{
		if( statesStack.Count > 0 )
		{
			GALRINIA_IFSMState oldState = statesStack.Peek();
			oldState.Pause();
		}
		
		newState.Enter();
		statesStack.Push( newState );
	}
	
	public void PopState()
	{
		if( statesStack.Count > 0 )
		{
			GALRINIA_IFSMState poppedState = statesStack.Pop();
			poppedState.Exit();
		}
		
		if( statesStack.Count > 0 )
		{
			GALRINIA_IFSMState currState = statesStack.Peek();
			currState.Unpause();
		}
	}
}
