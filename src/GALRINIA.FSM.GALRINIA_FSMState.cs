/*
 * Base state with an empty hook for every state-machine callback, keeping the constructor's
 * subject for derived states.
 */
using UnityEngine;

public class GALRINIA_FSMState<T> : GALRINIA_IFSMState
{
    protected T subject     = default(T);
    
    public GALRINIA_FSMState( T subj )
    {
        subject = subj;
    }
    
    public virtual void Enter()		{}
    
    public virtual void Update()	{}
    
    public virtual void Exit()		{}
    
    public virtual void Pause()		{}
    
    public virtual void Unpause()	{}
}
