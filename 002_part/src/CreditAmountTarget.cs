using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// A number on screen that counts up to its amount: a credit total, a bet or a multiplier. The
/// text is the whole number with thousands separators, so it reads back as a number.
/// </summary>
public class CreditAmountTarget : MonoBehaviour
{
    public tk2dTextMesh TextField;

    /// <summary>
    /// The amount on show.
    /// </summary>
    public double Amount
    {
        get { return this.amount; }
        set
        {
            this.amount = value;
            this.TextField.text = Util.CreditFormat(value, false, false);
        }
    }

    private double amount;

    public void SetAmount(double amount)
    {
        this.Amount = amount;
    }

    /// <summary>
    /// Counts the amount on show up by amount over duration seconds, with the rollup sound when
    /// asked.
    /// </summary>
    public void Increment(double amount, bool playSound, float duration)
    {
        if (playSound)
        {
            SlotsAudioManager.Instance.Play(Sound.CreditsRollup);
        }
        HOTween.To(this, duration, new TweenParms().Prop("Amount", this.amount + amount));
    }
}
