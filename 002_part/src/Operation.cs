using System;
using UnityEngine;

/// <summary>
/// One thing a bonus screen's OperationQueue does; it tells when it is done.
/// </summary>
public abstract class Operation
{
    public event Action Completed;

    /// <summary>
    /// Starts it; timed work runs as a coroutine of the owner.
    /// </summary>
    public abstract void Execute(MonoBehaviour owner);

    protected void Complete()
    {
        if (this.Completed != null)
        {
            this.Completed();
        }
    }
}
