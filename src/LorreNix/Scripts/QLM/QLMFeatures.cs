/*
 * Provides a fixed catalogue of named features, each identified by a feature set number and an ID
 * within that set. GetAllFeaturesList builds a new list of fourteen entries on every call, and
 * within each set the IDs are distinct powers of two. Names repeat across sets ("Balance" and
 * "Physio" appear in both sets 1 and 2), so entries are told apart by the composite ID string, not
 * by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace LorreNix.QLM
{
    [System.Serializable]
    public class QLMFeatures
    {
        [System.Serializable]
        public class QLMFeature
        {
            public int featureSet;
            public int featureID;
            public string name;

            /// <summary>
            /// The groupID argument is stored as featureSet.
            /// </summary>
            public QLMFeature(int groupID, int featureID, string name)
            {
                featureSet = groupID;
                this.featureID = featureID;
                this.name = name;
            }

            /// <summary>
            /// Composite key; for example, set 3 with ID 8 gives "FeatureID_3_8".
            /// </summary>
            public string ID { get { return "FeatureID_" + featureSet + "_" + featureID; } }
        }
        public static List<QLMFeature> GetAllFeaturesList()
        {
            List<QLMFeature> allFeatures = new List<QLMFeature>();
            allFeatures.Add(new QLMFeature(0, 1, "Starter"));
            allFeatures.Add(new QLMFeature(0, 2, "Advanced"));
            allFeatures.Add(new QLMFeature(0, 4, "Elite"));
            allFeatures.Add(new QLMFeature(1, 1, "Balance"));
            allFeatures.Add(new QLMFeature(1, 2, "Physio"));
            allFeatures.Add(new QLMFeature(2, 1, "Balance"));
            allFeatures.Add(new QLMFeature(2, 2, "Physio"));
            allFeatures.Add(new QLMFeature(2, 4, "Prilato"));
            allFeatures.Add(new QLMFeature(3, 1, "PsychoVR"));
            allFeatures.Add(new QLMFeature(3, 2, "StaticVR"));
            allFeatures.Add(new QLMFeature(3, 4, "MotionVR"));
            allFeatures.Add(new QLMFeature(3, 8, "CinetoVR"));
            allFeatures.Add(new QLMFeature(3, 16, "AVD"));
            allFeatures.Add(new QLMFeature(3, 32, "VOR"));
            return allFeatures;
        }
    }
}
