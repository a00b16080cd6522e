/*
 * Respin counter panel. Init shows the count and slides the panel from AnimateOutPositionY to
 * AnimateInPositionY. Close raises OnComplete and slides the panel back out, with the base close
 * delayed until that slide ends. Update hides the modal background every frame while the panel is
 * active.
 */
using UnityEngine;
using System;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using Assets.SlotMachineLogic;

public class RespinCounterDialog : DialogView
{
    public int displayRewardAmount;

    public GameObject RewardObject;
    public tk2dTextMesh RewardTextMiddle;

    public DialogManager DialogManager;

    private float CloseDialogDelay = 0.7f;
    
    public event System.EventHandler OnComplete;

    public event System.EventHandler OnGotoMap;

    private int Credits = 0;

    private UILogic UI;
    private float CountMoneyTime = 1.5f;

    private float XOffset = 0;

    public float AnimateInPositionY;
    public float AnimateOutPositionY;
    public AnimationCurve CurveIn;
    public AnimationCurve CurveOut;

    public float AnimationInZoomDuration;
    public float AnimationOutZoomDuration;

    void Start()
    {
        this.UI = GameObject.FindObjectOfType<UILogic>();
        this.XOffset = 0;
    }

    /// <summary>
    /// Runs every frame, so the modal background stays hidden even if something else shows it while
    /// this panel is up.
    /// </summary>
    public new void Update()
    {
        this.supressModalBG();
    }
    
    public void SetCounterText(int respinCount)
    {
        // Appending an empty string turns the count into its decimal text, e.g. 3 becomes "3".
        this.RewardTextMiddle.text = respinCount + string.Empty;
    }

    public override void Open()
    {
        base.Open();
    }

    /// <summary>
    /// Declared without override, so it hides DialogView.Close. Only calls made through a
    /// RespinCounterDialog reference raise OnComplete and animate.
    /// </summary>
    public void Close()
    {
        if(OnComplete != null)
        {
            OnComplete(this, EventArgs.Empty);
        }

        this.OnClose(true);
    }
    
    private void supressModalBG()
    {
        if (this.UI != null)
        {
            this.UI.HideModalBG();
        }
    }

    /// <summary>
    /// The slide-out tween and the delay sequence use the same duration, so the base close happens
    /// as the slide ends.
    /// </summary>
    public void OnClose(bool animate = true)
    {
        HOTween.To(transform, this.AnimationOutZoomDuration,
            new TweenParms()
                .Prop("localPosition", new Vector3(transform.localPosition.x + this.XOffset, this.AnimateOutPositionY, 0))
                .Ease(this.CurveOut));
        
        var seq = new Sequence();
        seq.AppendInterval(this.AnimationOutZoomDuration);

        // base.Close here is DialogView's Close, not this class's, so OnComplete is not raised a
        // second time.
        seq.AppendCallback(() => base.Close());

        seq.Play();
    }

    public void Init(int respinCount)
    {
        if (UserManager.Instance.GetExperiment("TournamentsV2") == 1){
            // Under experiment value 1 the panel is shifted 56 units on X. Other values leave the
            // offset at 0.
            this.XOffset = 56f;
        }
        // The panel starts at the out position so that the tween below slides it in from there.
        // The target z is 0.
        transform.localPosition = new Vector3(transform.localPosition.x + this.XOffset, this.AnimateOutPositionY, transform.localPosition.z);

        HOTween.To(transform, this.AnimationInZoomDuration,
            new TweenParms()
                .Prop("localPosition", new Vector3(transform.localPosition.x, this.AnimateInPositionY, 0))
                .Ease(this.CurveIn));

        this.SetCounterText(respinCount);
    }
}
