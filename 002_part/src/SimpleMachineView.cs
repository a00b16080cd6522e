using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;
using UnityEngine.Audio;
using ZallaTix;

/// <summary>
/// A machine's reels on the screen. Spin spins its machine for the player at the player's bet;
/// the views hear of the spin as it starts, the reels turn for SpinTime seconds (TrySkip stops
/// them at once), then they show the spin's symbols, the bar rolls up the win, the random wild
/// multiplier view shows the spin's multiplier, the respin counter counts the engine's respins
/// and the views hear that the spin stopped.
/// </summary>
public class SimpleMachineView : MonoBehaviour
{
    public delegate void OnSpinStartBroadcast(Spin spin);

    public delegate void OnSpinStoppedBroadcast(Spin spin);

    public event OnSpinStartBroadcast OnSpinStartReceiver;

    public event OnSpinStoppedBroadcast OnSpinStoppedReceiver;

    public List<SimpleReelView> Reels;

    public float SpinTime = 1f;

    public AudioClip Music;
    public AudioMixerGroup MusicMixer;
    public bool LoopMusic = true;

    public ISlotMachine Machine { get; private set; }

    public SimpleMachineRoot Root { get; private set; }

    /// <summary>
    /// The last spin, while it turns and after it stopped.
    /// </summary>
    public Spin CurrentSpin { get; private set; }

    public bool IsSpinning { get; private set; }

    private Action onInit;
    private RespinCounterDialog respinCounter;
    private int respins;

    public void Init(ISlotMachine machine, SimpleMachineRoot root)
    {
        this.Machine = machine;
        this.Root = root;
        if (this.onInit != null)
        {
            Action subscribers = this.onInit;
            this.onInit = null;
            subscribers();
        }
    }

    /// <summary>
    /// Runs the callback once the view has its machine: now, if it has it already.
    /// </summary>
    public void SubscribeToInit(Action callback)
    {
        if (this.Machine != null)
        {
            callback();
        }
        else
        {
            this.onInit += callback;
        }
    }

    public AudioClip GetCurrentMusic()
    {
        return this.Music;
    }

    public AudioMixerGroup GetCurrentMusicMixer()
    {
        return this.MusicMixer;
    }

    public bool ShouldLoopCurrentMusic()
    {
        return this.LoopMusic;
    }

    /// <summary>
    /// Spins unless the reels still turn or the player can't pay the bet. The engine charges the
    /// bet and grants the win at once; the balance on show leaves the win out until the reels stop.
    /// </summary>
    public bool Spin()
    {
        User user = UserManager.Instance.User;
        if (this.IsSpinning || !this.Machine.CanSpin(user.BetAmount, user))
        {
            return false;
        }

        SpinOptions options = new SpinOptions();
        options.FinalPositionsOverride = this.Root.NextForcedStops();
        SlotLogic.PrespinSetup(this.Root.Logic.Config, options);
        Spin spin = this.Machine.Spin(user.BetAmount, user, options);
        SlotLogic.PostSpinSetup(this.Root.Logic.Config, options);

        this.CurrentSpin = spin;
        this.IsSpinning = true;
        this.Root.SetLastMachine(this.Machine);
        SlotMachineUI ui = this.Root.UI.CurrentSlotMachineUI;
        ui.SetSpinButtonState(StateButtonState.SpinningState, null);
        ui.UpdateWin(0, false);
        ui.UpdateCredits(user.Credits - spin.GetCreditsAwarded());

        if (this.OnSpinStartReceiver != null)
        {
            this.OnSpinStartReceiver(spin);
        }
        StartCoroutine(this.StopAfterSpinTime(spin));
        return true;
    }

    /// <summary>
    /// Stops turning reels at once; false when they are still.
    /// </summary>
    public bool TrySkip()
    {
        if (!this.IsSpinning)
        {
            return false;
        }
        this.Stop(true);
        return true;
    }

    private IEnumerator StopAfterSpinTime(Spin spin)
    {
        yield return new WaitForSeconds(this.SpinTime);
        // A skipped spin has stopped already, and a later one may be turning by now.
        if (this.IsSpinning && this.CurrentSpin == spin)
        {
            this.Stop(false);
        }
    }

    private void Stop(bool skipped)
    {
        Spin spin = this.CurrentSpin;
        this.IsSpinning = false;
        for (int i = 0; i < this.Reels.Count; i++)
        {
            this.Reels[i].ShowSymbols(spin.Result.MachineSymbols[i]);
        }

        double won = spin.GetCreditsAwarded();
        SlotMachineUI ui = this.Root.UI.CurrentSlotMachineUI;
        ui.UpdateWin(won, won > 0);
        ui.UpdateCreditsManual(UserManager.Instance.User.Credits);
        ui.SetSpinButtonState(StateButtonState.SpinState, null);

        this.ShowRandomWildMultiplier(spin, skipped);
        this.ShowRespinCounter(spin);

        // Forced stops and the engine's own respins play on by themselves.
        this.Root.SpinStopped(spin);

        if (this.OnSpinStoppedReceiver != null)
        {
            this.OnSpinStoppedReceiver(spin);
        }
    }

    /// <summary>
    /// A spin whose wilds multiplied its win shows the multiplier (or each wild's) on the random
    /// wild multiplier view, for the view's EndDelay; other spins leave the view as it is.
    /// </summary>
    private void ShowRandomWildMultiplier(Spin spin, bool skipped)
    {
        RandomWildMultiplierFeatureView view = GetComponent<RandomWildMultiplierFeatureView>();
        List<RandomWildMultiplierDisplayMechanic> mechanics = spin.Result.DisplayMechanics.OfType<RandomWildMultiplierDisplayMechanic>().ToList();
        if (view == null || mechanics.Count == 0)
        {
            return;
        }

        RandomWildSymbolMultiplierFeatureView symbolView = view as RandomWildSymbolMultiplierFeatureView;
        if (symbolView != null)
        {
            symbolView.DisplayMechanics = mechanics.OfType<RandomWildSymbolMultiplierDisplayMechanic>().ToList();
            symbolView.Activate(spin);
            symbolView.StartDeactivate(skipped, spin);
        }
        else
        {
            view.Multiplier = mechanics[0].Multiplier;
            view.Activate();
            view.StartDeactivate(skipped);
        }
    }

    /// <summary>
    /// On a machine that shows its respin counter, a spin the engine keeps going opens the counter
    /// at the first respin, and each respin after counts on; it closes once the respins end.
    /// </summary>
    private void ShowRespinCounter(Spin spin)
    {
        if (!this.Machine.Config.ShowRespinCounter)
        {
            return;
        }
        if (spin.KeepGoing)
        {
            this.respins++;
            if (this.respinCounter == null)
            {
                DialogManager dialogs = this.Root.UI.DialogManager;
                this.respinCounter = dialogs.CreateAndQueueDialog<RespinCounterDialog>("RespinCounterDialog", true, "DialogPrefabs/");
                this.respinCounter.DialogManager = dialogs;
                this.respinCounter.Init(this.respins);
            }
            else
            {
                this.respinCounter.SetCounterText(this.respins);
            }
        }
        else if (this.respinCounter != null)
        {
            this.respinCounter.Close();
            this.respinCounter = null;
            this.respins = 0;
        }
    }
}
