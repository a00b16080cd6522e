/*
 * Holds state objects that several features share, looked up by runtime type. GetState returns the
 * first match in insertion order, GetAllStates returns every match, and Reset empties the
 * container.
 */
using System.Collections.Generic;

namespace Engine
{
    public class CrossFeatureState
    {
    }
    
    public class CrossFeatureStateContainer
    {
        public CrossFeatureStateContainer()
        {
            States = new List<CrossFeatureState>();
        }

        private List<CrossFeatureState> States { get; set; }

        public void AddState(CrossFeatureState newState)
        {
            States.Add(newState);
        }

        /// <summary>
        /// The is-test also matches subclasses, so asking for CrossFeatureState itself returns the
        /// first state of any kind. When nothing matches, the result is null.
        /// </summary>
        public T GetState<T>() where T : CrossFeatureState
        {
            foreach (CrossFeatureState state in States)
            {
                if (state is T)
                    return state as T;
            }
            return default(T);
        }

        public List<T> GetAllStates<T>() where T : CrossFeatureState
        {
            List<T> allStates = new List<T>();
            foreach (CrossFeatureState state in States)
            {
                if (state is T)
                    allStates.Add(state as T);
            }
            return allStates;
        }

        public void Reset()
        {
            States.Clear();
        }
    }

    /// <summary>
    /// Shared state that pairs a symbol name with a scatter value.
    /// </summary>
    public class DynamicScatterCFState : CrossFeatureState
    {
        public double ScatterValue { get; set; }
        public string Symbol { get; set; }
    }
}
