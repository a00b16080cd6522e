/*
 * Times a racing bonus on a slot machine and pays credits by how fast the race ends. The first
 * spin of a race starts a fresh Stopwatch, and each later spin moves an idle mark. Update redraws
 * the clock every frame and pauses the watch when no spin comes in time. EndTimer stops the race,
 * pays every TimeRanking bracket the time falls strictly inside, and stores a new best time for
 * the machine as a user resource. PopulateTimeBrackets fills the bracket labels and payouts from
 * the same TimeRankings list, so all three lists must stay the same length.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;

public class RacingTimerFeatureView : MonoBehaviour
{
    public SimpleMachineView AttachedMachine;
    /// <summary>
    /// Whole seconds the race may run past the last spin before Update pauses the stopwatch.
    /// </summary>
    public int MinimumTimeUntilPause;
    public tk2dUIItem StartRacingButton;
    public tk2dTextMesh TimerText;
    public tk2dTextMesh BestTimeText;

    [Header("Will convert the seconds into 00:00:00")]
    public List<TimeRanking> TimeRankings;

    public List<tk2dTextMesh> TimeBrackets;

    public List<tk2dTextMesh> RewardMultipliersPerBracket;

    public tk2dTextMesh FinalRaceTimer;

    public GameObject NewRecord;

    private Stopwatch timer;
    /// <summary>
    /// Last elapsed time read in Update; EndTimer uses this copy rather than reading the stopwatch
    /// again.
    /// </summary>
    private TimeSpan ts;
    /// <summary>
    /// Elapsed whole seconds at the most recent spin; Update measures idleness against it.
    /// </summary>
    private int idleSeconds;
    /// <summary>
    /// Best time in seconds for this machine, or positive infinity when none is stored, so the
    /// first finished race always counts as a record.
    /// </summary>
    private double bestSeconds;
    /// <summary>
    /// True from the first spin of a race until EndTimer; only while it is true does Update pause
    /// or resume the stopwatch.
    /// </summary>
    private bool startTimer;

    // Use this for initialization
    public void Start()
    {
        timer = new Stopwatch();
        StartRacingButton.OnUpUIItem += StartTimer;
        AttachedMachine.OnSpinStartReceiver += StartSpin;
        // A stored value of 0 is treated as no record yet.
        bestSeconds = UserManager.Instance.User.GetResource(Util.GetMachineName() + "_BestTime").Count;
        PopulateTimeBrackets();

        if (bestSeconds != 0)
        {
            // Rounds to whole milliseconds before display: 75.456 s gives 75456 ms and shows
            // 01:15:45, the last pair being hundredths.
            TimeSpan tsBest = TimeSpan.FromMilliseconds(Math.Round(bestSeconds * 1000));
            BestTimeText.text = String.Format("{0:00}:{1:00}:{2:00}", tsBest.Minutes, tsBest.Seconds, tsBest.Milliseconds / 10);
        }
        else
        {
            bestSeconds = double.PositiveInfinity;
        }
    }

    public void Update()
    {
        ts = timer.Elapsed;
        TimerText.text = String.Format("{0:00}:{1:00}:{2:00}", ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        if (startTimer)
        {
            // Pauses the stopwatch once the race has gone more than MinimumTimeUntilPause whole
            // seconds past the time taken at the last spin.
            if ((int)ts.TotalSeconds - idleSeconds > MinimumTimeUntilPause)
            {
                // Once stopped, elapsed time stops growing, so the watch stays paused until
                // StartSpin moves idleSeconds up: with a limit of 5 and a spin at 12 s it stops at
                // 18 s, and a spin then sets idleSeconds to 18 so the next frame restarts it.
                timer.Stop();
            }
            else
            {
                timer.Start();
            }
        }
    }

    public void StartTimer(tk2dUIItem item)
    {
    }

    // Feature is finished
    public void EndTimer(bool finishedRace = true)
    {
        timer.Stop();
        startTimer = false;
        // Built from the minute, second and millisecond parts of the last Update reading: 1 min
        // 15.456 s gives 60 + 15 + 0.456 = 75.456.
        float seconds = ts.Minutes * 60 + ts.Seconds + (ts.Milliseconds / 1000f);
        // When finishedRace is false the stopwatch stops and nothing is paid, shown or saved.
        if (finishedRace) //You need to finish the race to get a certain reward
        {
            // Every bracket whose bounds strictly enclose the time pays out; a time equal to a
            // bound matches none, and overlapping brackets each pay.
            foreach (TimeRanking tr in TimeRankings)
            {
                if (seconds < tr.MaximumSeconds && seconds > tr.MinimumSeconds)
                {

                    // Payout is the current bet times the bracket multiplier, rounded to a whole
                    // number by Convert.ToInt32: a bet of 100 with multiplier 1.5 pays 150.
                    double finalCredits = Convert.ToInt32(AttachedMachine.Root.UI.CurrentSlotMachineUI.Bet * tr.RewardMultiplier);
                    Engine.Resource resource = new Engine.Resource() { Name = "Credits", Count = finalCredits };
                    UserManager.Instance.User.UpdateResource(resource);
                    AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateCreditsManual(UserManager.Instance.User.Credits);

                    // Add to heartbeat data
                    string machineName = Util.GetMachineName();
                    string dimension = machineName + "- HorseRacingTimer";
                    string orientation = "Inflow";
                    StatsManager.Instance.AppendHeartbeatStatsData(orientation, dimension, finalCredits);
                }
            }
            // Compared against the previous best; bestSeconds is only replaced further down, so
            // this check and the later one agree.
            if (seconds < bestSeconds)
            {
                NewRecord.SetActive(true);
            }
            else
            {
                NewRecord.SetActive(false);
            }

            FinalRaceTimer.text = String.Format("{0:00}:{1:00}:{2:00}", ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            // Leaves the final time on the running clock as well.
            TimerText.text = FinalRaceTimer.text;
            if (seconds < bestSeconds)
            {
                bestSeconds = seconds;
                TimeSpan tsBest = TimeSpan.FromMilliseconds(Math.Round(bestSeconds * 1000));
                // Saved under the machine name plus "_BestTime", the same key Start reads.
                UserManager.Instance.User.SetResource(Util.GetMachineName() + "_BestTime", bestSeconds);
                PivStatManager.Instance.LogEvent("gameplay", "racing_timer_new_best_time", new Dictionary<string, object>()
                {
                    {"domain", typeof(RacingTimerFeatureView).Name },
                    {"value1", bestSeconds }
                });

                BestTimeText.text = String.Format("{0:00}:{1:00}:{2:00}", tsBest.Minutes, tsBest.Seconds, tsBest.Milliseconds / 10);
            }
        }
    }

    public void StartSpin(Engine.Spin spin)
    {
        PopulateTimeBrackets();
        // Only the first spin after a race has ended creates a new stopwatch, which resets the
        // clock to zero; later spins leave it running.
        if(!startTimer)
        {
            timer = Stopwatch.StartNew();
            startTimer = true;
        }
        // Each spin moves the idle reference forward, which keeps the timer running while the
        // player keeps spinning; it is read after a new race's stopwatch has started.
        idleSeconds = (int)timer.Elapsed.TotalSeconds;
    }

    public void PopulateTimeBrackets()
    {
        // If any of the three lists is empty, the labels are left untouched and nothing is thrown.
        if (TimeRankings.Count <= 0)
        {
            return;
        }
        if (TimeBrackets.Count <= 0)
        {
            return;
        }
        if (RewardMultipliersPerBracket.Count <= 0)
        {
            return;
        }

        // The lists pair by index: ranking i fills TimeBrackets[i] and
        // RewardMultipliersPerBracket[i].
        if (TimeRankings.Count == TimeBrackets.Count && TimeRankings.Count == RewardMultipliersPerBracket.Count)
        {
            for (int i = 0; i < TimeRankings.Count; i++)
            {
                TimeSpan tsmin = TimeSpan.FromSeconds(TimeRankings[i].MinimumSeconds);
                TimeSpan tsmax = TimeSpan.FromSeconds(TimeRankings[i].MaximumSeconds);
                float multiplier = TimeRankings[i].RewardMultiplier;

                // Uses the same minutes:seconds:hundredths format as the clocks: bounds 30 and
                // 45.5 show 00:30:00 - 00:45:50.
                TimeBrackets[i].text = string.Format("{0:00}:{1:00}:{2:00} - {3:00}:{4:00}:{5:00}", tsmin.Minutes, tsmin.Seconds, tsmin.Milliseconds / 10,
                    tsmax.Minutes, tsmax.Seconds, tsmax.Milliseconds / 10);

                // The payout is shown with the bet at the time this runs: each spin runs it again.
                RewardMultipliersPerBracket[i].text = Convert.ToInt32(AttachedMachine.Root.UI.CurrentSlotMachineUI.Bet * multiplier).ToString();

            }
        }
        else
        {
            // Start and every spin call this method, so a setup with mismatched list lengths
            // throws from the start.
            throw new Exception("The amount of text meshes need to be equal to the amount of tax brackets");
        }
    }
}

/// <summary>
/// One reward bracket: a finished race pays RewardMultiplier times the bet when its time lies
/// strictly between MinimumSeconds and MaximumSeconds.
/// </summary>
[Serializable]
public class TimeRanking
{
    public double MinimumSeconds;
    public double MaximumSeconds;
    public float RewardMultiplier;
}
