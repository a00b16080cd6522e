/*
 * Loads the weighted result tables for four bonus game types from binary Excel workbooks. Each
 * config constructor walks every sheet of the stream in turn, hands the Machine sheet to the
 * inherited PopulateMachineConfig and the Results sheet to its own PopulateResults, and ignores
 * any other sheet name. Each PopulateResults skips the header row, builds one result object per
 * later row by fixed column position, and keeps only the rows that pass its filter. If the
 * workbook has no Results sheet, PossibleResults stays null rather than empty.
 */
using System.IO;
using Excel;
using System.Data;
using System.Collections.Generic;
using System;

namespace Engine {
    public class HiLoConfig : BonusBaseConfig {

		public HiLoConfig(Stream fileStream) {
			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				// The reader already sits on the first sheet, so checking Name before calling
				// NextResult makes sure the first sheet is handled too.
				do {
					switch (excelReader.Name) {
						case "Machine":
							PopulateMachineConfig(excelReader);
							break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
					}
				} while (excelReader.NextResult());
			}
		}

		public List<HiLoResult> PossibleResults {
			get {return results;}
		}
		/// <summary>
		/// Assigned only by PopulateResults, which builds a new list each time a Results sheet is
		/// read.
		/// </summary>
		private List<HiLoResult> results;

        private void PopulateResults(IExcelDataReader excelReader) {
			results = new List<HiLoResult>();
			// Consumes the header row so the loop starts on data.
			excelReader.Read();

			while (excelReader.Read()) {
				// Keeps rows with a zero reward and drops negative ones: a reward of 0 is kept, -1
				// is skipped. The columns are step, reward and weight.
				if (excelReader.GetDouble(1) >= 0) {
					var result = new HiLoResult() {
						Step = excelReader.GetInt32(0),
                        Reward = excelReader.GetDouble(1),
                        Weight = excelReader.GetFloat(2)
					};
					results.Add(result);
				}
			}
		}
	}

    public class HiLoResult {
        public int Step;
        public double Reward;
        public float Weight;
    }

    #region Deal Or No Deal

    public class DealNoDealConfig : BonusBaseConfig {

		public DealNoDealConfig(Stream fileStream) {
			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
						case "Machine":
							PopulateMachineConfig(excelReader);
							break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
					}
				} while (excelReader.NextResult());
			}
		}

		public List<DealNoDealResult> PossibleResults {
			get {return results;}
		}
		private List<DealNoDealResult> results;

        private void PopulateResults(IExcelDataReader excelReader) {
			results = new List<DealNoDealResult>();
			excelReader.Read();

			while (excelReader.Read()) {
				// Drops rows whose weight is zero or negative. The columns are range minimum,
				// range maximum and weight.
				if (excelReader.GetFloat(2) > 0) {
					var result = new DealNoDealResult() {
						RangeMin = excelReader.GetDouble(0),
                        RangeMax = excelReader.GetDouble(1),
                        Weight = excelReader.GetFloat(2)
					};
					results.Add(result);
				}
			}
		}

        public int NumPicks { get; set; }
	}

    public class DealNoDealResult {
        public double RangeMin;
        public double RangeMax;
        public float Weight;
    }

    #endregion

    public class FindPairConfig : BonusBaseConfig {

		public FindPairConfig(Stream fileStream) {
			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
						case "Machine":
							PopulateMachineConfig(excelReader);
							break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
					}
				} while (excelReader.NextResult());
			}
		}

		public List<FindPairResult> PossibleResults {
			get {return results;}
		}
		private List<FindPairResult> results;

        private void PopulateResults(IExcelDataReader excelReader) {
			results = new List<FindPairResult>();
			excelReader.Read();

			while (excelReader.Read()) {
				// Filters on the weight in column 3, so a row with weight 0 is dropped even when
				// it names a win. Columns 0 and 1 build the win as a resource name and count, and
				// column 2 is the graphic.
				if (excelReader.GetFloat(3) > 0) {
					var result = new FindPairResult() {
						UnscaledWin = new Resource() {
                            Name    = excelReader.GetString(0), 
                            Count   = excelReader.GetDouble(1)
                        },
                        Graphic     = excelReader.GetString(2),
                        Weight      = excelReader.GetFloat(3)
					};
                    results.Add(result);
				}
			}
		}

        public int MinimumPicks { get; set; }
    }

    public class FindPairResult {
        public Resource UnscaledWin;
        public string Graphic;
        public float Weight;
    }

    #region Pick Random (Pound the Nail)

    public class PickRandomConfig : BonusBaseConfig {

        public PickRandomConfig(Stream fileStream) {
			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
						case "Machine":
							PopulateMachineConfig(excelReader);
							break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
					}
				} while (excelReader.NextResult());
			}
		}

		public List<PickRandomResult> PossibleResults {
			get {return results;}
		}
		private List<PickRandomResult> results;

        private void PopulateResults(IExcelDataReader excelReader) {
			results = new List<PickRandomResult>();
			excelReader.Read();

			// Unlike the other tables, every data row is kept, zero-weight rows included. Column 2
			// is read as a boolean scale flag.
			while (excelReader.Read()) {
				var result = new PickRandomResult() {
                    UnscaledWin = new Resource() {
                        Name    = excelReader.GetString(0), 
                        Count   = excelReader.GetDouble(1)
                    },
					ScaleResult = excelReader.GetBoolean(2),
                    Weight      = excelReader.GetFloat(3)
				};
				results.Add(result);
			}
		}

        public int MinimumPicks { get; set; }
        
        public int NumberFailPicksEndBonus { get; set; }
    }

    /// <summary>
    /// UnscaledWin, ScaleResult and Weight, filled by the loader above, are inherited from
    /// PickResult. Asset and Multiplier are not filled by the loader.
    /// </summary>
    public class PickRandomResult: PickResult {        
        public string Asset;
        public int Multiplier;
    }

    #endregion
}
