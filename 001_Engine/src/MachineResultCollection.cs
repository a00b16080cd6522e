/*
 * Stores precomputed spin outcomes, each a comma-separated string of reel positions, in one list
 * per ResultType. Entries come from AddResult during generation, which caps and deduplicates them.
 * They also come from text or gzip files in the line format "type:weight:positions[:extra]", or
 * from merging in another collection. ApplyWeights sets each entry's weight from its Multiple, so
 * lower multiples become likelier and crowded 0.5-wide buckets are evened out. WriteToFile saves
 * the result. GetResult then draws an entry with probability proportional to its weight, and falls
 * back to LossWin entries when the asked-for type is empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;

namespace Engine
{
    /// <summary>
    /// One outcome: ResultString holds reel positions joined by commas, Weight drives random
    /// selection, and ExtraData holds sections split by '/', where the first section is integers
    /// split by '|'.
    /// </summary>
    public class WeightedResultString
    {
        public string ResultString;
        public float Weight;
        public float Multiple;
        public string ExtraData;

        public WeightedResultString()
        {
        }

        /// <summary>
        /// Splits on commas and parses each part, so "3,17,0" gives [3, 17, 0]; a non-numeric part
        /// makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public List<int> GetReelPositions()
        {
            string[] allParts = ResultString.Split(',');

            List<int> reelPositions = new List<int>();
            for (int i = 0; i < allParts.Length; i++)
            {
                reelPositions.Add(Convert.ToInt32(allParts[i]));
            }

            return reelPositions;
        }

        /// <summary>
        /// Only the text before the first '/' is used; "2|5/abc" gives [2, 5]. A null ExtraData
        /// throws a NullReferenceException here.
        /// </summary>
        public List<int> GetExtraIntData()
        {
            string[] lines = ExtraData.Split('/');

            string[] allParts = lines[0].Split('|');

            List<int> reelPositions = new List<int>();
            for (int i = 0; i < allParts.Length; i++)
            {
                reelPositions.Add(Convert.ToInt32(allParts[i]));
            }

            return reelPositions;
        }

        /// <summary>
        /// Returns the section between the first and second '/', so "2|5/abc/def" gives "abc";
        /// returns null when ExtraData has no '/'.
        /// </summary>
        public string GetExtraSecondaryData()
        {
            string[] lines = ExtraData.Split('/');

            if (lines.Length > 1)
                return lines[1];

            return null;
        }
    }

    public class MachineResultCollection
    {
        /// <summary>
        /// AddResult tests with greater-than, so a type's list keeps growing until it holds
        /// MAX_OF_A_TYPE + 1 entries.
        /// </summary>
        public static int MAX_OF_A_TYPE = 100;

        public Dictionary<ResultType, List<WeightedResultString>> Results = new Dictionary<ResultType, List<WeightedResultString>>();

        public MachineResultCollection()
        {
            //Initialize all the results lists
            for (int i = 0; i < Enum.GetValues(typeof(ResultType)).Length; i++)
            {
                // Keys are the integers 0 to count-1 cast to ResultType; a lookup with any other
                // ResultType value throws a KeyNotFoundException.
                Results[(ResultType)i] = new List<WeightedResultString>();
            }
        }

        /// <summary>
        /// Entries added here keep Weight at 0 until ApplyWeights runs, and GetResult then treats
        /// them all as weight 0.
        /// </summary>
        public void AddResult(ResultType type, List<int> pos, float multiple, string extraData = null)
        {
            if (Results[type].Count > MAX_OF_A_TYPE)
                return;

            string posString = string.Empty;
            foreach (int p in pos)
            {
                if (posString != string.Empty)
                    posString += ",";

                posString += p.ToString();
            }

            //Avoid dupes
            if (Results[type].Find(r => r.ResultString == posString) == null)
                Results[type].Add(new WeightedResultString() { ResultString = posString, Multiple = multiple, ExtraData = extraData });
        }

        /// <summary>
        /// The roll lands in [0, totalWeight), and weights are subtracted in list order until the
        /// remainder reaches 0 or below. With weights 1 and 3, a roll of 2.5 leaves 1.5 and then
        /// -1.5, so the second entry wins. If every weight is 0, the roll is 0 and the first entry
        /// wins.
        /// </summary>
        public WeightedResultString GetResult(ResultType type, Random Rand)
        {
            //Retrieve a random result from the type list
            if (Results[type].Count > 0)
            {
                float totalWeight = 0;
                foreach (var entry in Results[type])
                {
                    totalWeight += entry.Weight;
                }

                float randomWeight = (float)Rand.NextDouble() * totalWeight;

                WeightedResultString result = null;
                foreach (var entry in Results[type])
                {
                    randomWeight -= entry.Weight;
                    if (randomWeight <= 0)
                    {
                        result = entry;
                        break;
                    }
                }

                // Covers the case where float rounding leaves a small positive remainder after the
                // last entry.
                if (result == null)
                    result = Results[type][0];

                return result;
            }

            //Failing that at least return a LOSS
            if (Results[ResultType.LossWin].Count > 0)
            {
                // When LossWin is itself the empty type, the check above fails and the exception
                // below is thrown, so the call never recurses endlessly.
                return GetResult(ResultType.LossWin, Rand);
            }

            throw new Exception("No LossWin Results found for machine");
        }

        /// <summary>
        /// Appends without the cap or duplicate check that AddResult applies.
        /// </summary>
        public void Append(MachineResultCollection subCollection)
        {
            foreach (var entry in subCollection.Results)
                Results[entry.Key].AddRange(entry.Value);
        }

        /// <summary>
        /// Reads a plain, uncompressed text file with one entry per line in the same format that
        /// ReadFromFile expects; FileMode.Open throws if the file is missing.
        /// </summary>
        public void AddCustomEntries(string path)
        {
            using (var fstream = new FileStream(path, FileMode.Open))
            {
                StreamReader reader = new StreamReader(fstream);
                while (reader.Peek() >= 0)
                {
                    string line = reader.ReadLine();
                    AddWeightedResultStringFromRawData(line);
                }
            }
        }

        /// <summary>
        /// Writes one gzip-compressed line per entry, as type index, weight, positions and optional
        /// extra data joined by ':'. Multiple is not part of the line. ASCIIEncoding turns
        /// non-ASCII characters into '?'.
        /// </summary>
        public void WriteToFile(string path)
        {
            ASCIIEncoding asci = new ASCIIEncoding();

            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                using (GZipOutputStream gOut = new GZipOutputStream(fs))
                {
                    for (int typeItr = 0; typeItr < Enum.GetValues(typeof(ResultType)).Length; typeItr++)
                    {
                        foreach (var result in Results[(ResultType)typeItr])
                        {
                            // ExtraData must not contain ':', because the reader keeps only the
                            // fourth ':'-separated field.
                            string outputLine = typeItr + ":" + result.Weight + ":" + result.ResultString + (result.ExtraData == null ? string.Empty : ":" + result.ExtraData) + "\n";
                            byte[] outputBytes = asci.GetBytes(outputLine);
                            gOut.Write(outputBytes, 0, outputBytes.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects gzip data in the format WriteToFile produces; each decoded line goes through
        /// AddWeightedResultStringFromRawData.
        /// </summary>
        public void ReadFromFile(Stream fileStream)
        {
            using (GZipInputStream gInStream = new GZipInputStream(fileStream))
            {
                StreamReader reader = new StreamReader(gInStream);
                while (reader.Peek() >= 0)
                {
                    string line = reader.ReadLine();
                    AddWeightedResultStringFromRawData(line);
                }
            }
        }

        /// <summary>
        /// "2:0.5:3,17,0:1|4" gives type 2, weight 0.5, positions "3,17,0" and extra data "1|4".
        /// Multiple stays 0, and no cap or duplicate check applies. A line with fewer than three
        /// fields throws an IndexOutOfRangeException.
        /// </summary>
        public void AddWeightedResultStringFromRawData(string data)
        {
            string[] strBits = data.Split(':');
            ResultType resultType = (ResultType)Convert.ToInt32(strBits[0]);
            string extraData = null;
            if (strBits.Length >= 4)
                extraData = strBits[3];
            Results[resultType].Add(new WeightedResultString() {
                ResultString = strBits[2], 
                Weight = (float)Convert.ToDouble(strBits[1]),
                ExtraData = extraData
            });
        }

        /// <summary>
        /// The first pass counts the entries in each bucket of each type, because the second pass
        /// divides by that count. For a standard win with multiple 1.2 in bucket 1.0, where 4
        /// entries share the bucket, the weight is e^(0.5 - 0.72) / 4 ≈ 0.8025 / 4 ≈ 0.2006. Types
        /// outside both groups get weight 1, so their draws are uniform.
        /// </summary>
        public void ApplyWeights()
        {
            Dictionary<ResultType, Dictionary<float, float>> countMap = new Dictionary<ResultType, Dictionary<float, float>>();

            //Count
            for (int typeInt = 0; typeInt < Enum.GetValues(typeof(ResultType)).Length; typeInt++)
            {
                ResultType resultType = (ResultType)typeInt;
                countMap[resultType] = new Dictionary<float, float>();
                Dictionary<float, float> countForType = countMap[resultType];
                foreach (WeightedResultString result in Results[resultType])
                {
                    float bucket = CalcMultipleBucket(result.Multiple);

                    if (countForType.ContainsKey(bucket))
                    {
                        countForType[bucket]++;
                    }
                    else
                    {
                        countForType[bucket] = 1;
                    }
                }
            }

            for (int typeInt = 0; typeInt < Enum.GetValues(typeof(ResultType)).Length; typeInt++)
            {
                ResultType resultType = (ResultType)typeInt;
                foreach (WeightedResultString result in Results[resultType])
                {
                    //Weight = e^(0.5 - k * x) / N(B), k is 0.6 for standard wins and 0.2 for high and big wins
                    //Where B is the 0.5 bucket that the multiple falls in, N(B) is the number in that bucket
                    float weight = 1;
                    if (resultType == ResultType.StandardWin || resultType == ResultType.StandardWinWAnticipatedBonus || resultType == ResultType.StandardWinWAnticipatedFreespin || resultType == ResultType.StandardWinWithWilds)
                    {
                        float bucket = CalcMultipleBucket(result.Multiple);
                        weight = (float)Math.Exp(-0.6 * result.Multiple + 0.5) / countMap[resultType][bucket];
                    }
                    else if (resultType == ResultType.BigWin || resultType == ResultType.BigWinWAnticipatedBonus || resultType == ResultType.BigWinWAnticipatedFreespin || resultType == ResultType.BigWinWithWilds
                        || resultType == ResultType.StandardHighWin || resultType == ResultType.StandardHighWinWAnticipatedBonus || resultType == ResultType.StandardHighWinWAnticipatedFreespin || resultType == ResultType.StandardHighWinWithWilds)
                    {
                        float bucket = CalcMultipleBucket(result.Multiple);
                        weight = (float)Math.Exp(-0.2 * result.Multiple + 0.5) / countMap[resultType][bucket];
                    }

                    result.Weight = weight; 
                }
            }
        }

        /// <summary>
        /// Rounds down to a multiple of 0.5: 1.2 gives 1.0, 1.7 gives 1.5 and -0.2 gives -0.5.
        /// </summary>
        public float CalcMultipleBucket(float multiple)
        {
            return (float)Math.Floor(multiple * 2) / 2;
        }

        /// <summary>
        /// Gives the weight-averaged Multiple of a type; an empty list or a total weight of 0
        /// yields float NaN.
        /// </summary>
        public float GetWeightedRTP(ResultType type)
        {
            float sumWeight = 0;
            float sumResult = 0;
            foreach (WeightedResultString result in Results[type])
            {
                sumResult += result.Multiple * result.Weight;
                sumWeight += result.Weight;
            }

            return sumResult / sumWeight;
        }
    }

    /// <summary>
    /// Holds a result type with three separate weights; the class has no logic.
    /// </summary>
    public class SpinResultWeights
    {
        public ResultType Type;
        public float UpWeight;
        public float NeutralWeight;
        public float DownWeight;
    }
}
