using System.Collections.Generic;
using System.IO;
using Excel;

namespace Engine
{
    /// <summary>
    /// The PrizeWalk59 bonus: the Machine sheet (grid size, lives, upgrade multiplier, cursor,
    /// turn limit, jackpot), a Tokens sheet (column, type, multiplier) giving the tokens that drop
    /// into each grid column in turn, and a Moves sheet (position, move, weight) giving the moves
    /// the spinner draws from at each cursor position.
    /// </summary>
    public class PrizeWalk59Config : BonusBaseConfig
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int InitialLivesCount { get; set; }
        public double InitialUpgradeMultiplier { get; set; }
        public double UpgradeMultiplierIncrement { get; set; }

        /// <summary>
        /// Written "x, y" on the Machine sheet.
        /// </summary>
        public Point InitialCursorPosition { get; set; }
        public int TurnLimit { get; set; }

        /// <summary>
        /// The jackpot is this times the player's bet.
        /// </summary>
        public double JackpotMultiplier { get; set; }

        /// <summary>
        /// TokenColumns[x] is the tokens of grid column x, in the order they drop.
        /// </summary>
        public List<List<PrizeWalk59TokenConfig>> TokenColumns { get; private set; }

        public Dictionary<Point, List<PrizeWalk59WeightedMove>> MoveTables { get; private set; }

        public PrizeWalk59Config(Stream fileStream)
        {
            TokenColumns = new List<List<PrizeWalk59TokenConfig>>();
            MoveTables = new Dictionary<Point, List<PrizeWalk59WeightedMove>>();
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Tokens":
                            PopulateTokens(excelReader);
                            break;
                        case "Moves":
                            PopulateMoves(excelReader);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        /// <summary>
        /// A Point is not a plain property type, so BaseConfig hands its row here.
        /// </summary>
        public override void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
            if (excelReader.GetString(0) == "InitialCursorPosition")
            {
                InitialCursorPosition = Point.Parse(excelReader.GetString(1));
            }
        }

        private void PopulateTokens(IExcelDataReader excelReader)
        {
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                // blank lines at the end are a common slip
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                int column = excelReader.GetInt32(0);
                while (TokenColumns.Count <= column)
                {
                    TokenColumns.Add(new List<PrizeWalk59TokenConfig>());
                }
                TokenColumns[column].Add(new PrizeWalk59TokenConfig()
                {
                    Type = excelReader.GetString(1),
                    Multiplier = excelReader.GetDouble(2)
                });
            }
        }

        private void PopulateMoves(IExcelDataReader excelReader)
        {
            excelReader.Read(); // header
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }
                Point position = Point.Parse(excelReader.GetString(0));
                if (!MoveTables.ContainsKey(position))
                {
                    MoveTables[position] = new List<PrizeWalk59WeightedMove>();
                }
                MoveTables[position].Add(new PrizeWalk59WeightedMove()
                {
                    MoveVector = Point.Parse(excelReader.GetString(1)),
                    Weight = excelReader.GetInt32(2)
                });
            }
        }
    }

    /// <summary>
    /// A token of a grid column: "credit" (paying Multiplier times the bet), "life", "upgrade",
    /// "fire" or "end".
    /// </summary>
    public class PrizeWalk59TokenConfig
    {
        public string Type { get; set; }
        public double Multiplier { get; set; }
    }

    /// <summary>
    /// A move the cursor can make, with its weight in the draw.
    /// </summary>
    public class PrizeWalk59WeightedMove
    {
        public Point MoveVector { get; set; }
        public int Weight { get; set; }
    }
}
