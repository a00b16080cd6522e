using System;
using System.Collections.Generic;
using Assets.SlotMachineLogic;
using Engine;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The screen's UI root: the dialog manager, the modal background behind dialogs and the machine
/// UI that shows the balance and the bet.
/// </summary>
public class UILogic : MonoBehaviour
{
    public SlotMachineUI CurrentSlotMachineUI;

    public GameObject ModalBG;

    public DialogManager DialogManager { get; set; } = new DialogManager();

    /// <summary>
    /// Shows a plain message dialog (prefab DialogPrefabs/GenericDialog); onClose runs when the
    /// player closes it, by either button.
    /// </summary>
    public void ShowGenericDialog(string title, string body, Action onClose, bool showImmediately, bool showCloseButton)
    {
        GenericDialog dialog = this.DialogManager.CreateAndQueueDialog<GenericDialog>("GenericDialog", showImmediately, "DialogPrefabs/");
        dialog.Init(title, body, onClose, showCloseButton);
    }

    public void HideModalBG()
    {
        this.ModalBG.SetActive(false);
    }

    /// <summary>
    /// The next bet up of the machine's bets open at the player's level; the top bet stays.
    /// </summary>
    public void UIAddBet()
    {
        this.ChangeBet(1);
    }

    /// <summary>
    /// The next bet down; the lowest bet stays.
    /// </summary>
    public void UISubBet()
    {
        this.ChangeBet(-1);
    }

    private void ChangeBet(int step)
    {
        User user = UserManager.Instance.User;
        int level = user.Level != null ? user.Level.LevelNum : 0;
        List<Bet> open = this.CurrentSlotMachineUI.Bets.FindAll(b => b.MinLevel <= level);
        int index = open.FindIndex(b => b.BetAmount == user.BetAmount) + step;
        if (index < 0 || index >= open.Count)
        {
            return;
        }
        user.SetBet(open[index].BetAmount, user.AnteAmount);
        this.CurrentSlotMachineUI.UpdateBet();
    }

    /// <summary>
    /// Shows the object and zooms it from startScale up to its full size.
    /// </summary>
    public void ZoomScaleFrom(GameObject go, float startScale, float duration)
    {
        go.SetActive(true);
        go.transform.localScale = new Vector3(startScale, startScale, 1f);
        HOTween.To(go.transform, duration, new TweenParms().Prop("localScale", Vector3.one));
    }

    /// <summary>
    /// Zooms the object down to endScale, then hides it, or destroys it when asked.
    /// </summary>
    public void ZoomScaleTo(GameObject go, float endScale, float duration, bool destroy)
    {
        Sequence sequence = new Sequence();
        sequence.Append(HOTween.To(go.transform, duration, new TweenParms().Prop("localScale", new Vector3(endScale, endScale, 1f))));
        sequence.AppendCallback(() =>
        {
            if (destroy)
            {
                Destroy(go);
            }
            else
            {
                go.SetActive(false);
            }
        });
        sequence.Play();
    }
}
