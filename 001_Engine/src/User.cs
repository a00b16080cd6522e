/*
 * Holds one player's saved state and the rules that change it. That state covers named resources
 * (credits, experience and other counters), level progress, tournaments, progressive jackpot
 * timers, flags, strings, dates and purchase history. Credits and experience live in the Resources
 * dictionary, and UpdateResource, the Credits and Exp setters and UpdateLevel keep Level and
 * NextLevel in step with experience while raising the change events. After construction or
 * loading, EnsureSetup fills the collections left null, which the flag, string, date and jackpot
 * methods index directly. Tournament methods simulate opponents from recorded score curves,
 * jackpot values grow with the time since the last reset, and rates and limits are read from
 * GameConfig.Instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

using Engine.Config;
using Engine.Utilities;

namespace Engine
{
	public class User
	{
		/// <summary>
		/// Starts a user with 100 Credits, 0 Exp, a bet of 50 and level 1 as the highest granted
		/// level. Collections such as Flags, Strings, Dates and TournamentCollection stay null
		/// until EnsureSetup, and Level stays null until UpdateLevel runs. LastCollection at
		/// DateTime.MinValue lets the first CollectBonus call pay out at once.
		/// </summary>
		public User()
		{
			Resources = new Dictionary<string, Resource>();
			// The Credits and Exp properties index these two entries directly, so they must stay
			// present in Resources.
			Resources.Add("Credits", new Resource { Name = "Credits", Count = 100 });
			Resources.Add("Exp", new Resource { Name = "Exp", Count = 0 });
			BetAmount = 50;
			HighestGrantedLevel = 1;
			LastCollection = DateTime.MinValue;
			Stats = new Stats();
			BuffManager = new BuffManager();
			IsFBUser = false;
			BetMultiplier = 1;
			Challenges = new Dictionary<string, ChallengeData>();
			Stages = new Dictionary<int, StageData>();
			Missions = new Dictionary<string, MissionData>();
			MachineProgressions = new Dictionary<string, MachineProgressionData>();
			SeenPromotionalEvents = new List<string>();
			ScheduledPromotionalEvents = new List<string>();
			ActivePromotionalEvents = new List<string>();
			SweepstakeCounts = new Dictionary<string, int>();
			ActiveLocalMailBoxItems = new List<string>();
			LocalMailBoxItemsClaimed = new List<string>();
		}

		public string UserID { get; set; }

		public List<uint> UsedFTUESeeds;

		public Dictionary<string, ChallengeData> Challenges;
		public Dictionary<int, StageData> Stages;
		public Dictionary<string, MissionData> Missions;
		public Dictionary<string, MachineProgressionData> MachineProgressions;
		public List<string> FeaturedMachines;
		public List<string> MachinesPendingUnlock;
		public List<string> ActiveLocalMailBoxItems;
		public List<string> LocalMailBoxItemsClaimed;
		public Dictionary<string, int> SweepstakeCounts;
		public Dictionary<string, bool> AdUnitLoadMap;
		public Dictionary<string, double> PiggyBanksPurchased;

		public bool InThirdPartySession { get; set; }
		public bool HasInitializedThirdPartySession { get; set; }

		public string LegacyUserId { get; set; }
		public Dictionary<string, Resource> Resources { get; set; }
		public Stats Stats { get; set; }

		private const int DefaultDailyBonusDurationMinutes = 240;
		/// <summary>
		/// Minutes between daily bonuses, worked out in order: start from the 240 default, take a
		/// DailyBonusTimeMod resource if present, take a positive DailyBonusFrequency from the
		/// managed config instead, and fall back to 240 if the result is zero or negative. The
		/// result is then scaled by a DailyBonusTimeMultiplier resource. For example a mod of 120,
		/// no config frequency and a multiplier of 1.5 gives 180. The setter writes only the mod
		/// resource, so a positive config frequency still wins when read.
		/// </summary>
		public int DailyBonusMinuteDuration
		{
			get
			{
				int dailybonustime = DefaultDailyBonusDurationMinutes;
				if (Resources.ContainsKey("DailyBonusTimeMod"))
				{
					dailybonustime = (int)Resources["DailyBonusTimeMod"].Count;
				}

				if (GameConfig.Instance.ManagedGameConfig.DailyBonusFrequency > 0)
				{
					dailybonustime = (int)GameConfig.Instance.ManagedGameConfig.DailyBonusFrequency;
				}

				// What if we manage to send down an update total time of 0 minutes? Set it back to default
				if (dailybonustime <= 0)
				{
					dailybonustime = DefaultDailyBonusDurationMinutes;
				}
				
				double multiplier = 1;
				if (Resources.ContainsKey("DailyBonusTimeMultiplier"))
				{
					multiplier = Resources["DailyBonusTimeMultiplier"].Count;
				}

				// Math.Round rounds halves to even by default, so 45 minutes with a multiplier of
				// 0.5 gives 22, not 23.
				return (int)Math.Round(dailybonustime * multiplier);
			}

			set
			{
				// Replaces the whole Resource object, so a caller still holding the old entry from
				// GetResource won't see the new count.
				Resources["DailyBonusTimeMod"] = new Resource { Name = "DailyBonusTimeMod", Count = value };
			}
		}



		/// <summary>
		/// Extra credits added to each daily bonus before CollectBonus applies its multiplier; 0
		/// when the resource is absent.
		/// </summary>
		public double DailyBonusCreditBuff
		{
			get
			{
				double dailybonuscreditbuff = 0.0;
				if (Resources.ContainsKey("DailyBonusCreditBuff"))
				{
					dailybonuscreditbuff = Resources["DailyBonusCreditBuff"].Count;
				}
				return dailybonuscreditbuff;   
			}
			set
			{
				Resources["DailyBonusCreditBuff"] = new Resource { Name = "DailyBonusCreditBuff", Count = value };
			}
		}
		/// <summary>
		/// Both accessors assume the Credits entry exists. The setter passes the old and new totals
		/// to OnCreditsChanged, which fires only when they differ.
		/// </summary>
		public double Credits
		{
			get
			{
				return Resources["Credits"].Count;
			}
			set
			{
				double oldValue = Resources["Credits"].Count;
				Resources["Credits"].Count = value;
				InvokeCreditsChanged(oldValue, value);
			}
		}
		/// <summary>
		/// Assigning Exp re-runs UpdateLevel only when the value reaches the next level's
		/// requirement, drops below the current one, or no level is set yet, so gains within a
		/// level skip the scan. Unlike UpdateResource, this setter applies no cap at the highest
		/// level.
		/// </summary>
		public double Exp
		{
			get
			{
				return Resources["Exp"].Count;
			}
			set
			{
				double oldValue = Resources["Exp"].Count;
				Resources["Exp"].Count = value;
				InvokeExperienceChanged(oldValue, value);
				if ((NextLevel != null && value >= NextLevel.RequiredExp) || Level == null || value < Level.RequiredExp)
				{
					UpdateLevel();
				}
			}
		}
		/// <summary>
		/// BetAmount and AnteAmount change only through SetBet; BetPlusAnteAmount is their sum.
		/// </summary>
		public double BetAmount { get; private set; }
		public double AnteAmount { get; private set; }
		public double BetPlusAnteAmount { get { return BetAmount + AnteAmount; } }
		public void SetBet(double betAmount, double anteAmount) { BetAmount = betAmount; AnteAmount = anteAmount; }

		/// <summary>
		/// These events add and remove handlers on the private delegate fields below, which the
		/// Invoke methods call.
		/// </summary>
		public event ResourceChangedDelegate OnCreditsChanged
		{
			add { CreditsChangedInvoker += value; }
			remove { CreditsChangedInvoker -= value; }
		}

		public event ResourceChangedDelegate OnExperienceChanged
		{
			add { ExperienceChangedInvoker += value; }
			remove { ExperienceChangedInvoker -= value; }
		}

		public event LevelChangedDelegate OnLevelChanged
		{
			add { LevelChangedInvoker += value; }
			remove { LevelChangedInvoker -= value; }
		}

		private ResourceChangedDelegate CreditsChangedInvoker;
		private ResourceChangedDelegate ExperienceChangedInvoker;
		private LevelChangedDelegate LevelChangedInvoker;

		public string CurrentVersion { get; set; }

		public int CurrentLobby { get; set; }

		public List<string> UserModHistory { get; set; }

		public BundleConfig LastBundleConfig { get; set; }

		/// <summary>
		/// Level is the highest configured level whose RequiredExp the user's Exp meets. NextLevel
		/// is the one after it, or null at the top. Only UpdateLevel sets either of them.
		/// </summary>
		public Level Level { get; private set; }

		public Level NextLevel { get; private set; }

		public List<Incentive> PendingIncentives { get; set; }

		public List<LinkIncentive> PendingLinkIncentives { get; set; }

		public List<string> CollectedIncentives { get; set; }

		public BuffManager BuffManager { get; set; }

		public List<string> RandomizedPersistedLobbyOrdering { get; set; }

		public Dictionary<string, DateTime> Dates { get; set; }

		/// <summary>
		/// Flags are tested by key presence alone; SetFlag always stores true.
		/// </summary>
		public Dictionary<string, bool> Flags;
		public Dictionary<string, string> Strings;
		public Dictionary<string, DateTime> PendingGiftSends;

		public Dictionary<string, FBFriend> FBFriends { get; set; }

		public Dictionary<string, DateTime> SaleTimestamps { get; set; }

		public int HighestGrantedLevel { get; set; }

		public Nullable<DateTime> SaveDate { get; set; }

		public int SaveCycle { get; set; }

		public Dictionary<string, LeftOverPurchase> PotentiallyUnconsumedSkus;

		/// <summary>
		/// Promotional event ids that the player has seen.
		/// </summary>
		public List<string> SeenPromotionalEvents {get; set; }

		/// <summary>
		/// Promotional event ids that are currently active.
		/// </summary>
		public List<string> ActivePromotionalEvents { get; set; }

		/// <summary>
		/// Promotional event ids that are scheduled.
		/// </summary>
		public List<string> ScheduledPromotionalEvents { get; set; }

		public bool IsFBUser { get; set; }

		public bool MuteSound { get; set; }
		public bool MuteMusic { get; set; }
		public bool MuteAll { get; set; }
		public bool TournamentsDisabled { get; set; }
		public bool AutoDownloadDisabled { get; set; }
		public bool HasAcceptedPermissions { get; set; }
		public bool TurboSpin { get; set; }

		public int SweepstakesMaxBetRunningTotal { get; set; }

		public TournamentCollection TournamentCollection { get; set; }

		public bool QuickAutoSpin { get; set; }

		public SpinResultMode ResultMode { get; set; }

		public bool LobbyPositionSaved { get; set; }

		public double LastLobbyPosition { get; set; }

		public DoubleOrNothingData DoubleOrNothingData { get; set; }

		public Dictionary<string, Dictionary<string, JackpotData>> ProgressiveJackpotData { get; set; }

		/// <summary>
		/// The getter creates an empty queue on first read, so it never returns null, even for a
		/// loaded user that had none.
		/// </summary>
		public PurchaseHistoryQueue PurchaseHistory {
			get {
				if (PurchaseHistoryInternal == null) {
					PurchaseHistoryInternal = new PurchaseHistoryQueue ();
				}
				return PurchaseHistoryInternal;
			}
			set {
				PurchaseHistoryInternal = value;
			}
		}

		private string FavoritePaymentPackage;

		private PurchaseHistoryQueue PurchaseHistoryInternal;

		/// <summary>
		/// Per-jackpot timing for one machine. StartDate is when the prize began growing, ResetDate
		/// is when it next resets, and JackpotSessions is a counter that ResetJackpot clears.
		/// </summary>
		public class JackpotData {
			public DateTime StartDate;
			public DateTime ResetDate;
			public int JackpotSessions;

			public JackpotData() { }

			/// <summary>
			/// Every field is a value type, so the shallow MemberwiseClone already gives an
			/// independent copy.
			/// </summary>
			public JackpotData DeepCopy()
			{
				return (JackpotData)this.MemberwiseClone();
			}
		}

		/// <summary>
		/// One jackpot that passed its reset time since the last check, with the value it had
		/// reached; InitJackpotCounters returns a list of these.
		/// </summary>
		public struct ResetEntry {
			public string MachineName;
			public string JackpotName;
			public double JackpotValue;
		}

		/// <summary>
		/// Walks GameConfig.Instance.Levels from the start and stops at the first level whose
		/// RequiredExp exceeds Exp, so the list must be sorted by rising requirement.
		/// OnLevelChanged fires for every level passed, not just the last. With requirements 0, 100
		/// and 300 and Exp 250, it fires for the first two and leaves Level at the second and
		/// NextLevel at the third. If Exp is below the first requirement, Level and NextLevel keep
		/// their old values.
		/// </summary>
		public void UpdateLevel()
		{
			for( int i = 0; i < GameConfig.Instance.Levels.Count; ++i )
			{
				if( Exp >= GameConfig.Instance.Levels[i].RequiredExp )
				{
					Level = GameConfig.Instance.Levels[i];
					NextLevel = (i + 1 < GameConfig.Instance.Levels.Count) ? GameConfig.Instance.Levels[i+1] : null;

					if (Level != null)
						InvokeLevelChanged(Level.LevelNum);
				}
				else
					break;
			}
		}

		public int BetMultiplier { get; set; }

		public double MoneyInThePiggyBank { get; set; }

		public DateTime LastCollection { get; set; }

		/// <summary>
		/// ResultMode is Neutral unless allowUpWeight is false, which gives Down. GetResource
		/// creates any missing counter before its count is set.
		/// </summary>
		public void SetupNewUser(bool allowUpWeight = true)
		{
			GetResource("RatingSessionDays").Count = 0;

			ResultMode = allowUpWeight ? SpinResultMode.Neutral : SpinResultMode.Down;

			GetResource("SpinsSinceBonus").Count = 50;
			GetResource("SpinsSinceFreeSpin").Count = 110;
			GetResource("SpinsSinceBigWin").Count = 220; 
		}
		
		/// <summary>
		/// Fills each collection that is null and leaves existing ones alone, so a loaded user
		/// keeps its saved data; a CurrentLobby below 1 becomes 1. BuffManager, BetMultiplier and
		/// HasAcceptedPermissions are reset on every call. UpdateLevel then recomputes Level and
		/// NextLevel from Exp.
		/// </summary>
		public void EnsureSetup(string deviceId)
		{
			if (UserModHistory == null)
			{
				UserModHistory = new List<string>();
			}

			if (UserID == null)
			{
				// UserID and LegacyUserId are set together and only when UserID is null;
				// LegacyUserId is a fresh random GUID.
				UserID = GuidUtility.Create(GuidUtility.UrlNamespace, deviceId).ToString();

				LegacyUserId = Guid.NewGuid().ToString();
			}

			if (PendingIncentives == null)
			{
				PendingIncentives = new List<Incentive>();
			}
			if (PendingLinkIncentives == null)
			{
				PendingLinkIncentives = new List<LinkIncentive>();
			}
			if (Dates == null)
			{
				Dates = new Dictionary<string, DateTime>();
			}
			if (CurrentLobby < 1)
			{
				CurrentLobby = 1;
			}
			if (FBFriends == null)
			{
				// New Facebook list.
				FBFriends = new Dictionary<string, FBFriend>();
			}
			if (SaleTimestamps == null)
			{
				SaleTimestamps = new Dictionary<string, DateTime>();
			}
			if (DoubleOrNothingData == null)
			{
				DoubleOrNothingData = new DoubleOrNothingData();
			}
			if (ProgressiveJackpotData == null) 
			{
				ProgressiveJackpotData = new Dictionary<string, Dictionary<string, JackpotData>>();
			}
			if (TournamentCollection == null)
			{
				TournamentCollection = new TournamentCollection();
			}
			if (Flags == null)
			{
				Flags = new Dictionary<string, bool>();
			}
			if (Strings == null)
			{
				Strings = new Dictionary<string, string>();
			}
			if (PendingGiftSends == null)
			{
				PendingGiftSends = new Dictionary<string,DateTime>();
			}
			if (CollectedIncentives == null)
			{
				CollectedIncentives = new List<string>();
			}
			if (Challenges == null)
			{
				Challenges = new Dictionary<string, ChallengeData>();
			}
			if (Stages == null)
			{
				Stages = new Dictionary<int, StageData>();
			}
			if (Missions == null)
			{
				Missions = new Dictionary<string, MissionData>();
			}
			if (MachineProgressions == null)
			{
				MachineProgressions = new Dictionary<string, MachineProgressionData>();
			}
			if (PotentiallyUnconsumedSkus == null)
			{
				PotentiallyUnconsumedSkus = new Dictionary<string, LeftOverPurchase>();
			}
			if (FeaturedMachines == null)
			{
				FeaturedMachines = new List<string>();
			}
			if (MachinesPendingUnlock == null)
			{
				MachinesPendingUnlock = new List<string>();
			}
			if (PiggyBanksPurchased == null) {
				PiggyBanksPurchased = new Dictionary<string, double> ();
			}
			if(SweepstakeCounts == null) {
				SweepstakeCounts = new Dictionary<string, int>();
			}
			if (ActiveLocalMailBoxItems == null)
			{
				ActiveLocalMailBoxItems = new List<string>();
			}
			if(PurchaseHistory == null) {
				PurchaseHistory = new PurchaseHistoryQueue();
			}
			if (LocalMailBoxItemsClaimed == null)
			{
				LocalMailBoxItemsClaimed = new List<string>();
			}
			if (AdUnitLoadMap == null)
			{
				AdUnitLoadMap = new Dictionary<string, bool>();
			}

			BuffManager = new BuffManager();
			BetMultiplier = 1;
			HasAcceptedPermissions = false;
			UpdateLevel();
		}

		/// <summary>
		/// Experience for one spin is Level.ExpSpinMultiplier × bet × expMultiplier, with
		/// expMultiplier raised to at least 1. A level multiplier of 0.5, a bet of 100 and an
		/// expMultiplier of 0.8 give 0.5 × 100 × 1 = 50. Level must already be set by UpdateLevel.
		/// </summary>
		public double GetExpRewardForSpin(double bet, double expMultiplier)
		{

			if (expMultiplier < 1)
			{
				expMultiplier = 1;
			}

			return Level.ExpSpinMultiplier * bet * expMultiplier;
		}

		/// <summary>
		/// Applies each entry as a delta through UpdateResource, in list order.
		/// </summary>
		public void UpdateResources(List<Resource> resources)
		{
			foreach (Resource resource in resources)
			{
				UpdateResource(resource);
			}
		}

		/// <summary>
		/// Adds res.Count to the named resource, creating it at 0 first, so a negative Count
		/// subtracts. Exp is capped at the RequiredExp of GameConfig.Instance.HighestLevel(). With
		/// a cap of 1000, Exp 950 plus 100 ends at 1000 and fires OnExperienceChanged(950, 1000).
		/// Credits fire OnCreditsChanged, and other resources change without events.
		/// </summary>
		public void UpdateResource(Resource res)
		{
			if (!Resources.ContainsKey(res.Name))
			{
				Resources[res.Name] = new Resource { Name = res.Name, Count = 0 };
			}

			double oldValue = Resources[res.Name].Count;
			Resources[res.Name].Count += res.Count;

			if (res.Name == "Exp")
			{
				// Cap the exp at the max level, this might not work after we expose more levels
				Level level = GameConfig.Instance.HighestLevel();
				if (Resources[res.Name].Count > level.RequiredExp) {
					Resources[res.Name].Count = level.RequiredExp;
				}

				InvokeExperienceChanged(oldValue, Resources[res.Name].Count);
				// Same test as the Exp setter: rescan levels only when the capped value crosses a
				// level boundary or no level is set yet.
				if ((NextLevel != null && Resources[res.Name].Count >= NextLevel.RequiredExp) || Level == null || Resources[res.Name].Count < Level.RequiredExp)
				{
					UpdateLevel();
				}
			}
			else if( res.Name == "Credits" )
				InvokeCreditsChanged(oldValue, Resources[res.Name].Count);
		}

		/// <summary>
		/// Reading a missing resource inserts a zero entry, so this call can change Resources. The
		/// returned object is the live entry, so setting its Count writes through.
		/// </summary>
		public Resource GetResource(string name)
		{
			if( !Resources.ContainsKey(name) )
				Resources[name] = new Resource { Name = name, Count = 0 };

			return Resources[name];
		}

		/// <summary>
		/// Sets an absolute count, unlike UpdateResource which adds. It fires no change events,
		/// even for Credits or Exp.
		/// </summary>
		public void SetResource(string name, double count)
		{
			if( !Resources.ContainsKey(name) )
				Resources[name] = new Resource { Name = name, Count = 0 };

			Resources[name].Count = count;
		}

		/// <summary>
		/// Returns true when adding packageName changes the queue's most common entry, compared as
		/// strings before and after the enqueue.
		/// </summary>
		public bool TrackLastPurchase(string packageName)
		{
			string priorMostPurchased = PurchaseHistory.MostCommon ();
			PurchaseHistory.Enqueue (packageName);
			string currentMostPurchased = PurchaseHistory.MostCommon ();
			return priorMostPurchased != currentMostPurchased;
		}

		public string GetMostCommonPackageName(){
			return PurchaseHistory.MostCommon ();
		}

		public bool HasTournamentForMachine(string machineName)
		{
			// Presence check that tolerates nulls; the other tournament methods call it before
			// indexing Tournaments.
			if (machineName == null || TournamentCollection == null || TournamentCollection.Tournaments == null)
			{
				return false;
			}

			return TournamentCollection.Tournaments.ContainsKey(machineName);
		}

		/// <summary>
		/// This is the negation of HasTournamantExpired. A tournament starting within the next 60
		/// seconds therefore counts as started here, while one further ahead does not.
		/// HasTournamantStarted, spelled differently, compares StartTime with now instead.
		/// </summary>
		public bool HasTournamentStarted(string machineName)
		{
			return !HasTournamantExpired(machineName);
		}

		public bool HasTournamantExpired(string machineName)
		{
			if (!HasTournamentForMachine(machineName))
			{
				return true;
			}

			var tournament = TournamentCollection.Tournaments[machineName];
			// A start time more than 60 seconds in the future also counts as expired; up to 60
			// seconds ahead is tolerated.
			if ((tournament.StartTime - DateTime.UtcNow).TotalSeconds > 60)
				return true;
    
    		// Otherwise the tournament is expired once StartTime + Duration is in the past.
    		return tournament.StartTime + tournament.Duration < DateTime.UtcNow;
		}

		/// <summary>
		/// Grants any tournament reward that's been earned.
		/// </summary>
		/// <returns>The amount of the reward granted, if any.</returns>
		public double GrantTournamentReward(string machineName)
		{
			// A reward of 0 pays nothing. A positive reward goes through UpdateResource as
			// Credits, firing OnCreditsChanged. Stats then records it with a featured flag set
			// when the isFeatured resource equals 1, and GetResource adds that entry if it is
			// missing.
			double reward = CalculateTournamentReward(machineName);
			if(reward > 0)
			{
				UpdateResource(new Resource {Name = "Credits", Count = reward});
				Stats.TrackInflow("Tournaments", reward, GetResource("isFeatured").Count==1.0);
			}
			return reward;
		}

		/// <summary>
		/// Calculates what the player should receive for winning the tournament
		/// </summary>
		/// <returns>The tournament reward.</returns>
		public double CalculateTournamentReward(string machineName)
		{
			// Chains GetPlaceInTournament into CalculateTournamentRewardForPlace; returns 0 when
			// the machine has no tournament.
			if (!HasTournamentForMachine(machineName))
			{
				return 0;
			}

			int place = GetPlaceInTournament(machineName);
			return CalculateTournamentRewardForPlace(machineName, place);
		}

		public double CalculateTournamentRewardForPlace(string machineName, int place)
		{
			if (!HasTournamentForMachine(machineName))
			{
				return 0;
			}

			double reward;

			Tournament tournament = GetTournamentForMachine(machineName);
			TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);

			// Uses TotalRewardPool, the full pool, rather than CurrentRewardPool, which
			// StepTournament grows over time.
			double pool = tournament.TotalRewardPool;
			// Place is zero-based, as GetPlaceInTournament returns it. Places 0, 1 and 2 have
			// their own percentages; 3 to 19 share the top-twenty one, 20 to 49 the top-fifty one,
			// and 50 or beyond get 0.
			if (place == 0)
			{
				reward = pool * config.PercentRewardFirstPlace;
			}
			else if (place == 1)
			{
				reward = pool * config.PercentRewardSecondPlace;
			}
			else if (place == 2)
			{
				reward = pool * config.PercentRewardThirdPlace;
			}
			else if (place < 20)
			{
				reward = pool * config.PercentRewardTopTwenty;
			}
			else if (place < 50)
			{
				reward = pool * config.PercentRewardTopFifty;
			}
			else
			{
				reward = 0;
			}

			// Rounded up to a whole amount. A pool of 10,000 with a share of 0.01234 gives 123.4,
			// which becomes 124.
			return Math.Ceiling(reward);
		}

		public bool HasTournamantStarted(string machineName)
		{
			if (!HasTournamentForMachine(machineName))
			{
				return false;
			}

			var tournament = TournamentCollection.Tournaments[machineName];
			return tournament.StartTime < DateTime.UtcNow;
		}

		public Tournament GetTournamentForMachine(string machineName)
		{
			return HasTournamentForMachine(machineName) ? TournamentCollection.Tournaments[machineName] : null;
		}

		public void SetTournamentForMachine(string machineName, Tournament tournament)
		{
			TournamentCollection.Tournaments[machineName] = tournament;
		}

		public void ClearTournamentForMachine(string machineName)
		{
			if (HasTournamentForMachine(machineName))
			{
				TournamentCollection.Tournaments.Remove(machineName);

			}
		}

		/// <summary>
		/// Determines what standing the user has 
		/// </summary>
		/// <returns>The place in tournament (0 indexed).</returns>
		public int GetPlaceInTournament(string machineName)
		{
			// Counts opponents in list order until the first whose score is at or below the
			// user's, so it relies on StepTournament's high-to-low sort, and ties go to the user.
			// With opponent scores 500, 300 and 200 and a user score of 300, the place is 1.
			// Returns -1 without a tournament or config, and Opponents.Count when every opponent
			// is ahead.
			Tournament tournament = GetTournamentForMachine(machineName);
			TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);

			if (tournament == null || config == null)
			{
				return -1;
			}

			int place = 0;
			foreach (TournamentEntrant entrant in tournament.Opponents)
			{
				if (entrant.CurrentScore <= tournament.UserCurrentScore)
				{
					return place;
				}
				place++;
			}

			return place;
		}

		public List<string> UpdateTournaments()
		{
			// ToList forces UpdateTournament, and so a step, on every tournament. The returned
			// keys are the machines whose tournament has expired, and nothing is removed here.
			return TournamentCollection.Tournaments.Where(tournament => this.UpdateTournament(tournament.Key) ).Select( tournament=>tournament.Key).ToList();
		}

		/// <summary>
		/// Updates the tournament out of active play.
		/// </summary>
		/// <param name="machineName">Machine name.</param>
		/// <returns>True if the tournament has expired.</returns>
		public bool UpdateTournament(string machineName)
		{
			// A tournament whose start time has not passed is neither stepped nor reported as
			// expired.
			if (!HasTournamantStarted(machineName))
			{
				return false;
			}

			StepTournament(machineName);

			return HasTournamantExpired(machineName);
		}

		/// <summary>
		/// Steps the tournament.
		/// </summary>
		/// <param name="machineName">Machine name.</param>
		public void StepTournament(string machineName)
		{
			Random random = new Random();
			DateTime now = DateTime.UtcNow;

			Tournament tournament = GetTournamentForMachine(machineName);
			TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
			{
				return;
			}

			// Update the pool total. The pool total is the percentage of progress
			// through the tournament.
			tournament.CurrentRewardPool = Math.Min(Math.Max(tournament.TotalRewardPool * ((now - tournament.StartTime).TotalSeconds / tournament.Duration.TotalSeconds), 0), tournament.TotalRewardPool);

			bool resetTournament = false;

			//if the tournament has expired for the user, the user hasn't won yet, and the user's level has not out scaled the tournaments
			//we want to reset the tournament
			if(HasTournamantExpired(machineName) && !tournament.HasWonOneSpin
				&& Level.LevelNum <= (tournament.UserLevelAtTournamentStart + 1))
			{
				// The restart moves StartTime back by a random amount up to 5% of Duration, so
				// play resumes just after the start. It clears the pool and the user's bet and
				// spin totals, but leaves UserCurrentScore and UserRecording as they are.
				tournament.StartTime = DateTime.UtcNow - TimeSpan.FromSeconds(random.NextDouble() * .05 * tournament.Duration.TotalSeconds);
				tournament.CurrentRewardPool = 0;
				tournament.UserTotalBet = 0;
				tournament.UserSpinCount = 0;
				resetTournament = true;
			}

			foreach (TournamentEntrant opponent in tournament.Opponents)
			{
				// skip opponents that have no recording
				if (opponent.Recording == null || opponent.Recording.Count == 0)
				{
					continue;
				}

				// Find the opponents data point at this point in the tournament, or the last one
				var dataPoint = opponent.Recording.FirstOrDefault(entrant => tournament.StartTime + entrant.Time >= now) ?? opponent.Recording.Last();

				// The index before the chosen point gives the EndScore the opponent must already
				// have reached; -1 means the chosen point is the first.
				int dataPointIndex = opponent.Recording.IndexOf(dataPoint) - 1;

				//we are looking for the index behind the match
				if (dataPointIndex > -1)
				{
					if (resetTournament)
					{
						// we are resetting the score to this point
						opponent.CurrentScore = opponent.Recording[dataPointIndex].EndScore;
					}
					else
					{
						// Outside a reset the score keeps any higher value from earlier steps
						// instead of dropping to that earlier EndScore.
						opponent.CurrentScore = Math.Max(opponent.Recording[dataPointIndex].EndScore, opponent.CurrentScore);
					}
				}
				else if(resetTournament)
				{
					opponent.CurrentScore = 0;
				}

				// Now update the score while the opponent is in this state/data point of their tournament
				double elapsedScore =  random.NextDouble() * (dataPoint.EndScore - opponent.CurrentScore); 

				// We now know the max possible score for the opponent, so we add some amount of randomness
				opponent.CurrentScore += elapsedScore;
			}

			// Sorts highest score first, which GetPlaceInTournament depends on; Math.Sign turns
			// the double difference into the -1, 0 or 1 the comparison needs.
			tournament.Opponents.Sort((TournamentEntrant t1, TournamentEntrant t2) => { return Math.Sign(t2.CurrentScore - t1.CurrentScore); });
		}

		public void RecordDoubleOrNothing(string machineName, double result)
		{
			// Applies a double-or-nothing result, gain or loss, to the user's tournament score and
			// trims the recording to match.
			Tournament tournament = GetTournamentForMachine(machineName);
			TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
			{
				return;
			}

			// Add the amount won to the user's score
			tournament.UserCurrentScore += result;

			// If we lost too much go back to zero
			if (tournament.UserCurrentScore < 0)
			{
				// Shrinks result to the loss actually applied. A score of 100 and a result of -150
				// first give -50, then result becomes -100 and the score 0.
				result -= tournament.UserCurrentScore;
				tournament.UserCurrentScore = 0;
			}

			// The user lost, trim the end of the user's recording
			if (result < 0 && tournament.UserRecording != null && tournament.UserRecording.Count > 0)
			{
				// Only the last point is adjusted, so one loss removes at most one recorded point.
				TournamentDataPoint lastPoint = tournament.UserRecording.Last();

				// The score is below the last recorded point, just remove it
				if (tournament.UserCurrentScore < lastPoint.StartScore)
				{
					tournament.UserRecording.RemoveAt(tournament.UserRecording.Count - 1);
				}
				// The event happened somewhere in our data point. Just update the end score
				else if (tournament.UserCurrentScore < lastPoint.EndScore)
				{
					lastPoint.EndScore = tournament.UserCurrentScore;
				}
			}

			// HasWonOneSpin stays set only while a score is left, which CompleteTurn and the
			// reset in StepTournament both read.
			tournament.HasWonOneSpin = tournament.UserCurrentScore > 0;
		}

		public void RecordSpin(string machineName, double bet, double winnings, bool isBigWin)
		{
			// Only winning spins raise the user's score, while every spin adds to UserTotalBet and
			// UserSpinCount.
			Tournament tournament = GetTournamentForMachine(machineName);
			TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
			if (tournament == null || config == null)
			{
				return;
			}

			//ok the user won something in this spin:
			if(winnings > 0)
			{
				bool recordDataPoint = true;

				//for minor wins, we only record if its been 30 seconds since the last data point
				if (!isBigWin && tournament.UserRecording != null && tournament.UserRecording.Count != 0)
				{
					TimeSpan elapsed = DateTime.UtcNow - tournament.StartTime;
					// A last point at 40 seconds and a minor win at 65 seconds produce no new
					// point, since 65 is under 70. The winnings still join UserCurrentScore, so
					// the next recorded point starts from the higher score. The first win and
					// every big win are always recorded.
					recordDataPoint = elapsed.TotalSeconds >= tournament.UserRecording.Last().Time.TotalSeconds + 30;
				}

				if (recordDataPoint)
				{
					if (tournament.UserRecording == null)
					{
						tournament.UserRecording = new List<TournamentDataPoint>();
					}

					tournament.UserRecording.Add(new TournamentDataPoint
					{
						StartScore = tournament.UserCurrentScore,
						EndScore = tournament.UserCurrentScore+winnings,
						Time = (DateTime.UtcNow - tournament.StartTime)
					});
				}

				tournament.UserCurrentScore += winnings;
				// HasWonOneSpin lets CompleteTurn proceed and keeps StepTournament from restarting
				// this tournament.
				tournament.HasWonOneSpin = true;
			}

			tournament.UserTotalBet += bet;
			tournament.UserSpinCount++;
		}

		public void CompleteTurn(string machineName)
		{
			// Finishes the user's recording, then logs the final standing into
			// TournamentCollection.
			Tournament tournament = GetTournamentForMachine(machineName);

			//if we didn't have a tournament, or was never started because we didn't win, we can't complete it
			if (tournament == null || !tournament.HasWonOneSpin)
			{
				return;
			}

			//otherwise let the tournament know the user finished playing!
			TournamentDataPoint lastUserPoint = tournament.UserRecording.Last();
			if (lastUserPoint.EndScore < tournament.UserCurrentScore)
			{
				// The closing point at Time = Duration carries the final score to the end of the
				// tournament, including winnings that RecordSpin did not record.
				tournament.UserRecording.Add(new TournamentDataPoint
				{
					StartScore = lastUserPoint.EndScore,
					EndScore = tournament.UserCurrentScore,
					Time = tournament.Duration
				});
			}

			// Now check the tournament standings
			int place = GetPlaceInTournament(machineName);
			double prize = CalculateTournamentReward(machineName);

			// Stats indexes 0 to 2 count first to third place, 3 counts places up to 19 and 4
			// places up to 49. Places of 50 or more return here, so History and TournamentsPlayed
			// change only for finishes within those bands.
			if (place == 0)
			{
				// 1st Place
				TournamentCollection.Stats[0]++;
			}
			else if (place == 1)
			{
				// 2nd Place
				TournamentCollection.Stats[1]++;
			}
			else if (place == 2)
			{
				// 3rd Place
				TournamentCollection.Stats[2]++;
			}
			else if (place < 20)
			{
				// Top 20
				TournamentCollection.Stats[3]++;
			}
			else if (place < 50)
			{
				// Top 50
				TournamentCollection.Stats[4]++;
			}
			else
			{
				// Not a game which ended in victory
				return;
			}

			// History is newest first. The prize is truncated to int, and the date is local time,
			// unlike the UTC times used elsewhere.
			TournamentCollection.History.Insert(0, new TournamentStanding(){Place = place, Prize = (int)prize, Date = DateTime.Now, Game = machineName});

			// Truncate history, if it's insanely long
			if (TournamentCollection.History.Count > 1000)
			{
				// Removes one oldest entry per insert, so the list stays at 1000 once it reaches
				// that size.
				TournamentCollection.History.RemoveAt(TournamentCollection.History.Count - 1);
			}

			TournamentCollection.TournamentsPlayed++;
		}

		/// <returns>List of jackpots that have been waiting to be incremented since users last visit</returns>
		public List<ResetEntry> InitJackpotCounters()
		{
			// The seed is the local time's Ticks cast to int, which keeps only the low 32 bits
			// under C#'s default unchecked conversion.
			DateTime nowForRandomSeed = DateTime.Now;
			Random random = new Random((int)nowForRandomSeed.Ticks);
			DateTime now = DateTime.UtcNow;
			List<ResetEntry> resetList = new List<ResetEntry>();
			// Each configured machine gets Mini, Major and Grand entries the first time it is
			// seen, with both dates at tick 0.
			foreach (ProgressiveJackpotConfig config in GameConfig.Instance.ProgressiveJackpotConfigs) {
				if (!ProgressiveJackpotData.ContainsKey(config.Id)) {
					ProgressiveJackpotData[config.Id] = new Dictionary<string, JackpotData>() { {"MiniJackpot", new JackpotData(){StartDate = new DateTime(0), ResetDate = new DateTime(0), JackpotSessions = 0}},
						{"MajorJackpot", new JackpotData(){StartDate = new DateTime(0), ResetDate = new DateTime(0), JackpotSessions = 0}},
						{"GrandJackpot", new JackpotData(){StartDate = new DateTime(0), ResetDate = new DateTime(0), JackpotSessions = 0}}};
				}

				Dictionary<string, JackpotData> data = ProgressiveJackpotData [config.Id];
				// JackpotData is a class, so the helper changes the entry in place; the assignment
				// stores the same object back.
				data ["MiniJackpot"] = ConditionallyRecalculateJackpotCounter (random, config, "MiniJackpot", now, data ["MiniJackpot"], ref resetList);
				data ["MajorJackpot"] = ConditionallyRecalculateJackpotCounter (random, config, "MajorJackpot", now, data ["MajorJackpot"], ref resetList);
				data ["GrandJackpot"] = ConditionallyRecalculateJackpotCounter (random, config, "GrandJackpot", now, data ["GrandJackpot"], ref resetList);
			}

			return resetList;
		}

		// ***************
		// JackpotEvent
		// ***************
		public void InitProgressiveJackpotEvent(int min, int max, double winChance) {
			// Draws amount from [min, max) and otherWinnerAmount from roughly 90% of max up to max
			// inclusive, redrawing both until otherWinnerAmount is at least amount. Starting
			// otherWinnerAmount at 0 forces at least one round whenever the first amount is
			// positive. The bounds are saved as resources so ResetJackpot can re-roll with them.
			Random random = new Random ();
			int amount = random.Next (min, max);
			int otherWinnerAmount = 0;
			while (otherWinnerAmount < amount) {
				amount = random.Next (min, max);
				otherWinnerAmount = random.Next ((int)(max * 0.9f), max+1);
			}
			SetResource ("ProgressiveJackpotEventAmountMin", min);
			SetResource ("ProgressiveJackpotEventAmountMax", max);
			SetResource ("ProgressiveJackpotEventAmountChance", winChance);
			SetResource ("ProgressiveJackpotEventAmount", amount);
			SetResource ("ProgressiveJackpotEventOtherWinnerAmount", otherWinnerAmount);
		}

		// ***************
		// GrandJackpot, MajorJackpot, and MiniJackpot
		// ***************

		private User.JackpotData ConditionallyRecalculateJackpotCounter(Random random, ProgressiveJackpotConfig config, string jackpot, DateTime now, JackpotData data, ref List<ResetEntry> resetList)
		{
			long medianResetDelay;
			long sdResetDelay;
			double jackpotValue;
			// The value uses the old StartDate, before any reset below, so a reset entry reports
			// what the prize had grown to. The growth periods are one hour for Mini, 24 hours for
			// Major and 168 hours for Grand, and CalculateReward takes elapsed time as a fraction
			// of that period.
			double secondsSinceLastReset = (now - data.StartDate).TotalSeconds;
			switch (jackpot) {
			   case "MiniJackpot":
				   medianResetDelay = config.MiniResetDelay;
					sdResetDelay = config.MiniResetStandardDeviation;
					jackpotValue = config.MiniJackpotCap * CalculateReward(secondsSinceLastReset / 3600.0);
				break;
			case "MajorJackpot":
				medianResetDelay = config.MajorResetDelay;
					sdResetDelay = config.MajorResetStandardDeviation;
					jackpotValue = config.MajorJackpotCap * CalculateReward (secondsSinceLastReset / (24.0 * 3600.0)); 
				break;
			case "GrandJackpot":
				medianResetDelay = config.GrandResetDelay;
					sdResetDelay = config.GrandResetStandardDeviation;
					jackpotValue = config.GrandJackpotCap * CalculateReward (secondsSinceLastReset / (168.0 * 3600.0));
				break;
			default:
				return data;
			}

			int loopSentinel = 10; // The number of times we should try to recalculate the random date, rather than just set it at resetTime
			// Once now passes ResetDate, reset windows are chained from the old ResetDate until
			// one ends in the future. After ten windows chaining stops, and StartDate becomes now
			// minus a delay drawn with half the median and half the deviation. A long-idle
			// jackpot, including a new one at tick 0, therefore resumes partway into a window
			// rather than walking every window since.
			if (now > data.ResetDate)
			{
				// A ResetDate at tick 0 marks a jackpot that was never scheduled, so nothing is
				// reported for it.
				if (data.ResetDate != new DateTime(0)) {
					resetList.Add(new ResetEntry() { MachineName = config.Id, JackpotName = jackpot, JackpotValue = jackpotValue});	
				}

				while (now > data.ResetDate)
				{
					if (loopSentinel-- <= 0)
					{
						data.StartDate = now - CalculateResetDelay(random, medianResetDelay/2, sdResetDelay/2);
					}
					else
					{
						data.StartDate = data.ResetDate;
					}

					data.ResetDate = data.StartDate + CalculateResetDelay(random, medianResetDelay, sdResetDelay);
				}
			}

			return data;
		}

		public double GetJackpot(string machine, string jackpot, double buffer = 0) {
			// Same formula as ConditionallyRecalculateJackpotCounter, read from the current
			// StartDate; buffer adds seconds to give a slightly later value. The dictionary
			// indexers throw KeyNotFoundException when machine or jackpot has no entry.
			double secondsSinceLastReset = (DateTime.UtcNow - ProgressiveJackpotData[machine][jackpot].StartDate).TotalSeconds + buffer;
			ProgressiveJackpotConfig config = GameConfig.Instance.GetProgressiveConfigForMachine(machine);
			switch (jackpot)
			{
			case "MiniJackpot":
				return config.MiniJackpotCap * CalculateReward(secondsSinceLastReset / 3600.0);
			case "MajorJackpot":
				return 	config.MajorJackpotCap * CalculateReward(secondsSinceLastReset / (24.0 * 3600.0));
			case "GrandJackpot":
				return 	config.GrandJackpotCap * CalculateReward(secondsSinceLastReset / (168.0 * 3600.0));
			default:
				return 0;
			}
		}

		public double CalculateReward(double percent) {
			// Maps the elapsed fraction of a growth period to a share of the cap that rises fast,
			// then flattens. 0 gives 0, 0.5 gives log10(100)/2.2988, about 0.87, and large
			// fractions clamp at 1. NaN, infinite or negative results, all from fractions below 0,
			// return 0.
			double reward = Math.Log10 (198 * percent + 1) / 2.2988;
			if (Double.IsNaN(reward) || Double.IsInfinity(reward) || reward < 0) {
				return 0;
			}

			if (reward > 1.0) {
				return 1.0;
			}
			else {
				return reward;
			}
		}

		public int GetJackpotSessions(string machine, string jackpot)
		{
			return ProgressiveJackpotData[machine][jackpot].JackpotSessions;
		}

		public void IncrementJackpotSessions(string machine)
		{
			// This increments every jackpot, so the grand jackpot always has the highest session count
			++ProgressiveJackpotData[machine]["GrandJackpot"].JackpotSessions;
			// Each session adds one to all three tiers of the machine.
			++ProgressiveJackpotData[machine]["MajorJackpot"].JackpotSessions;
			++ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions;
		}

		public void ResetJackpot(string machine, string jackpot)
		{
			// JackpotEvent is not a timed tier; it re-rolls the event amounts from the bounds
			// InitProgressiveJackpotEvent saved.
			if (jackpot == "JackpotEvent") {
				InitProgressiveJackpotEvent ((int)GetResource ("ProgressiveJackpotEventAmountMin").Count, (int)GetResource ("ProgressiveJackpotEventAmountMax").Count, GetResource ("ProgressiveJackpotEventAmountChance").Count);
				return;
			}

			long medianResetDelay;
			long sdResetDelay;
			ProgressiveJackpotConfig config = GameConfig.Instance.GetProgressiveConfigForMachine(machine);
			switch (jackpot)
			{
			case "MiniJackpot":
				medianResetDelay = config.MiniResetDelay;
				sdResetDelay = config.MiniResetStandardDeviation;
				// Resetting a tier clears its own session count and those of every smaller tier,
				// so Major clears Major and Mini and Grand clears all three.
				ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions = 0;

				break;
			case "MajorJackpot":
				medianResetDelay = config.MajorResetDelay;
				sdResetDelay = config.MajorResetStandardDeviation;
				ProgressiveJackpotData[machine]["MajorJackpot"].JackpotSessions = 0;
				ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions = 0;

				break;
			case "GrandJackpot":
				medianResetDelay = config.GrandResetDelay;
				sdResetDelay = config.GrandResetStandardDeviation;
				ProgressiveJackpotData[machine]["GrandJackpot"].JackpotSessions = 0;
				ProgressiveJackpotData[machine]["MajorJackpot"].JackpotSessions = 0;
				ProgressiveJackpotData[machine]["MiniJackpot"].JackpotSessions = 0;

				break;
			default:
				medianResetDelay = 0;
				sdResetDelay = 0;
				break;
			}

			// The new window starts now, so GetJackpot drops back to 0 for this tier and grows
			// again until ResetDate.
			DateTime start = DateTime.UtcNow;
			ProgressiveJackpotData[machine][jackpot].StartDate = start;
			ProgressiveJackpotData[machine][jackpot].ResetDate = start + CalculateResetDelay(new Random(), medianResetDelay, sdResetDelay);
		}


		public TimeSpan CalculateResetDelay(Random random, long medianResetDelay, long sdResetDelay)
		{
			// Draws NextGaussian() × sd + median seconds, floored at sd. With median 3600 and sd
			// 600, a draw of 1 gives 4200 seconds and a draw of -6 gives 600.
			double seconds = Math.Max(random.NextGaussian() * sdResetDelay + medianResetDelay, sdResetDelay);
			return TimeSpan.FromSeconds(seconds);
		}

		public bool HasFlag(string flag)
		{
			// Presence alone counts, so a stored false still reads as set.
			return Flags.ContainsKey(flag);
		}

		public void SetFlag(string flag)
		{
			Flags[flag] = true;
		}

		public void UnsetFlag(string flag)
		{
			if (Flags.ContainsKey(flag))
			{
				Flags.Remove(flag);
			}
		}

		public bool HasString(string key)
		{
			return Strings.ContainsKey(key);
		}

		public void SetString(string key, string value)
		{
			Strings[key] = value;
		}

		public void UnsetString(string key)
		{
			if (HasString(key))
			{
				Strings.Remove(key);
			}
		}

		public string GetString(string key)
		{
			// Indexes directly, so a missing key throws KeyNotFoundException; call HasString
			// first.
			return Strings[key];
		}

		public bool HasViewedHelpForMachine(string machineName)
		{
			// Help-viewed state is a flag named machineName + "_help", sharing Flags with every
			// other flag.
			return HasFlag(machineName + "_help");
		}

		public void SetViewedHelpForMachine(string machineName)
		{
			SetFlag(machineName + "_help");
		}

		public void PrepForSave()
		{

		}

		public void GrantWinPoints(double amount)
		{
			UpdateResource(new Resource { Name = "WinPoints", Count = amount });
		}

		public void DrainWinPoints(List<Resource> resources)
		{
			// Subtracts each positive Credits entry in resources from WinPoints and ignores other
			// names and non-positive counts. The floor at 0 applies only after all entries, so 500
			// drained by 200 and 400 ends at 0, not -100.
			if (!Resources.ContainsKey("WinPoints"))
				Resources["WinPoints"] = new Resource { Name = "WinPoints", Count = 0 };

			foreach (Resource resource in resources)
			{
				if (resource.Name == "Credits" && resource.Count > 0)
				{
					Resources["WinPoints"].Count -= resource.Count;
				}
			}

			if (Resources["WinPoints"].Count < 0)
			{
				Resources["WinPoints"].Count = 0;
			}
		}

		private void InvokeCreditsChanged(double oldValue, double newValue)
		{
			// Fires only for a real change; both Credits paths, the setter and UpdateResource,
			// come through here.
			if (oldValue == newValue)
				return;

			if( CreditsChangedInvoker != null )
				CreditsChangedInvoker(oldValue, newValue);
		}

		private void InvokeExperienceChanged(double oldValue, double newValue)
		{
			if (oldValue == newValue)
				return;

			if( ExperienceChangedInvoker != null )
				ExperienceChangedInvoker(oldValue, newValue);
		}

		private void InvokeLevelChanged(int newLevel)
		{
			// No equality check, so UpdateLevel raises this once for each level it passes.
			if( LevelChangedInvoker != null )
				LevelChangedInvoker(newLevel);
		}

		/// <summary>
		/// Grants credits, win points and VIP points for any levels gained
		/// since the highest granted level.
		/// </summary>
		public bool CheckLevelUp(bool migrate = false)
		{
			// Rewards every level above HighestGrantedLevel that Exp now reaches, in order, then
			// raises HighestGrantedLevel so each level pays once. With HighestGrantedLevel 3 and
			// Exp reaching level 5, levels 4 and 5 both pay. With migrate true only the marker
			// moves. Returns true when the marker moved.
			Level level = null;
			bool updated = false;
			for (int i = 0; i < GameConfig.Instance.Levels.Count; ++i )
			{
				if (Exp >= GameConfig.Instance.Levels[i].RequiredExp)
				{
					level = GameConfig.Instance.Levels[i];
					if (level!= null && level.LevelNum > HighestGrantedLevel)
					{
						if (!migrate)
						{
							// Credits go through UpdateResource, so OnCreditsChanged fires once
							// per level granted.
							UpdateResource(new Resource { Name = "Credits", Count = level.CreditGrant });
							GrantWinPoints(level.WinPointsGrant);

							double vipPointGrant = GetVIPPointGrantForLevel(level);

							UpdateResource(new Resource { Name = "VIPPoints", Count = vipPointGrant });
							Stats.TrackVIPPointInflow("level", vipPointGrant);

							// The extra resource grant applies only when its name is non-empty and
							// its amount positive.
							if (!string.IsNullOrEmpty(level.ResourceGrant) && level.ResourceGrantAmount > 0)
							{
								UpdateResource(new Resource() {Name = level.ResourceGrant, Count = level.ResourceGrantAmount});
								Stats.TrackGenericInflow(level.ResourceGrant, "levelup", level.ResourceGrantAmount);
							}
						}
						HighestGrantedLevel = level.LevelNum;
						updated = true;
					}
				}
				else
					break;
			}
			return updated;
		}

		public double GetVIPPointGrantForLevel(Level currentLevel)
		{
			// Looks for a VIPPoints entry whose Level matches the level number. Failing that, it
			// uses the entry whose Level equals the number of entries, and returns 0 if neither
			// exists. With 10 entries for levels 1 to 10, level 12 gets level 10's points.
			if(GameConfig.Instance.VIPPoints == null || GameConfig.Instance.VIPPoints.Count == 0)
			{
				return 0;
			}

			var vipPointsConfig = GameConfig.Instance.VIPPoints.Find(c => c.Level == currentLevel.LevelNum);
			if(vipPointsConfig!= null)
			{
				return vipPointsConfig.Points;
			}

			//if we go out of bound we return the last bonus set given
			var vipPointsMaxConfig = GameConfig.Instance.VIPPoints.Find(c => c.Level == GameConfig.Instance.VIPPoints.Count);
			if(vipPointsMaxConfig != null)
			{
				return vipPointsMaxConfig.Points;
			}

			return 0;
		}

		public Resource CollectBonus()
		{
			// Local DateTime.Now is used both for this check and for LastCollection. Returns null
			// until DailyBonusMinuteDuration minutes have passed since the last collection.
			if (DateTime.Now - LastCollection > TimeSpan.FromMinutes(DailyBonusMinuteDuration))
			{
				double mult = 1;
				if (Resources.ContainsKey("DailyBonusCreditMultiplier"))
				{
					mult = Resources["DailyBonusCreditMultiplier"].Count;
				}

				// The buff is added before the multiplier: a DailyBonus of 1000, a buff of 250 and
				// a multiplier of 2 pay 2500. Level must be set.
				Resource credits = new Resource { Name = "Credits", Count = mult * (Level.DailyBonus + DailyBonusCreditBuff) };
				UpdateResource(credits);
				LastCollection = DateTime.Now;
				return credits;
			}

			return null;
		}
		
		public void CollectMoneyInThePiggyBank(string piggyBankName)
		{
			// Pays the whole stored amount as Credits, empties the bank, and adds one to the
			// purchase count for piggyBankName.
			Resource credits = new Resource { Name = "Credits", Count = MoneyInThePiggyBank };
			UpdateResource(credits);
			MoneyInThePiggyBank = 0;

			if (!PiggyBanksPurchased.ContainsKey(piggyBankName)) {
				PiggyBanksPurchased[piggyBankName] = 0;
			}
			PiggyBanksPurchased[piggyBankName]++;
		}

		public DateTime? GetDate(string key)
		{
			// Returns null for an unknown key instead of throwing.
			if (Dates.ContainsKey(key))
			{
				return Dates[key];
			}

			return null;
		}
		
		public void SetDate(string key, DateTime date)
		{
			Dates[key] = date;
		}

		// **********
		// User Serialization
		// **********

		public User ToSerializableCopy()
		{
			// MemberwiseClone is shallow, so the copy shares every collection and nested object
			// with this user. Only LastBundleConfig is cleared, and only on the copy.
			var serializable = MemberwiseClone() as User;

			serializable.LastBundleConfig = null;

			return serializable;
		}

		/// <summary>
		/// Builds a copy with new collections: lists and dictionaries of plain values are copied
		/// through their constructors, and nested objects through their DeepCopy helpers. The User
		/// constructor runs first, so members not assigned here keep the constructor's values.
		/// These include BetAmount, AnteAmount, LastBundleConfig and FavoritePaymentPackage. Level
		/// and NextLevel are copied, so the copy needs no UpdateLevel call.
		/// </summary>
		public User ToSavableDeepCopy() {
			return new User {
				UserID = this.UserID,

				TurboSpin = this.TurboSpin,

				HasInitializedThirdPartySession = this.HasInitializedThirdPartySession,
				InThirdPartySession = this.InThirdPartySession,

				SweepstakesMaxBetRunningTotal = this.SweepstakesMaxBetRunningTotal,

				LegacyUserId = this.LegacyUserId,

				CurrentVersion = this.CurrentVersion,
				CurrentLobby = this.CurrentLobby,
				HighestGrantedLevel = this.HighestGrantedLevel,
				SaveCycle = this.SaveCycle,
				IsFBUser = this.IsFBUser,

				MuteSound = this.MuteSound,
				MuteAll = this.MuteAll,
				MuteMusic = this.MuteMusic,

				TournamentsDisabled = this.TournamentsDisabled,
				AutoDownloadDisabled = this.AutoDownloadDisabled,

				QuickAutoSpin = this.QuickAutoSpin,
				LobbyPositionSaved = this.LobbyPositionSaved,
				LastLobbyPosition = this.LastLobbyPosition,

				BetMultiplier = this.BetMultiplier,
				MoneyInThePiggyBank = this.MoneyInThePiggyBank,
				LastCollection = this.LastCollection,
				SaveDate = this.SaveDate,

				ResultMode = this.ResultMode,

				HasAcceptedPermissions = this.HasAcceptedPermissions,

				UserModHistory = (this.UserModHistory != null) ? new List<string>(this.UserModHistory) : null,
				SeenPromotionalEvents = (this.SeenPromotionalEvents != null) ? new List<string>(this.SeenPromotionalEvents) : null,
				ActivePromotionalEvents = (this.ActivePromotionalEvents != null) ? new List<string>(this.ActivePromotionalEvents) : null,
				ScheduledPromotionalEvents = (this.ScheduledPromotionalEvents != null) ? new List<string>(this.ScheduledPromotionalEvents) : null,
				CollectedIncentives = (this.CollectedIncentives != null) ? new List<string>(this.CollectedIncentives) : null,
				Dates = (this.Dates != null) ? new Dictionary<string, DateTime>(this.Dates) : null,
				SaleTimestamps = (this.SaleTimestamps != null) ? new Dictionary<string, DateTime>(this.SaleTimestamps) : null,
				Flags = (this.Flags != null) ? new Dictionary<string, bool>(this.Flags) : null,
				Strings = (this.Strings != null) ? new Dictionary<string, string>(this.Strings) : null,
				PiggyBanksPurchased = (this.PiggyBanksPurchased != null) ? new Dictionary<string, double>(this.PiggyBanksPurchased) : null,
				PendingGiftSends = (this.PendingGiftSends != null) ? new Dictionary<string, DateTime>(this.PendingGiftSends) : null,		
				FeaturedMachines = (this.FeaturedMachines != null) ? new List<string>(this.FeaturedMachines) : null,
				MachinesPendingUnlock = (this.MachinesPendingUnlock != null) ? new List<string>(this.MachinesPendingUnlock) : null,
				UsedFTUESeeds = (this.UsedFTUESeeds != null) ? new List<uint>(this.UsedFTUESeeds) : null,
				RandomizedPersistedLobbyOrdering = (this.RandomizedPersistedLobbyOrdering != null) ? new List<string>(this.RandomizedPersistedLobbyOrdering) : null,
				SweepstakeCounts = (this.SweepstakeCounts != null) ? new Dictionary<string, int>(this.SweepstakeCounts) : null,
				ActiveLocalMailBoxItems = (this.ActiveLocalMailBoxItems != null) ? new List<string>(this.ActiveLocalMailBoxItems) : null,
				LocalMailBoxItemsClaimed = (this.LocalMailBoxItemsClaimed != null) ? new List<string>(this.LocalMailBoxItemsClaimed) : null,
				AdUnitLoadMap = (this.AdUnitLoadMap != null) ? new Dictionary<string, bool>(this.AdUnitLoadMap) : null,

				Resources = ResourceCollectionEx.DeepCopy(this.Resources),
				Stats = new Stats(this.Stats),
				PurchaseHistory = PurchaseHistoryQueueEx.DeepCopy(this.PurchaseHistory),
				PendingIncentives = IncentiveCollectionEx.DeepCopy(this.PendingIncentives),
				PendingLinkIncentives = IncentiveCollectionEx.DeepCopy(this.PendingLinkIncentives),
				BuffManager = (this.BuffManager != null) ? this.BuffManager.DeepCopy() : null,
				FBFriends = FBFriendCollectionEx.DeepCopy(this.FBFriends),
				TournamentCollection = (this.TournamentCollection != null) ? this.TournamentCollection.DeepCopy() : null,
				DoubleOrNothingData = (this.DoubleOrNothingData != null) ? this.DoubleOrNothingData.DeepCopy() : null,
				ProgressiveJackpotData = JackpotDataCollectionEx.DeepCopy(this.ProgressiveJackpotData),

				Challenges = ChallengeDataCollectionEx.DeepCopy(this.Challenges),
				Stages = StageDataCollectionEx.DeepCopy(this.Stages),
				Missions = MissionDataCollectionEx.DeepCopy(this.Missions),
				MachineProgressions = MachineProgressionDataEx.DeepCopy(this.MachineProgressions),
				Level = (this.Level != null) ? this.Level.DeepCopy() : null,
				NextLevel = (this.NextLevel != null) ? this.NextLevel.DeepCopy () : null,
				PotentiallyUnconsumedSkus = LeftOverPurchaseCollectionEx.DeepCopy(this.PotentiallyUnconsumedSkus)
			};
		}
	}
}
