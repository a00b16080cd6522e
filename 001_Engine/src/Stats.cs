/*
 * Holds running statistics: install, play and purchase dates, payer flags, spin and bet counts,
 * and per-source totals of credits and other resources flowing in and out. The Track methods add
 * amounts into keyed dictionaries and create a zero entry on first use, so callers never register
 * a source beforehand. The default constructor creates every dictionary empty, which both the
 * Track methods and the copy constructor rely on. The copy constructor builds a snapshot whose
 * dictionaries are new objects, so later tracking on one instance does not change the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine {
    /// <summary>
    /// Per-source flags kept beside the credit totals. The class holds only a bool, so the
    /// memberwise clone in DeepCopy is a fully independent copy.
    /// </summary>
    public class CreditFlowStatParams {
        public bool IsFeaturedMachine;

        public CreditFlowStatParams() {}

        public CreditFlowStatParams DeepCopy() {
            return (CreditFlowStatParams)MemberwiseClone();
        }
    }

    public class Stats {
        /// <summary>
        /// Starts with null dates, zero counters and sums, and empty dictionaries. Members not
        /// assigned here, such as PayerVerifiedCount, FirstPurchaseLevel and the high-roller spin
        /// counts, keep their type defaults of zero, false or null.
        /// </summary>
        public Stats() {
            InstallDate = null;
            LastPlayed = null;
            LastPurchase = null;
            PayerStatus = false;
            IsPayerInEra1 = false;
            IsPayerInEra2 = false;

            WheelSpinCount = 0;
            SpinCount = 0;
            BetCount = 0;
            TotalTransactions = 0;

            SumBets = 0.0;
            FirstPurchasePrice = 0.0;
            TotalSpend = 0.0;
            SumPurchases = 0.0;
            ChallengesCompleted = 0;

            CreditInflow = new Dictionary<string, double>();
            CreditOutflow = new Dictionary<string, double>();
            CreditInflowStatParams = new Dictionary<string, CreditFlowStatParams>();
            CreditOutflowStatParams = new Dictionary<string, CreditFlowStatParams>();
            SumWinMultipliers = new Dictionary<string, double>();
            WheelSpinInflow = new Dictionary<string, double>();
            VIPPointInflow = new Dictionary<string, double>();
            GenericInflow = new Dictionary<string, Dictionary<string, double>>();
            GenericOutflow = new Dictionary<string, Dictionary<string, double>>();

            HasSpunOnceThisSession = false;
            // A fresh instance counts as flushed, and RegisteredEmail starts as an empty string
            // rather than null.
            SessionDataFlushed = true;
            RegisteredEmail = string.Empty;
            IsHighRoller = false;

            AdReliefTimes = new Dictionary<string, DateTime>();
        }

        /// <summary>
        /// Copies every property from source; source and each of its dictionaries must be non-null,
        /// or this throws. Value-type and string properties are assigned directly. Dictionaries of
        /// doubles or DateTimes are copied through their constructors, and the nested dictionaries
        /// are rebuilt level by level. The new dictionaries use the default key comparer.
        /// </summary>
        public Stats(Stats source) {
            InstallDate = source.InstallDate;
            PayerStatus = source.PayerStatus;
            IsPayerInEra1 = source.IsPayerInEra1;
            IsPayerInEra2 = source.IsPayerInEra2;
            PayerStatusVerified = source.PayerStatusVerified;
            PayerVerifiedCount = source.PayerVerifiedCount;
            LastPlayed = source.LastPlayed;
            LastPlayedDay = source.LastPlayedDay;
            ServerTime = source.ServerTime;
            AdReliefTimes = new Dictionary<string, DateTime>(source.AdReliefTimes);

            SumPurchases = source.SumPurchases;
            LastPurchase = source.LastPurchase;
            FirstPurchasePrice = source.FirstPurchasePrice;
            TotalTransactions = source.TotalTransactions;
            FirstPurchaseLevel = source.FirstPurchaseLevel;
            FirstPurchaseTenure = source.FirstPurchaseTenure;
            TotalSpend = source.TotalSpend;
            LastPossibleSessionEnd = source.LastPossibleSessionEnd;

            SpinCount = source.SpinCount;
            SumBets = source.SumBets;
            BetCount = source.BetCount;

            CreditInflow = new Dictionary<string, double>(source.CreditInflow);
            CreditOutflow = new Dictionary<string, double>(source.CreditOutflow);
            // Each CreditFlowStatParams is cloned, so setting IsFeaturedMachine on the copy leaves
            // the source unchanged. ToDictionary cannot meet duplicate keys here, because the keys
            // come from a dictionary.
            CreditInflowStatParams = source.CreditInflowStatParams.Select(pair => new KeyValuePair<string, CreditFlowStatParams>(pair.Key, pair.Value.DeepCopy())).ToDictionary(p => p.Key, p => p.Value);
            CreditOutflowStatParams = source.CreditOutflowStatParams.Select(pair => new KeyValuePair<string, CreditFlowStatParams>(pair.Key, pair.Value.DeepCopy())).ToDictionary(p => p.Key, p => p.Value);
            SumWinMultipliers = new Dictionary<string, double>(source.SumWinMultipliers);

            WheelSpinCount = source.WheelSpinCount;
            WheelSpinInflow = new Dictionary<string, double>(source.WheelSpinInflow);

            VIPPointInflow = new Dictionary<string, double>(source.VIPPointInflow);

            // Copying only the outer dictionary would share the inner ones, so each inner
            // dictionary is copied separately to keep later tracking independent.
            GenericInflow = new Dictionary<string, Dictionary<string, double>>();
            foreach (var pair in source.GenericInflow) {
                GenericInflow[pair.Key] = new Dictionary<string, double>(pair.Value);
            }
            GenericOutflow = new Dictionary<string, Dictionary<string, double>>();
            foreach (var pair in source.GenericOutflow) {
                GenericOutflow[pair.Key] = new Dictionary<string, double>(pair.Value);
            }

            HasSpunOnceThisSession = source.HasSpunOnceThisSession;
            SessionDataFlushed = source.SessionDataFlushed;
            HighRollerTotalSpins = source.HighRollerTotalSpins;
            HighRollerTierSpins = source.HighRollerTierSpins;
            HighRollerTierStartDate = source.HighRollerTierStartDate;
            RegisteredEmail = source.RegisteredEmail;
            IsHighRoller = source.IsHighRoller;
            ChallengesCompleted = source.ChallengesCompleted;
        }

        public DateTime? InstallDate { get; set; }
        public bool PayerStatus { get; set; }
        public bool PayerStatusVerified { get; set; }
        public bool IsPayerInEra1 { get; set; }
        public bool IsPayerInEra2 { get; set; }
        public int PayerVerifiedCount { get; set; }
        public DateTime? LastPlayed { get; set; }
        public DateTime? LastPlayedDay { get; set; }
        public DateTime? ServerTime { get; set; }
        public Dictionary<string, DateTime> AdReliefTimes { get; set; }
        public double SumPurchases { get; set; }
        public DateTime? LastPurchase { get; set; }
        public double FirstPurchasePrice { get; set; }
        public int TotalTransactions { get; set; }
        public int? FirstPurchaseLevel { get; set; }
        public int? FirstPurchaseTenure { get; set; }
        public double TotalSpend { get; set; }

        public DateTime? LastPossibleSessionEnd { get; set; }

        public int SpinCount { get; set; }
        public double SumBets { get; set; }
        public int BetCount { get; set; }

        public Dictionary<string, double> CreditInflow { get; set; }
        public Dictionary<string, double> CreditOutflow { get; set; }
        public Dictionary<string, CreditFlowStatParams> CreditInflowStatParams { get; set; }
        public Dictionary<string, CreditFlowStatParams> CreditOutflowStatParams { get; set; }
        public Dictionary<string, Dictionary<string, double>> GenericInflow { get; set; }
        public Dictionary<string, Dictionary<string, double>> GenericOutflow { get; set; }
        public Dictionary<string, double> SumWinMultipliers { get; set; }

        public int WheelSpinCount { get; set; }
        public Dictionary<string, double> WheelSpinInflow { get; set; }
        public Dictionary<string, double> VIPPointInflow { get; set; }
        public bool HasSpunOnceThisSession { get; set; }
        public bool SessionDataFlushed { get; set; }
        public int HighRollerTotalSpins { get; set; }
        public int HighRollerTierSpins { get; set; }
        public DateTime? HighRollerTierStartDate { get; set; }
        public string RegisteredEmail { get; set; }
        public bool IsHighRoller { get; set; }
        public int ChallengesCompleted { get; set; }
        /// <summary>
        /// Adds amount to the source's running credit inflow, starting from zero the first time a
        /// source appears, and records whether that source is featured. The flag is overwritten on
        /// every call, so the latest call wins. For example, TrackInflow("a", 100, false) followed
        /// by TrackInflow("a", 50, true) leaves a total of 150 flagged as featured. A null source
        /// throws from ContainsKey.
        /// </summary>
        public void TrackInflow(string source, double amount, bool isFeatured) {
            if (!CreditInflow.ContainsKey(source)) {
                CreditInflow.Add(source, 0);
            }
            CreditInflow[source] += amount;

            if (!CreditInflowStatParams.ContainsKey(source)) {
                CreditInflowStatParams.Add(source, new CreditFlowStatParams());
            }
            CreditInflowStatParams[source].IsFeaturedMachine = isFeatured;
        }

        /// <summary>
        /// Mirrors TrackInflow for the outflow totals and their featured flags, with the same rule
        /// that the latest call wins.
        /// </summary>
        public void TrackOutflow(string source, double amount, bool isFeatured) {
            if (!CreditOutflow.ContainsKey(source)) {
                CreditOutflow.Add(source, 0);
            }
            CreditOutflow[source] += amount;

            if (!CreditOutflowStatParams.ContainsKey(source)) {
                CreditOutflowStatParams.Add(source, new CreditFlowStatParams());
            }
            CreditOutflowStatParams[source].IsFeaturedMachine = isFeatured;
        }

        /// <summary>
        /// Totals are kept per resource name and then per source, with both levels created on
        /// demand. Adding 5 and then 3 for the same resource and source leaves 8, while a new
        /// source under that resource starts its own total at zero.
        /// </summary>
        public void TrackGenericInflow(string resourceName, string source, double amount) {
            if (!GenericInflow.ContainsKey(resourceName)) {
                GenericInflow.Add(resourceName, new Dictionary<string, double>());
            }
            if (!GenericInflow[resourceName].ContainsKey(source)) {
                GenericInflow[resourceName].Add(source, 0);
            }
            GenericInflow[resourceName][source] += amount;
        }

        /// <summary>
        /// Uses the same two-level accumulation as TrackGenericInflow, writing into the outflow
        /// table.
        /// </summary>
        public void TrackGenericOutflow(string resourceName, string source, double amount) {
            if (!GenericOutflow.ContainsKey(resourceName)) {
                GenericOutflow.Add(resourceName, new Dictionary<string, double>());
            }
            if (!GenericOutflow[resourceName].ContainsKey(source)) {
                GenericOutflow[resourceName].Add(source, 0);
            }
            GenericOutflow[resourceName][source] += amount;
        }

        /// <summary>
        /// Stores the sum of multipliers per source, not an average: calls with 2 and then 3 leave
        /// 5.
        /// </summary>
        public void TrackWinMultiplier(string source, double multiplier) {
            if (!SumWinMultipliers.ContainsKey(source)) {
                SumWinMultipliers.Add(source, 0);
            }
            SumWinMultipliers[source] += multiplier;
        }

        /// <summary>
        /// Accumulates amounts per source only. Neither this method nor TrackVIPPointInflow changes
        /// WheelSpinCount or any flag.
        /// </summary>
        public void TrackWheelSpinInflow(string source, double amount) {
            if (!WheelSpinInflow.ContainsKey(source)) {
                WheelSpinInflow.Add(source, 0);
            }
            WheelSpinInflow[source] += amount;
        }

        public void TrackVIPPointInflow(string source, double amount) {
            if (!VIPPointInflow.ContainsKey(source)) {
                VIPPointInflow.Add(source, 0);
            }
            VIPPointInflow[source] += amount;
        }
    }
}
