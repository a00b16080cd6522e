using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The steps a bonus screen plays through, one after another. Push adds a step; Append adds an
/// operation to the last step, to run along with it, and a step is done when all its operations
/// are. Execute starts the steps; OnQueueEmpty runs when the last one is done.
/// </summary>
public class OperationQueue
{
    private readonly MonoBehaviour owner;
    private readonly List<List<Operation>> steps = new List<List<Operation>>();
    private int running;

    public OperationQueue(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    public event Action OnQueueEmpty;

    public void Push(Operation operation)
    {
        this.steps.Add(new List<Operation> { operation });
    }

    public void Append(Operation operation)
    {
        if (this.steps.Count == 0)
        {
            this.Push(operation);
            return;
        }
        this.steps[this.steps.Count - 1].Add(operation);
    }

    /// <summary>
    /// Starts the first step, unless one runs already.
    /// </summary>
    public void Execute()
    {
        if (this.running == 0)
        {
            this.RunNextStep();
        }
    }

    /// <summary>
    /// Drops the steps not started yet.
    /// </summary>
    public void Clear()
    {
        this.steps.Clear();
    }

    private void RunNextStep()
    {
        if (this.steps.Count == 0)
        {
            if (this.OnQueueEmpty != null)
            {
                this.OnQueueEmpty();
            }
            return;
        }

        List<Operation> step = this.steps[0];
        this.steps.RemoveAt(0);
        this.running = step.Count;
        foreach (Operation operation in step)
        {
            operation.Completed += this.OperationCompleted;
            operation.Execute(this.owner);
        }
    }

    private void OperationCompleted()
    {
        this.running--;
        if (this.running == 0)
        {
            this.RunNextStep();
        }
    }
}
