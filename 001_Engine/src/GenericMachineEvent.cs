/*
 * Static registry of callbacks that may produce a winning from a machine name, a bet and a random
 * source. The first callback in registration order that gives a non-null winning decides the
 * result.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class GenericMachineEvent
    {
        static List<Func<string, double, Random, GenericMachineEventWinning>> Callbacks;

        /// <summary>
        /// Null callbacks are ignored and the list is created on first use. Registering the same
        /// callback twice adds it twice.
        /// </summary>
        public static void RegisterWinningsCallback(Func<string, double, Random, GenericMachineEventWinning> callback)
        {
            if (callback == null)
            {
                return;
            }
            if (Callbacks == null)
            {
                Callbacks = new List<Func<string, double, Random, GenericMachineEventWinning>>();
            }
            Callbacks.Add(callback);
        }

        /// <summary>
        /// Returns null when no callback is registered or when every callback declines.
        /// </summary>
        public static GenericMachineEventWinning GetResourceWinning(string machine, double bet, Random rand)
        {
            if (Callbacks != null)
            {
                foreach (Func<string, double, Random, GenericMachineEventWinning> callback in Callbacks)
                {
                    GenericMachineEventWinning winning = callback(machine, bet, rand);
                    if (winning != null)
                    {
                        return winning;
                    }
                }
            }
            return null;
        }
    }
}
