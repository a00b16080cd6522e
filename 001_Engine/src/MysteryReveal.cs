/*
 * Holds the symbols a mystery reveal actually shows; the list stays null until assigned.
 */
using System.Collections.Generic;
using Engine;

namespace Engine
{
    public class MysteryReveal
    {
        public MysteryReveal()
        {
        }

        public List<Symbol> ActualResults { get; set; }
    }
}
