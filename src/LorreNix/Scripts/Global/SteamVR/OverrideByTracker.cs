/*
 * Lets a scene object follow a TrackersManager tracker slot instead of its own SteamVR pose. Each
 * instance registers in a static list, and TrackersManager refreshes every entry each frame. While
 * the slot's tracker is active and connected, the object is reparented under it with fixed
 * offsets. Otherwise the original parent is restored and the pose component is re-enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

namespace LorreNix.TrackerManager
{
    public class OverrideByTracker : MonoBehaviour
    {
        public static List<OverrideByTracker> sceneElements = new List<OverrideByTracker>();
        /// <summary>
        /// Index into TrackersManager's used-tracker slots, not a SteamVR device index.
        /// </summary>
        public int trackerIndex = 0;
        private Transform initialParent = null;
        private SteamVR_Behaviour_Pose steamVR_Behaviour_Pose;
        public Vector3 deltaPosition = new Vector3(), deltaRotation = new Vector3();
        void Start()
        {
            initialParent = transform.parent;
            steamVR_Behaviour_Pose = GetComponent<SteamVR_Behaviour_Pose>();
            sceneElements.Add(this);
        }
        public void UpdateFromTrackerManager()
        {
            Tracker tracker = TrackersManager.GetTracker(this.trackerIndex);
            bool found = tracker != null && tracker.IsActive() && tracker.IsConnected();
            if (steamVR_Behaviour_Pose)
            {
                steamVR_Behaviour_Pose.enabled = !found;
            }
            // Unity's overloaded == reports a destroyed component as null, so a destroyed entry
            // stops here before touching its transform.
            if (this == null) return;
            transform.SetParent(found ? TrackersManager.GetTrackerTransform(trackerIndex) : initialParent);
            if (found)
            {
                transform.localPosition = deltaPosition;
                transform.localEulerAngles = deltaRotation;
            }
        }
        public bool IsTrackerActive() { return TrackersManager.GetTracker(this.trackerIndex) != null && (TrackersManager.GetTracker(this.trackerIndex).IsActive() && TrackersManager.GetTracker(this.trackerIndex).IsConnected()); }
    }
}
