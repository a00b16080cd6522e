/*
 * Runs the dialog flow of a racing mini-game on a slot machine: picking a contender, placing a
 * bet, a countdown, and the end-of-race reward. Start checks the needed components and config,
 * then subscribes InitOnce to the machine view's init, and InitOnce wires the button handlers and
 * calls ResetDialogs. Clicking a contender records the choice on both RacingFeatureView and
 * RacingFeature and opens the bet dialog. The select button hides the dialogs, starts the race and
 * runs a countdown coroutine that re-enables the machine's UI buttons. ShowEndGoalReachedDialog
 * shows the reward, and its Collect button resets the race GUI and, after a delay, the dialogs.
 */
using UnityEngine;
using System.Collections;
using Engine;
using Engine.Config;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class RacingFeatureDialogView : MonoBehaviour
{
    private const string FEATURE_NAME = "Racing";

    private const float SCALE_ZOOM_START_SIZE = 0.5f;
    private const float SCALE_SPEED = 0.1f;
    private const float ROLLUP_TIME = 1f;

    //Dialog
    public GameObject ChooseContenderDialog;
    public GameObject PlaceBetDialog;
    public GameObject EndGoalReachedDialog;
    public GameObject SmallRewardMiniMapMarker;
    public GameObject MediumRewardMiniMapMarker;

    // ChooseContenderDialog
    public List<tk2dUIItem> ContenderSelections;
    public List<tk2dTextMesh> ContenderNamesTxt;
    public Color ContenderTintColor;
    /// <summary>
    /// Names are drawn without replacement in GenerateNamesForContenders, so this list must hold at
    /// least as many entries as ContenderNamesTxt, or the draw indexes into an empty list.
    /// </summary>
    private List<string> ContenderNames = new List<string>
    { "Moneymaker", "Horse Tornado", "Speedster", "Flying Hoof", "The Commander", "Big Stride", "Pink Horseshoe",
        "Gandalf the Red", "Dorothy", "Peek-a-chu", "Mister Universe", "Mr. Gallop", "Fancy Fred", "Admiral Joe",
        "Smile & Wave", "Beetle Bomb", "Professor Trot", "SeaBrisket", "Triple Threat", "Galloping Comet", "Blazing Saddle",
        "Primadonna", "June Moon", "Top Heavy", "Golden Touch", "Iron Boots", "Nutmeg", "Hurry Scurry", "N-N-N-Nudge",
        "Silly Lily", "Jolly Olly", "Morning Song", "Full Sum", "Freaky Fetlock", "Big Clopper", "Kha-Leaf", "Papacito"
    };

    // PlaceBetDialog
    public tk2dUIItem BetDecreaseBtn;
    public tk2dUIItem BetSelectedBtn;
    public tk2dUIItem BetIncreaseBtn;
    public tk2dUIItem CollectBtn;
    public tk2dTextMesh BetAmountTxt;
    public tk2dTextMesh GoalWinningsTxt;
    public tk2dTextMesh GoalWinPlacementTxt;
    public GameObject GoalPlace1st;
    public GameObject GoalPlace2nd;
    public GameObject GoalPlace3rd;

    private RacingFeature MachineFeature;
    private RacingFeatureView MachineFeatureView;
    private UILogic UI;

    public GameObject ModalBG;
    public GameObject CountdownVFX;
    public Vector3 CountdownVFXPosition;
    public Vector3 CountdownVFXScale;
    public float CountdownDuration;


    public float ShowWinEndGoalDialogDelay;
    public float GoalEndResetGameDelay;

  


    /// <summary>
    /// Set true by the Collect handler and back to false by ResetDialogs.
    /// </summary>
    public bool PrizeCollected = false;

    private SimpleMachineView MachineView
    {
        get;
        set;
    }

    /// <summary>
    /// Both components are looked up on this same GameObject; if any check in
    /// IsFeatureProperlyLoaded fails, the whole GameObject is deactivated and InitOnce never runs.
    /// </summary>
    void Start()
    {
        MachineView = GetComponent<SimpleMachineView>();
        MachineFeatureView = GetComponent<RacingFeatureView>();
        if (IsFeatureProperlyLoaded())
        {
            MachineView.SubscribeToInit(() =>
            {
                InitOnce(MachineView.Machine.Config.RacingConfigs);
            });
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Placement is zero-based: 0 shows the 1st trophy, 1 the 2nd, 2 the 3rd, and any other value
    /// shows none. UI buttons are disabled at once, but the dialog only appears after
    /// ShowWinEndGoalDialogDelay seconds through a HOTween Sequence interval.
    /// </summary>
    public void ShowEndGoalReachedDialog(int placement)
    {
        // disable UI buttons
        MachineView.Root.EnableDisableUIButtons(false);
       
        Sequence sequence = new Sequence();

        sequence.AppendInterval(ShowWinEndGoalDialogDelay);

        sequence.AppendCallback(delegate
        {
            // show place trophy accordingly
            GoalPlace1st.SetActive(false);
            GoalPlace2nd.SetActive(false);
            GoalPlace3rd.SetActive(false);

            EndGoalReachedDialog.SetActive(true);

            switch (placement)
            {
                case 0:
                    GoalPlace1st.SetActive(true);
                    GoalWinPlacementTxt.text = "1st";
                    break;
                case 1:
                    GoalPlace2nd.SetActive(true);
                    GoalWinPlacementTxt.text = "2nd";
                    break;
                case 2:
                    GoalPlace3rd.SetActive(true);
                    GoalWinPlacementTxt.text = "3rd";
                    break;
                default:
                    // Unplaced: no trophy, and no placement left from an earlier race.
                    GoalWinPlacementTxt.text = string.Empty;
                    break;
            }

            //rollup credit
            CreditAmountTarget rollup = EndGoalReachedDialog.GetComponent<CreditAmountTarget>();
            // Counts up from zero to the chosen contender's reward over ROLLUP_TIME seconds; it
            // relies on ChooseContender having been called during this race.
            rollup.SetAmount(0);
            rollup.Increment(MachineFeature.ChosenContender.PlacementRewardAmount, false, ROLLUP_TIME);

            //Display endgoalreached dialog and then destroy the timer
            if (GetComponent<RacingTimerFeatureView>())
            {
                // The timer view is optional; EndTimer is only called when that component exists
                // on this GameObject.
                GetComponent<RacingTimerFeatureView>().EndTimer(true);
            }

            //animate dialog
            UI.ZoomScaleFrom(EndGoalReachedDialog, SCALE_ZOOM_START_SIZE, SCALE_SPEED);

            //register Collect button - will be de-registered when pressed
            CollectBtn.OnClick += CollectBtnClickHandler;
        });
        sequence.Play();
    }

    /// <summary>
    /// Resets the dialogs to original state.
    /// </summary>
    public void ResetDialogs()
    {
        //Enable ModalBG for choose contender
        ModalBG.SetActive(true);

        //destroy tint on textures here
        TintContenders(-1);

        // The TintContenders(-1) call above matches no index, so every contender is given
        // ContenderTintColor, not white.
        EndGoalReachedDialog.SetActive(false);
        PlaceBetDialog.SetActive(false);
        ChooseContenderDialog.SetActive(true);

        // Fresh random names are drawn for each race, each time the dialogs are reset.
        GenerateNamesForContenders();

        PrizeCollected = false;

        //reset selections
        BetSelectedBtn.gameObject.SetActive(false);

        // disable ForceSpin/AutoSpin
        MachineView.Root.DisableForceAutospin();
        MachineView.Root.StopAutospin();
    }

    /// <summary>
    /// Example: with 37 names and 3 text meshes, the first pick is from 37 names, the next from 36,
    /// the last from 35, so no two contenders share a name. A null list skips the draw silently; a
    /// count mismatch only logs a warning and leaves the old texts.
    /// </summary>
    private void GenerateNamesForContenders()
    {
        if (ContenderSelections != null && ContenderNamesTxt != null)
        {
            if (ContenderSelections.Count == ContenderNamesTxt.Count)
            {
                // A new System.Random is made on every call, separate from the UnityEngine.Random
                // alias imported above.
                System.Random rand = new System.Random();
                // Drawing from a copy keeps ContenderNames whole for later races.
                var names = new List<string>(ContenderNames.ToList());

                for (int i = 0; i < ContenderNamesTxt.Count; i++)
                {
                    int contenderIndex = rand.Next(0, names.Count);
                    ContenderNamesTxt[i].text = names[contenderIndex];
                    names.RemoveAt(contenderIndex);
                }
            }
            else
            {
                Debug.LogWarning("Mismatch between ContenderSelections.Count:" + ContenderSelections.Count + " and ContenderNamesTxt.Count: " + ContenderNamesTxt.Count);
            }

        }
    }

    /// <summary>
    /// Collect Btn of the endGoalReachedDialog is clicked.  De registered when pressed
    /// </summary>
    private void CollectBtnClickHandler()
    {
        PrizeCollected = true;
        CollectBtn.OnClick -= CollectBtnClickHandler;
        // The dialog zooms out before the race GUI is reset.
        UI.ZoomScaleTo(EndGoalReachedDialog, SCALE_ZOOM_START_SIZE, SCALE_SPEED, false);

        MachineFeatureView.ResetRaceGUI();

        Sequence sequence = new Sequence();

        // The contender dialog only comes back after GoalEndResetGameDelay seconds.
        sequence.AppendInterval(GoalEndResetGameDelay);

        sequence.AppendCallback(delegate
        {
            ResetDialogs();
        });
        sequence.Play();
    }

    #region Helper Functions

    private bool IsFeatureProperlyLoaded()
    {
        // MachineView is checked first because the config check further down reads through it.
        if (MachineView == null)
        {
            Debug.LogWarning("Failed to initialize Racing FeatureView because the SimpleMachineView could not be found");
            return false;
        }
        if (MachineFeatureView == null)
        {
            Debug.LogWarning("RacingFeatureDialogView script is used but RacingFeatureView script is missing in the slot machine.");
            return false;
        }

        // Only a null list fails here; an empty RacingConfigs list still passes.
        var featureConfigs = MachineView.Machine.Config.RacingConfigs;
        if (featureConfigs == null)
        {
            Debug.LogWarning("Missing feature tab in the Racing for: " + MachineView.Machine.Config.Name);
            return false;
        }

        return true;
    }

    private void InitOnce(List<RacingConfig> featureConfigs)
    {
        ISlotMachine machine = MachineView.Machine;

        //register buttons clicks
        MachineFeature = machine.GetFeature<RacingFeature>();
        // A missing feature is only logged; initialization goes on.
        if (MachineFeature == null)
        {
            Debug.LogWarning("RacingFeature does not exist in the engine?!");
        }

        // All contender items share one handler, which finds the clicked contender by its position
        // in ContenderSelections; that position lines up with ContenderNamesTxt by index.
        foreach (tk2dUIItem selection in ContenderSelections)
        {
            selection.OnClickUIItem += ContenderClicked;
        }

        UI = MachineView.Root.UI;
        if (UI == null)
        {
            Debug.LogWarning("UILogic cannot be found!");
        }

        //disable ui so that user cannot spin
        MachineView.Root.EnableDisableUIButtons(false);

        ResetDialogs();

        //register buttons to Bet(+,-) GO
        BetDecreaseBtn.OnUpUIItem += ButtonPressedHandler;
        BetSelectedBtn.OnUpUIItem += ButtonPressedHandler;
        BetIncreaseBtn.OnUpUIItem += ButtonPressedHandler;


        // sync bet btn overlay text with bet display on maincanvas
        BetAmountTxt.text = UI.CurrentSlotMachineUI.BetDisplay.text;
    }

    /// <summary>
    /// When a contender is clicked
    /// </summary>
    /// <param name="item"></param>
    private void ContenderClicked(tk2dUIItem item)
    {
        // IndexOf gives -1 for an item not in the list, and TintContenders then tints every
        // contender.
        int index = ContenderSelections.IndexOf(item);

        // tint unclicked contender
        TintContenders(index);

        //Enable the SelectBtn
        BetSelectedBtn.gameObject.SetActive(true);

        // keep track of the selection
        MachineFeatureView.HandleContenderSelected(index);
        // The view and the engine feature both get the same index, so the race GUI and the reward
        // lookup agree on which contender was chosen.
        MachineFeature.ChooseContender(index);

        //animate dialog
        UI.ZoomScaleFrom(PlaceBetDialog, SCALE_ZOOM_START_SIZE, SCALE_SPEED);


        // sync bet btn overlay text with bet display on maincanvas
        BetAmountTxt.text = UI.CurrentSlotMachineUI.BetDisplay.text;
    }

    /// <summary>
    /// Example: with 3 contenders and selectedContender 1, items 0 and 2 get ContenderTintColor and
    /// item 1 turns white.
    /// </summary>
    private void TintContenders(int selectedContender)
    {
        for (int i = 0; i < ContenderSelections.Count; i++)
        {
            if (i != selectedContender)
                ContenderSelections[i].gameObject.GetComponent<tk2dSprite>().color = ContenderTintColor;
            else
                ContenderSelections[i].gameObject.GetComponent<tk2dSprite>().color = Color.white;
        }
    }

    /// <summary>
    /// Place Bet and Bet +,-btns are clicked
    /// </summary>
    /// <param name="item"></param>
    private void ButtonPressedHandler(tk2dUIItem item)
    {
        // Bet changes go through UILogic, and the overlay text is synced afterwards for every
        // button, so the dialog shows the new bet.
        if (item == BetIncreaseBtn)
        {
            UI.UIAddBet();
        }
        else if (item == BetDecreaseBtn)
        {
            UI.UISubBet();
        }
        else if (item == BetSelectedBtn)
        {
            // The countdown coroutine runs on this MonoBehaviour while the dialogs are hidden and
            // the race starts.
            StartCoroutine(CountdownVFXEnable());

            // setup BG modal + betting
            ChooseContenderDialog.SetActive(false);
            ModalBG.SetActive(false);
            UI.ZoomScaleTo(PlaceBetDialog, SCALE_ZOOM_START_SIZE, SCALE_SPEED, false);

            MachineFeatureView.StartRace();
        }

        // sync bet btn overlay text with bet display on maincanvas
        BetAmountTxt.text = UI.CurrentSlotMachineUI.BetDisplay.text;
    }
    #endregion

    // Show the countdown, then enable ui.
    public IEnumerator CountdownVFXEnable()
    {
        // The VFX is parented to the grandparent of EndGoalReachedDialog's transform, so the
        // inspector position and scale are local to that parent.
        GameObject go = Util.InstantiateOnParent(CountdownVFX, EndGoalReachedDialog.gameObject.transform.parent.parent);
        go.transform.localPosition = CountdownVFXPosition;
        go.transform.localScale = CountdownVFXScale; 

        yield return new WaitForSeconds(CountdownDuration);

        // The VFX instance is destroyed once CountdownDuration has passed.
        Destroy(go);

        // Spin buttons only come back after the countdown, closing the block set in InitOnce or
        // ResetDialogs flows.
        MachineView.Root.EnableDisableUIButtons(true);
       
    }
    
}
