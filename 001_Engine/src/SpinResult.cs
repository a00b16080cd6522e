using System.Collections.Generic;
using System.Linq;
using Engine.Config;

namespace Engine
{
    public class SpinResult
    {
        /// <summary>
        /// Only these five lists start non-null; every other list and object property stays null
        /// until set, so readers must check them.
        /// </summary>
        public SpinResult()
        {
            Winnings = new List<Winning>();
            BasicFeatureResults = new List<BasicFeatureResult>();
            RespinSymbolLanding = new List<RespinData>();
            DisplayMechanics = new List<DisplayMechanic>();
            FlushVFXResults = new List<FlushVFXResult>();
        }

        /// <summary>
        /// An array of numbers representing the final position of each reel
        /// 0 is the first symbol, 1 is the 2nd...
        /// </summary>
        public List<int> FinalPositions { get; set; }

        /// <summary>
        /// A list of the # of symbols the reels moved in up/down
        /// </summary>
        public List<int> PositionShifts { get; set; }

        /// <summary>
        /// A list of winnings this result has
        /// </summary>
        public List<Winning> Winnings { get; set; }

        /// <summary>
        /// List of any special rewards for this spin that are in addition to the normal basic wins
        /// These are shown in the bonus display during basic spins and can be detatched from winings
        /// eg. "100 WiFi Credits"
        /// </summary>
        public List<Resource> WinningResources { get; set; }

        /// <summary>
        /// A list of any Basic Features that got activated during this spin
        /// </summary>
        public List<BasicFeatureResult> BasicFeatureResults { get; set; }

        /// <summary>
        /// Built like WinningResources but is not initialised here, so it is null until the engine
        /// assigns it.
        /// </summary>
        public List<Resource> NonWinningResources { get; set; }

        /// <summary>
        /// The amount of XP granted for the full spin result
        /// </summary>
        public double SpinExp { get; set; }

        /// <summary>
        /// If the spin resulted in a level up
        /// </summary>
        public MachineLevelUp MachineLevelUp { get; set; }

        /// <summary>
        /// Anticipation results for bonus game hype, and we'll do this the same for big short-pay display
        /// </summary>
        public AnticipationResults AnticipationResults { get; set; }

        /// <summary>
        /// List of achievements the player completed during this spin
        /// </summary>
        public List<Achievement> CompletedAchievements { get; set; }

        /// <summary>
        /// List of achievements the player completed during this spin
        /// </summary>
        public List<AchievementGroupReward> CompletedGroupAchievements { get; set; }

        /// <summary>
        /// A hint of what Apex Predator Hype we're doing for this spin
        /// </summary>
        public HypeHint HypeHint { get; set; }

        /// <summary>
        /// Mystery Wild stuff
        /// </summary>
        public MysteryReveal MysteryReveal { get; set; }

        /// <summary>
        /// How many times to keep spinning - for mystery wild stall
        /// </summary>
        public double ReplayCount { get; set; }

        /// <summary>
        /// Landing data for respin symbols.
        /// reel = which reel does the symbol land on
        /// curve = which respin curve should it use
        /// </summary>
        public List<RespinData> RespinSymbolLanding { get; set; }

        /// <summary>
        /// Can use just some specific symbols
        /// </summary>
        public MachineSymbols MachineSymbols { get; set; }

        /// <summary>
        /// Should true if last spin would have been locked reels or had any locked reels
        /// </summary>
        public bool IsLockedReelsLastSpin { get; set; }

        /// <summary>
        /// Is set by the machineengine if the spin cost ends up not being equal to the BetAmount.
        /// </summary>
        public Resource SpinCost { get; set; }

        /// <summary>
        /// Total prices when playing multiple games
        /// </summary>
        public List<PickResult> TotalPicks { get; set; }

        /// <summary>
        /// Needs BasicFeatureResults to be non-null; the constructor guarantees that unless the
        /// property is later set to null.
        /// </summary>
        public bool AnyBasicFeaturesHit
        {
            get
            {
                return BasicFeatureResults.Any(r => r.IsHit);
            }
        }

        /// <summary>
        /// True when any feature is still anticipating, even if none hit; an empty list gives
        /// false.
        /// </summary>
        public bool AnyBasicFeaturesAnticipating
        {
            get
            {
                return BasicFeatureResults.Any(r => r.IsAnticipating);
            }
        }

        public HypeResults HypeResults { get; set; }

        /// <summary>
        /// Each entry is a subclass of DisplayMechanic; consumers tell them apart by runtime type.
        /// </summary>
        public List<DisplayMechanic> DisplayMechanics { get; set; }

        public List<FlushVFXResult> FlushVFXResults { get; set; }

        public MultiScatterJackpotResult MultiScatterJackpotResult { get; set; }

        public LockedReelResult LockedReelResult { get; set; }

        public string WinningAssetName { get; set; }
    }
}
