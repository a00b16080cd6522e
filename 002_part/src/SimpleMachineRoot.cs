using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The machine screen: its UI, its sound, the logic of the machine it plays, the machine view and
/// the bonus screens below it, the transitions between them, and autospin. The machine view spins
/// again by itself while autospin is on, while forced stops are left (the force-spin list testers
/// play), and while the engine says a spin keeps going (respins).
/// </summary>
public class SimpleMachineRoot : MonoBehaviour
{
    public UILogic UI;

    public SimpleMachineView MachineView;

    public List<SimpleTransition> Transitions = new List<SimpleTransition>();

    public SlotLogic Logic { get; private set; }

    public SlotsAudioManager Sound
    {
        get { return SlotsAudioManager.Instance; }
    }

    /// <summary>
    /// The machine played last: the machine view's, or a bonus screen's.
    /// </summary>
    public ISlotMachine LastMachine { get; private set; }

    public bool IsAutospinning { get; private set; }

    private readonly Queue<List<int>> forcedStops = new Queue<List<int>>();
    private bool keepGoing;

    /// <summary>
    /// Sets the screen up for the machine: the machine view gets it, the bar its bets, the bet and
    /// the balance, the spin button its click, and the machine's progressives start.
    /// </summary>
    public void Init(ISlotMachine machine)
    {
        this.Logic = new SlotLogic(machine.Config);
        this.LastMachine = machine;
        User user = UserManager.Instance.User;
        // A bet this machine doesn't offer gives way to its first.
        if (!machine.Config.Bets.Exists(b => b.BetAmount == user.BetAmount))
        {
            user.SetBet(machine.Config.Bets[0].BetAmount, 0);
        }
        this.UI.CurrentSlotMachineUI.Bets = machine.Config.Bets;
        this.UI.CurrentSlotMachineUI.UpdateBet();
        this.UI.CurrentSlotMachineUI.UpdateCredits(user.Credits);
        PersistedLogicManager.Instance.AddScalingProgManager(machine.Config);
        this.UI.CurrentSlotMachineUI.BottomUIOverride.SpinButton.OnClick += this.SpinClicked;
        this.MachineView.Init(machine, this);
    }

    /// <summary>
    /// The spin button spins, or stops the reels that turn.
    /// </summary>
    private void SpinClicked()
    {
        if (!this.MachineView.TrySkip())
        {
            this.MachineView.Spin();
        }
    }

    public SlotConfig GetSlotConfig()
    {
        return this.Logic.Config;
    }

    public string GetMachineName()
    {
        return this.Logic.Config.Name;
    }

    /// <summary>
    /// The transition of that name, or null when the screen has none.
    /// </summary>
    public SimpleTransition FindTransition(string name)
    {
        return this.Transitions.Find(t => t.name == name);
    }

    public void SetLastMachine(ISlotMachine machine)
    {
        this.LastMachine = machine;
    }

    public void StartAutospin()
    {
        this.IsAutospinning = true;
        StartCoroutine(this.SpinOn());
    }

    public void StopAutospin()
    {
        this.IsAutospinning = false;
    }

    /// <summary>
    /// The next spins stop at these centre-row positions, one list per spin, and play on by
    /// themselves.
    /// </summary>
    public void ForceAutospin(params List<int>[] stops)
    {
        foreach (List<int> spinStops in stops)
        {
            this.forcedStops.Enqueue(spinStops);
        }
        StartCoroutine(this.SpinOn());
    }

    /// <summary>
    /// Drops the forced stops left and a pending respin, so nothing spins by itself but autospin.
    /// </summary>
    public void DisableForceAutospin()
    {
        this.forcedStops.Clear();
        this.keepGoing = false;
    }

    /// <summary>
    /// The stops the next spin is forced to, or null for a free draw.
    /// </summary>
    public List<int> NextForcedStops()
    {
        return this.forcedStops.Count > 0 ? this.forcedStops.Dequeue() : null;
    }

    /// <summary>
    /// The machine view tells of each spin that stopped: one the engine keeps going spins again.
    /// </summary>
    public void SpinStopped(Spin spin)
    {
        this.keepGoing = spin.KeepGoing;
        StartCoroutine(this.SpinOn());
    }

    /// <summary>
    /// The spin button takes clicks, or doesn't.
    /// </summary>
    public void EnableDisableUIButtons(bool enable)
    {
        this.UI.CurrentSlotMachineUI.BottomUIOverride.SpinButton.enabled = enable;
    }

    /// <summary>
    /// Autospin plays the machine played last: a bonus screen's machine gets one spin as its
    /// screen shows, the machine view's spins on. It waits a frame, so the views take a stop
    /// first and a click in between may still stop it.
    /// </summary>
    private IEnumerator SpinOn()
    {
        yield return null;
        if (this.MachineView.IsSpinning || !(this.IsAutospinning || this.keepGoing || this.forcedStops.Count > 0))
        {
            yield break;
        }
        if (this.LastMachine != this.MachineView.Machine)
        {
            foreach (SimpleMachineFeature bonus in GetComponentsInChildren<SimpleMachineFeature>())
            {
                if (bonus.Machine == this.LastMachine)
                {
                    this.StopAutospin();
                    bonus.DoSpin(new FeatureActionResult { CurrentView = this.MachineView });
                }
            }
            yield break;
        }
        this.keepGoing = false;
        // A player who can't pay the bet any more stops autospinning.
        if (!this.MachineView.Spin())
        {
            this.StopAutospin();
            this.forcedStops.Clear();
        }
    }
}
