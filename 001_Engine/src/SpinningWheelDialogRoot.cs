/*
 * Picks a sale option at random, weighted by each option's Weight. A WeightedTable is built once
 * from the options. Each GetResult call rolls an integer in [0, Sum) and lets the table map the
 * roll to an option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Config;

namespace Engine
{
    public class SpinningWheelDialogRoot
    {
        private WeightedTable<SaleConfigOption> m_table;

        public SpinningWheelDialogRoot(List<SaleConfigOption> options)
        {
            m_table = new WeightedTable<SaleConfigOption>(s => s.Weight, options);
        }

        public SaleConfigOption GetResult()
        {
            // Each call makes a new Random, so the two rolls are not drawn from one shared
            // sequence.
            Random rand = new Random();
            int roll = rand.Next(0, m_table.Sum);
            return m_table.Select(roll);
        }
    }
}
