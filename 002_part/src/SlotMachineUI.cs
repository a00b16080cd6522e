using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using UnityEngine;
using ZallaTix;

/// <summary>
/// The machine screen's bar: the player's balance, the bet and the last win, and the bottom bar
/// with the spin button.
/// </summary>
public class SlotMachineUI : MonoBehaviour
{
    public tk2dTextMesh CreditsDisplay;
    public tk2dTextMesh BetDisplay;
    public tk2dTextMesh WinDisplay;

    /// <summary>
    /// The bottom bar in use: the machine's own when it has one, else the standard one.
    /// </summary>
    public SlotMachineBottomUI BottomUIOverride;

    /// <summary>
    /// The bets the machine on the screen offers.
    /// </summary>
    public List<Bet> Bets { get; set; } = new List<Bet>();

    /// <summary>
    /// The bet on show: the player's.
    /// </summary>
    public double Bet
    {
        get { return UserManager.Instance.User.BetAmount; }
    }

    /// <summary>
    /// The balance on show; it may differ from the account while a win rolls up.
    /// </summary>
    public double ShownCredits
    {
        get { return this.shownCredits; }
        set
        {
            this.shownCredits = value;
            this.CreditsDisplay.text = Util.CreditFormat(value, false, false);
            this.CreditsDisplay.Commit();
        }
    }

    private double shownCredits;

    /// <summary>
    /// Shows the balance at once; bUpdateOverride shows it on the bottom bar's own display too.
    /// </summary>
    public void UpdateCredits(double credits, bool bUpdateOverride = false)
    {
        this.ShownCredits = credits;
        if (bUpdateOverride)
        {
            this.BottomUIOverride.CreditsDisplay.text = this.CreditsDisplay.text;
        }
    }

    /// <summary>
    /// Rolls the balance on show up (or down) to credits over rollupTime seconds.
    /// </summary>
    public void UpdateCreditsManual(double credits, float rollupTime = 1f, bool bUpdateOverride = false)
    {
        HOTween.To(this, rollupTime, new TweenParms().Prop("ShownCredits", credits));
        if (bUpdateOverride)
        {
            this.BottomUIOverride.CreditsDisplay.text = Util.CreditFormat(credits, false, false);
        }
    }

    /// <summary>
    /// Shows the win after delay seconds, with the rollup sound and a bulge of the win box when
    /// asked.
    /// </summary>
    public void UpdateWin(double win, bool playSound, bool playBulgeAnimation = false, float delay = 0)
    {
        if (delay > 0)
        {
            StartCoroutine(this.UpdateWinAfter(win, playSound, playBulgeAnimation, delay));
            return;
        }

        this.WinDisplay.text = Util.CreditFormat(win, false, false);
        if (playSound)
        {
            SlotsAudioManager.Instance.Play(Sound.CreditsRollup);
        }
        if (playBulgeAnimation)
        {
            Sequence bulge = new Sequence();
            bulge.Append(HOTween.To(this.WinDisplay.transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1f))));
            bulge.Append(HOTween.To(this.WinDisplay.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one)));
            bulge.Play();
        }
    }

    private IEnumerator UpdateWinAfter(double win, bool playSound, bool playBulgeAnimation, float delay)
    {
        yield return new WaitForSeconds(delay);
        this.UpdateWin(win, playSound, playBulgeAnimation);
    }

    public void UpdateBet()
    {
        this.BetDisplay.text = Util.CreditFormat(this.Bet, false, false);
    }

    /// <summary>
    /// The spin button takes clicks only in a state (none is a passing state, while the screen is
    /// busy); its label shows the text given, when there is one.
    /// </summary>
    public virtual void SetSpinButtonState(StateButtonState? state, string label)
    {
        this.BottomUIOverride.SpinButton.enabled = state.HasValue;
        if (label != null)
        {
            this.BottomUIOverride.SpinLabel.text = label;
        }
    }
}
