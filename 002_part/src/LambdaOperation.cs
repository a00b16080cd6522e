using System;
using UnityEngine;

/// <summary>
/// Runs a piece of code and is done.
/// </summary>
public class LambdaOperation : Operation
{
    private readonly Action action;

    public LambdaOperation(Action action)
    {
        this.action = action;
    }

    public override void Execute(MonoBehaviour owner)
    {
        this.action();
        Complete();
    }
}
