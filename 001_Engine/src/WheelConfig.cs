/*
 * Loads a wheel bonus configuration from a binary Excel workbook. The Machine sheet goes to the
 * inherited loader, the Steps sheet becomes weighted step counts, and the Positions sheet becomes
 * a reward for each wheel position. Each list stays null if its sheet is absent.
 */
using System.IO;
using Excel;
using System.Data;
using System.Collections.Generic;

namespace Engine {
    public class WheelConfig : BonusBaseConfig {

		public WheelConfig(Stream fileStream) {
			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
						case "Machine":
							PopulateMachineConfig(excelReader);
							break;
						case "Steps":
							PopulateSteps(excelReader);
							break;
						case "Positions":
							PopulatePositions(excelReader);
							break;
					}
				} while (excelReader.NextResult());
			}
		}

		public int SpinMax { get; set; }

		public List<WheelSteps> PossibleSteps {
			get {return this.possibleSteps;}
		}
		private List<WheelSteps> possibleSteps;

		public List<WheelPosition> Positions {
			get {return this.positions;}
		}
		private List<WheelPosition> positions;

		
		private void PopulateSteps(IExcelDataReader excelReader) {

			possibleSteps = new List<WheelSteps>();
			// Skips the header. The columns are step count and weight, and rows with a weight of 0
			// or less are dropped.
			excelReader.Read();

			while (excelReader.Read()) {
				if (excelReader.GetFloat(1) > 0) {
					var result = new WheelSteps() {
						Steps = excelReader.GetInt32(0),
						Weight = excelReader.GetFloat(1)
					};
					possibleSteps.Add(result);
				}
			}
		}

		private void PopulatePositions(IExcelDataReader excelReader) {
			positions = new List<WheelPosition>();
			excelReader.Read();

			while (excelReader.Read()) {
				// Positions with a zero reward are dropped, so such a position has no entry at all
				// rather than an entry with a reward of 0.
				if (excelReader.GetDouble(1) > 0) {
					var result = new WheelPosition() {
						Position = excelReader.GetInt32(0),
						Reward = excelReader.GetDouble(1)
					};
					positions.Add(result);
				}
			}
		}
	}

	public class WheelSteps {
		public int Steps;
		public float Weight;
	}

	public class WheelPosition {
		public int Position;
		public double Reward;
	}
}
