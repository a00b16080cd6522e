using System;
using Engine;
using UnityEngine;

/// <summary>
/// The base of a bonus screen: the view of a bonus machine on the machine screen. Its spin queues
/// the operations the round plays through, one after another; OnIdle runs once they are done.
/// </summary>
public abstract class SimpleMachineFeature : MonoBehaviour
{
    public ISlotMachine Machine { get; private set; }

    public SimpleMachineRoot Root { get; private set; }

    /// <summary>
    /// Runs when the bonus has played out its operations and waits for the next spin.
    /// </summary>
    public Action OnIdle;

    private OperationQueue operationQueue;

    protected OperationQueue OperationQueue
    {
        get
        {
            if (this.operationQueue == null)
            {
                this.operationQueue = new OperationQueue(this);
            }
            return this.operationQueue;
        }
    }

    public virtual void Init(ISlotMachine machine, SimpleMachineRoot root)
    {
        this.Machine = machine;
        this.Root = root;
    }

    public abstract void DoSpin(FeatureActionResult spin);

    /// <summary>
    /// A bonus screen that shows is the machine the screen plays.
    /// </summary>
    protected void OnEnable()
    {
        if (this.Root != null)
        {
            this.Root.SetLastMachine(this.Machine);
        }
    }

    /// <summary>
    /// Drops the operations still waiting, so a screen about to show starts afresh.
    /// </summary>
    public void FlushBackgroundQueue()
    {
        this.OperationQueue.Clear();
    }

    /// <summary>
    /// Ends the round: it pays its total win unless its spins have paid it already, the bar shows
    /// the total, and the machine view is the machine played again.
    /// </summary>
    protected void FinalizeExitBonus(double totalWin, bool alreadyPaid)
    {
        if (!alreadyPaid)
        {
            UserManager.Instance.User.UpdateResource(new Resource { Name = "Credits", Count = totalWin });
        }
        this.Root.UI.CurrentSlotMachineUI.UpdateWin(totalWin, false);
        this.Root.SetLastMachine(this.Root.MachineView.Machine);
    }
}
