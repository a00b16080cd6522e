/*
 * Builds a triple wheel bonus configuration from a binary Excel workbook through the static
 * FromFile factory. Each sheet is routed by its name: Machine goes to the inherited loader,
 * WheelTickerPicker becomes the Tickers list, and each of the three WheelLayout sheets becomes a
 * payout list stored in Payouts under its own sheet name. GetWheels returns those same three names
 * for use as Payouts keys, though a key is absent if its sheet was missing from the workbook.
 */
using System.IO;
using Excel;
using System.Collections.Generic;
using System;

namespace Engine {
	public class TripleWheelConfig : BonusBaseConfig {
		public TripleWheelConfig() {}

		public Dictionary<string, List<TripleWheelPayout>> Payouts = new Dictionary<string, List<TripleWheelPayout>>();
		public List<TickerConfig> Tickers = new List<TickerConfig>();

		public int SpinMax { get; set; }

		public int TickersCount { get; set; }

		public static TripleWheelConfig FromFile(Stream fileStream) {
			var config = new TripleWheelConfig();

			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
						case "Machine":
							config.PopulateMachineConfig(excelReader);
							break;
						case "WheelTickerPicker":
							config.PopulateWheelTickerPickerConfig(excelReader);
							break;
						case "WheelLayoutGreen":
						case "WheelLayoutYellow":
						case "WheelLayoutRed":
							config.PopulateWheelLayoutConfig(excelReader, excelReader.Name);
							break;
					}
				} while (excelReader.NextResult());
			}

			return config;
		}

		private void PopulateWheelTickerPickerConfig(IExcelDataReader excelReader) {
			List<TickerConfig> tickers = new List<TickerConfig>();
			excelReader.Read();

			while (excelReader.Read()) {
				// Rows with an empty first cell are skipped, so blank rows can sit in the sheet.
				if (excelReader.IsDBNull(0)) {
					continue;
				}

				string tickerIndexOffset = excelReader.GetString(1);
				// Splits on colons, so "0:2:-1" gives [0, 2, -1]. Int32.Parse throws on any part
				// that is not an integer, such as the empty part in "1::2".
				string[] arrayTickerIndexOffset = tickerIndexOffset.Split(':');
				List<int> tickerIndexOffsetList = new List<int>();
				foreach (string i in arrayTickerIndexOffset) {
					tickerIndexOffsetList.Add(Int32.Parse(i));
				}

				string indexArray = excelReader.GetString(2);
				string[] arrayIndexArray = indexArray.Split(':');
				List<int> indexArrayList = new List<int>();
				foreach (string i in arrayIndexArray) {
					indexArrayList.Add(Int32.Parse(i));
				}

				TickerConfig ticker = new TickerConfig() {
					WheelName = excelReader.GetString(0),
					TickerIndexOffsets = tickerIndexOffsetList,
					ArrayIndexes = indexArrayList,
					Weight = excelReader.GetDouble(3)
				};

				tickers.Add(ticker);
			}
			Tickers = tickers;
		}

		private void PopulateWheelLayoutConfig(IExcelDataReader excelReader, string name) {
			List<TripleWheelPayout> wheel = new List<TripleWheelPayout>();
			excelReader.Read();

			while (excelReader.Read()) {
				if (excelReader.IsDBNull(0)) {
					continue;
				}
				// Every slice gets the same size of 1.0. TextColor and SliceSize come from
				// SpinningWheelSlice.
				TripleWheelPayout payout = new TripleWheelPayout() {
					Resource = excelReader.GetString(0),
					BetMultiplier = excelReader.GetDouble(1),
					Weight = excelReader.GetDouble(2),
					TextColor = excelReader.GetString(3),
					WedgeColor = excelReader.GetString(4),
					JackpotType = excelReader.GetString(5),
					SliceSize = 1.0
				};
				wheel.Add(payout);
			}

			// Indexer assignment replaces any earlier list for the same sheet name, where Add
			// would throw instead.
			Payouts[name] = wheel;
		}

		public bool HasJackpot() {
			bool hasJackpot = false;
			foreach (KeyValuePair<string, List<TripleWheelPayout>> entry in Payouts) {
				foreach (TripleWheelPayout payout in entry.Value) {
					// The break leaves only the inner loop. The result is true if any payout on
					// any wheel has the GrandJackpot type.
					if (payout.JackpotType == "GrandJackpot")
					{
						hasJackpot = true;
						break;
					}
				}
			}
			return hasJackpot;
		}

		public List<string> GetWheels() {
			return new List<string>() {"WheelLayoutGreen", "WheelLayoutYellow", "WheelLayoutRed"};
		}
    }
}
