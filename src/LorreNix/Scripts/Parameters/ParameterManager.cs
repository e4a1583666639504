using System.Collections.Generic;

namespace LorreNix.Parameters
{
    /// <summary>
    /// The parameters of a step or a submodule, by key.
    /// </summary>
    public class ParameterManager : Dictionary<string, AParameter>
    {
        public void AddParameter(string key, AParameter value)
        {
            // The indexer replaces an existing key instead of throwing on a duplicate.
            this[key] = value;
        }

        /// <summary>
        /// Clone this manager
        /// </summary>
        /// <returns>New manager holding a clone of each parameter under the same key</returns>
        public ParameterManager Clone()
        {
            ParameterManager manager = new ParameterManager();
            foreach (KeyValuePair<string, AParameter> item in this)
            {
                // Parameter clones keep their Ids. A null value throws.
                manager.AddParameter(item.Key, item.Value.Clone());
            }
            return manager;
        }
    }
}
