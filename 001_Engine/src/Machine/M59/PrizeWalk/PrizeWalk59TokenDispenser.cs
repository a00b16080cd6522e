/*
 * Hands out tokens from a fixed, looping list of configs for each column, with a separate read
 * position per column.
 */
using System.Collections.Generic;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59TokenDispenser : IPrizeWalk59TokenDispenser
    {
        private readonly IPrizeWalk59ElementFactory ElementFactory;
        
        private readonly List<List<PrizeWalk59TokenConfig>> TokenColumns;
        private readonly int[] NextTokenIndices;

        public PrizeWalk59TokenDispenser(List<List<PrizeWalk59TokenConfig>> tokenColumns, IPrizeWalk59ElementFactory elementFactory)
        {
            TokenColumns = tokenColumns;
            ElementFactory = elementFactory;

            NextTokenIndices = new int[tokenColumns.Count];
        }

        public PrizeWalk59Token DispenseNextTokenForColumn(int columnIndex)
        {
            // An empty column list throws here on first use.
            var config = TokenColumns[columnIndex][NextTokenIndices[columnIndex]];

            var token = ElementFactory.CreateToken(config);

            // Wraps to the start; e.g. with 3 configs a column yields 0, 1, 2, 0, 1. The index
            // moves only after CreateToken returns, so a factory that throws leaves it unchanged.
            NextTokenIndices[columnIndex] = (NextTokenIndices[columnIndex] + 1)%TokenColumns[columnIndex].Count;

            return token;
        }
    }
}
