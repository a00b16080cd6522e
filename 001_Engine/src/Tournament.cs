using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// A timed tournament on one machine: the user's score against recorded opponents, for a
    /// share of a reward pool that fills as the time runs.
    /// </summary>
    public class Tournament
    {
        public Tournament()
        {
            Opponents = new List<TournamentEntrant>();
            UserRecording = new List<TournamentDataPoint>();
        }

        public DateTime StartTime { get; set; }
        public TimeSpan Duration { get; set; }
        public double TotalRewardPool { get; set; }
        public double CurrentRewardPool { get; set; }
        public int UserLevelAtTournamentStart { get; set; }

        /// <summary>
        /// Kept sorted by score, highest first, by StepTournament.
        /// </summary>
        public List<TournamentEntrant> Opponents { get; set; }

        public double UserCurrentScore { get; set; }
        public double UserTotalBet { get; set; }
        public int UserSpinCount { get; set; }
        public bool HasWonOneSpin { get; set; }
        public List<TournamentDataPoint> UserRecording { get; set; }

        public Tournament DeepCopy()
        {
            var copy = (Tournament)MemberwiseClone();
            copy.Opponents = Opponents == null ? null : Opponents.Select(o => o.DeepCopy()).ToList();
            copy.UserRecording = UserRecording == null ? null : UserRecording.Select(p => p.DeepCopy()).ToList();
            return copy;
        }
    }

    /// <summary>
    /// A recorded opponent: Recording is how their score went, replayed against the clock.
    /// </summary>
    public class TournamentEntrant
    {
        public double CurrentScore { get; set; }
        public List<TournamentDataPoint> Recording { get; set; }

        public TournamentEntrant DeepCopy()
        {
            var copy = (TournamentEntrant)MemberwiseClone();
            copy.Recording = Recording == null ? null : Recording.Select(p => p.DeepCopy()).ToList();
            return copy;
        }
    }

    /// <summary>
    /// A stretch of play: from Time after the start, the score rose from StartScore to EndScore.
    /// </summary>
    public class TournamentDataPoint
    {
        public TimeSpan Time { get; set; }
        public double StartScore { get; set; }
        public double EndScore { get; set; }

        public TournamentDataPoint DeepCopy()
        {
            return (TournamentDataPoint)MemberwiseClone();
        }
    }

    /// <summary>
    /// A finished tournament in the user's history. Place counts from 0.
    /// </summary>
    public class TournamentStanding
    {
        public int Place { get; set; }
        public int Prize { get; set; }
        public DateTime Date { get; set; }
        public string Game { get; set; }

        public TournamentStanding DeepCopy()
        {
            return (TournamentStanding)MemberwiseClone();
        }
    }

    /// <summary>
    /// The user's tournaments by machine name, with the tally of finishes.
    /// </summary>
    public class TournamentCollection
    {
        public TournamentCollection()
        {
            Tournaments = new Dictionary<string, Tournament>();
            Stats = new int[5];
            History = new List<TournamentStanding>();
        }

        public Dictionary<string, Tournament> Tournaments { get; set; }

        /// <summary>
        /// Finishes in first, second and third place, in the top 20 and in the top 50.
        /// </summary>
        public int[] Stats { get; set; }

        /// <summary>
        /// Newest first.
        /// </summary>
        public List<TournamentStanding> History { get; set; }

        public int TournamentsPlayed { get; set; }

        public TournamentCollection DeepCopy()
        {
            return new TournamentCollection
            {
                Tournaments = Tournaments.ToDictionary(t => t.Key, t => t.Value.DeepCopy()),
                Stats = (int[])Stats.Clone(),
                History = History.Select(s => s.DeepCopy()).ToList(),
                TournamentsPlayed = TournamentsPlayed
            };
        }
    }

    /// <summary>
    /// The pool shares a machine's tournaments pay, from the game config's TournamentConfigs
    /// sheet: fractions of the total pool for each of the top three places, for each place to
    /// 20th and for each place to 50th.
    /// </summary>
    public class TournamentConfig
    {
        public string MachineName { get; set; }
        public double PercentRewardFirstPlace { get; set; }
        public double PercentRewardSecondPlace { get; set; }
        public double PercentRewardThirdPlace { get; set; }
        public double PercentRewardTopTwenty { get; set; }
        public double PercentRewardTopFifty { get; set; }
    }
}
