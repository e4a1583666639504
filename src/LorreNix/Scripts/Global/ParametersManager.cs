/*
 * Static lookups search the list of whichever instance ran Awake last.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Parameters
{
    /// <summary>
    /// Holds the scene's parameters (edited in the Inspector) and gives them by ID.
    /// </summary>
    public class ParametersManager : MonoBehaviour
    {
        private static ParametersManager instance;
        public List<Parameter> parameters = new List<Parameter>();

        void Awake()
        {
            instance = this;
        }

        public static bool Exists(string parameterID)
        {
            // False before any Awake.
            return instance != null && instance.parameters.Exists(x => x.parameterID == parameterID);
        }

        public static Parameter GetParameter(string parameterID)
        {
            // Returns the first match, or null for an unknown ID. This throws if no instance has
            // run Awake.
            return instance.parameters.Find(x => x.parameterID == parameterID);
        }

        public static void SetParameter(string parameterID, SliderParameter value)
        {
            // Passes the value to the parameter's SetSlider. An unknown ID makes GetParameter
            // return null, so this throws.
            GetParameter(parameterID).SetSlider(value);
        }
    }
}
