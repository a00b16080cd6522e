using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The race track of a racing machine, on the machine view's object with the racing dialog. Once
/// the race starts, each spin moves the contenders' distances on the track, the player's contender
/// marked with a star; the spin that ends the race (the player's contender placed and paid) has
/// the dialog show the placement.
/// </summary>
public class RacingFeatureView : MonoBehaviour
{
    /// <summary>
    /// One per contender, in the engine's contender order.
    /// </summary>
    public List<tk2dTextMesh> ContenderDistanceTexts;

    public int SelectedContender { get; private set; } = -1;

    public bool IsRacing { get; private set; }

    private SimpleMachineView MachineView { get; set; }
    private RacingFeature Feature { get; set; }

    void Start()
    {
        MachineView = GetComponent<SimpleMachineView>();
        MachineView.SubscribeToInit(() => Feature = MachineView.Machine.GetFeature<RacingFeature>());
        MachineView.OnSpinStoppedReceiver += OnSpinStopped;
    }

    public void HandleContenderSelected(int index)
    {
        SelectedContender = index;
    }

    public void StartRace()
    {
        IsRacing = true;
        ShowDistances();
    }

    /// <summary>
    /// Back to the start line, with no contender chosen.
    /// </summary>
    public void ResetRaceGUI()
    {
        IsRacing = false;
        SelectedContender = -1;
        foreach (tk2dTextMesh text in ContenderDistanceTexts)
        {
            text.text = "0";
        }
    }

    private void OnSpinStopped(Spin spin)
    {
        if (!IsRacing)
        {
            return;
        }
        ShowDistances();
        if (Feature.GoalReached)
        {
            IsRacing = false;
            GetComponent<RacingFeatureDialogView>().ShowEndGoalReachedDialog(Feature.ChosenContender.Placement);
        }
    }

    private void ShowDistances()
    {
        for (int i = 0; i < ContenderDistanceTexts.Count && i < Feature.RacingContenders.Count; i++)
        {
            ContenderDistanceTexts[i].text = Feature.RacingContenders[i].CurrentDistance + (i == SelectedContender ? " *" : string.Empty);
        }
    }
}
