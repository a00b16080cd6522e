/*
 * Holds a list of alternative configs of one type plus an index that picks the active one. Callers
 * in the assembly fill ConfigData, choose an entry with SetVariant, then read it through Current.
 */
using System.Collections.Generic;
namespace Engine.Config
{
    public class ExperimentalConfig<T> where T : class
    {
        public ExperimentalConfig()
        {
            ConfigData = new List<T>();
        }

        internal List<T> ConfigData { get; set; }
        internal int Variant { get; set; }

        public T Current
        {
            get
            {
                // An index at or past the end gives null instead of throwing. For example, Variant
                // 3 with three entries returns null.
                if (ConfigData != null && Variant < ConfigData.Count)
                {
                    return ConfigData[Variant];
                }
                else
                {
                    return default(T);
                }
            }
        }

        public int VariantCount
        {
            get
            {
                return ConfigData.Count;
            }
        }

        public bool CanSetVariant(int variant)
        {
            return ConfigData != null && variant < VariantCount;
        }

        public void SetVariant(int variant)
        {
            // Requests at or above VariantCount are dropped silently, so Variant keeps its
            // previous value.
            if (CanSetVariant(variant))
            {
                Variant = variant;
            }
        }
    }
}
