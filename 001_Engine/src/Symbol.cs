/*
 * Describes a reel symbol: its name, type, art, sounds, animations, multiplier and respin
 * settings. SymbolWithPosition pairs a symbol with grid x and y. HitSound can hold a "multi:" list
 * that is read out one entry per get, using a private counter that ResetHitCount clears. Copy
 * clones every setting but starts that counter at 0.
 */
using System;
using System.Linq;

namespace Engine
{
    public class SymbolWithPosition
    {
        public SymbolWithPosition()
        {
        }

        public Symbol Symbol { get; set; }
        public int x { get; set; }
        public int y { get; set; }
    }

    public class Symbol
    {
        private string hitSound;
        /// <summary>
        /// Counts how many "multi:" hit sounds have been handed out; only the HitSound getter and
        /// ResetHitCount change it.
        /// </summary>
        private int hitCount;

        public Symbol()
        {
        }

        public string Name { get; set; }

        public string Type { get; set; }

        public string ArtAsset { get; set; }

        public string MatchSound { get; set; }

        public string MatchAnimation { get; set; }

        public string MatchAnimationType { get; set; }

        public Point Location { get; set; }

        public string AnticipationSound { get; set; }

        public string AnticipationAnimation { get; set; }

        public double Multiplier { get; set; }

        public int RespinCount { get; set; }

        public string RespinAnimation { get; set; }

        public int RespinCurve { get; set; }

        public double SyncHiddenWeight { get; set; }

        public bool ConnectedSymbol { get; set; }

        public string StickyRespinTrigger { get; set; }

        public string Animation { get; set; }

        public float AnimationScale { get; set; }
        public float AnimationScaleZ { get; set; }

        public string HitSound
        {
            // Reading the getter has a side effect. For "multi:a:b", the first read returns "a",
            // the second returns "b", and later reads return null until ResetHitCount runs. Any
            // value without "multi:" is returned as is.
            get
            {
                if (!string.IsNullOrEmpty(hitSound) && hitSound.Contains("multi:"))
                {
                    string[] parts = hitSound.Split(':');
                    // Index 0 holds the "multi" marker, so hitCount + 1 must be a valid index
                    // before the counter moves.
                    if (parts.Length > hitCount + 1)
                    {
                        hitCount++;
                        return parts[hitCount];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return hitSound;
                }
            }
            set
            {
                hitSound = value;
            }
        }

        public string StickyWildReplacement { get; set; }

        public void ResetHitCount()
        {
            hitCount = 0;
        }

        public bool IsWild()
        {
            // An exact, case-sensitive comparison: only "Wild" and "HiddenWild" count.
            return Type == "Wild" || Type == "HiddenWild";
        }

        public bool IsMysteryWild()
        {
            return Name == "MysteryWild";
        }

        public bool HasHitSounds 
        {
            get
            {
                // Checks the raw field, so it stays true for a "multi:" list even after every
                // entry has been used.
                return !string.IsNullOrEmpty(hitSound);
            }
        }

        public Symbol Copy()
        {
            // Strings and Location are copied by assignment; hitCount is not set, so the copy
            // starts its hit-sound sequence from the beginning.
            return new Symbol
            {
                Name = this.Name,
                Type = this.Type,
                ArtAsset = this.ArtAsset,
                MatchSound = this.MatchSound,
                MatchAnimation = this.MatchAnimation,
                MatchAnimationType = this.MatchAnimationType,
                Location = this.Location,
                AnticipationSound = this.AnticipationSound,
                AnticipationAnimation = this.AnticipationAnimation,
                Multiplier = this.Multiplier,
                RespinCount = this.RespinCount,
                RespinAnimation = this.RespinAnimation,
                RespinCurve = this.RespinCurve,
                SyncHiddenWeight = this.SyncHiddenWeight,
                ConnectedSymbol = this.ConnectedSymbol,
                StickyRespinTrigger = this.StickyRespinTrigger,
                Animation = this.Animation,
                AnimationScale = this.AnimationScale,
                AnimationScaleZ = this.AnimationScaleZ,
                StickyWildReplacement = this.StickyWildReplacement,
                hitSound = this.hitSound
            };
        }
    }
}
