/*
 * Runs a persistent singleton that polls OpenVR device indexes 0–15, recognises trackers, and maps
 * them onto a fixed number of tracker slots. Each frame, Update reads tracker serials and indexes,
 * creates a GameObject from a template for each newly seen serial, and turns off trackers that
 * vanished or disconnected. It then binds active trackers to unfilled slots and finally refreshes
 * every OverrideByTracker. One Tracker record is kept per serial, while slots copy a record's ID,
 * index and transform. The static methods forward to the instance, so Awake must have run first.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using Valve.VR;

namespace LorreNix.TrackerManager
{
    public class TrackersManager : MonoBehaviour
    {
        public static TrackersManager instance;
        private List<string> _devicesList = new List<string>();
        /// <summary>
        /// Maps serial number to OpenVR index for the trackers found in the last scan.
        /// </summary>
        private Dictionary<string, int> _trackersList = new Dictionary<string, int>();
        /// <summary>
        /// One record per serial ever seen. Entries are only added; a tracker that disappears stays
        /// here with index -1 until it returns.
        /// </summary>
        private List<Tracker> _detectedTrackers = new List<Tracker>();
        /// <summary>
        /// Role slots handed out by GetTracker; a slot with ID "" is unassigned.
        /// </summary>
        private List<Tracker> _usedTrackers = new List<Tracker>();
        /// <summary>
        /// True when the active detected trackers are at least as many as the slots, or when there
        /// are no slots.
        /// </summary>
        private bool _enoughTrackerDetected;
        /// <summary>
        /// When true, a slot whose bound tracker is gone may be given to another free tracker
        /// instead of waiting for the same serial.
        /// </summary>
        [Space(10)]
        public bool canOverrideDevice = true;

        /// <summary>
        /// Slot count that Start passes to StartUsingTrackers.
        /// </summary>
        public int numberOfTrackersNeeded;

        public GameObject template_TrackerGameObject;
        public Transform parentOfGenereated_TrackerGameObject;
        void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this; //Assign reference only if no other is assigned
            }
            else
            {
                Destroy(this.gameObject); //Delete this since a 'master' instance already exists.
            }
            DontDestroyOnLoad(this.gameObject); //Keep the master instance alive between scenes. Destroys all others
        }
        void Start()
        {
            _usedTrackers = new List<Tracker>();
            StartUsingTrackers(this.numberOfTrackersNeeded);
        }

        void Update()
        {
            // Order matters: slots copy indexes from the detected records, so those records must
            // be refreshed first, and OverrideByTracker reads the slots last.
            _devicesList = GetSteamVRDevicesName();
            _trackersList = GetTrackersIndexes(_devicesList);
            UpdateTrackerList(_trackersList);
            UpdateUsedTrackerList(_detectedTrackers);
            foreach (OverrideByTracker a in OverrideByTracker.sceneElements)
            {
                a.UpdateFromTrackerManager();
            }
        }

        /// <summary>
        /// Collects the non-empty render model names across the 16 indexes scanned; the result
        /// feeds _devicesList.
        /// </summary>
        private List<string> GetSteamVRDevicesName()
        {
            List<string> devices = new List<string>();
            for (uint i = 0; i < 16; i++)
            {
                ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;
                StringBuilder result = new StringBuilder(64);
                OpenVR.System.GetStringTrackedDeviceProperty(i, ETrackedDeviceProperty.Prop_RenderModelName_String, result, 64, ref error);
                if(result.ToString() != "")
                {
                    devices.Add(result.ToString());
                }
            }
            return devices;
        }

        /// <summary>
        /// Keys are serial numbers and values are OpenVR indexes. An index is included only if its
        /// serial can be read and IsTracker accepts it.
        /// </summary>
        private Dictionary<string, int> GetTrackersIndexes(List<string> names = null)
        {
            Dictionary<string, int> res = new Dictionary<string, int>();
            if(names == null || names.Count == 0)
            {
                names = GetSteamVRDevicesName();
            }

            for (uint index = 0; index < 16; index++)
            {
                if(GetSerialNumber(index).err == ETrackedPropertyError.TrackedProp_Success)
                {
                    bool isTracker = IsTracker(index).isTracker;
                    if (isTracker)
                    {
                        res.Add(GetSteamVRDeviceID(index), (int)index);
                    }
                }

            }
            return res;
        }
        /// <summary>
        /// On failure, returns a null serial with the OpenVR error; if the call itself throws, it
        /// returns TrackedProp_InvalidOperation.
        /// </summary>
        private static (string serial, ETrackedPropertyError err) GetSerialNumber(uint openVRIndex)
        {
            try
            {
                var result = new StringBuilder(64);
                var error = ETrackedPropertyError.TrackedProp_Success;
                OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex,
                    ETrackedDeviceProperty.Prop_SerialNumber_String,
                    result, 64, ref error);
                return (serial: error == ETrackedPropertyError.TrackedProp_Success ? result.ToString() : null,
                        err: error);
            }
            catch (Exception)
            {
                return (null, ETrackedPropertyError.TrackedProp_InvalidOperation); // Library not loaded
            }
        }

        /// <summary>
        /// A device counts as a tracker when its render model name contains "tracker"
        /// (case-sensitive) and its class is GenericTracker or Controller. If the model name cannot
        /// be read, it returns false with that error.
        /// </summary>
        private static (
            bool isTracker,
            ETrackedPropertyError err) IsTracker(uint openVRIndex)
        {
            (string model, ETrackedPropertyError err) GetRenderModelName(uint index)
            {
                var error = ETrackedPropertyError.TrackedProp_Success;
                var result = new StringBuilder(64);
                OpenVR.System.GetStringTrackedDeviceProperty(index,
                    ETrackedDeviceProperty.Prop_RenderModelName_String,
                    result, 64, ref error);
                return (
                    model: error == ETrackedPropertyError.TrackedProp_Success ? result.ToString() : null,
                    err: error);
            }
            var deviceClass = OpenVR.System.GetTrackedDeviceClass(openVRIndex);
            var model = GetRenderModelName(openVRIndex);
            if (model.err != ETrackedPropertyError.TrackedProp_Success)
                return (isTracker: false, model.err);
            return (
                isTracker: model.Item1.Contains("tracker") &&
                 (deviceClass == ETrackedDeviceClass.GenericTracker || deviceClass == ETrackedDeviceClass.Controller),
                ETrackedPropertyError.TrackedProp_Success);
        }

        /// <summary>
        /// Reads the serial number that serves as the tracker ID, using a 32768-character buffer.
        /// </summary>
        private string GetSteamVRDeviceID(uint index)
        {
            ETrackedPropertyError tracked_err = ETrackedPropertyError.TrackedProp_Success;
            int BUFF_SIZE = 32768;
            StringBuilder deviceId = new StringBuilder(BUFF_SIZE);

            OpenVR.System.GetStringTrackedDeviceProperty(index, ETrackedDeviceProperty.Prop_SerialNumber_String, deviceId, (uint)BUFF_SIZE, ref tracked_err);

            return deviceId.ToString();
        }
        private bool IsDeviceConnected(uint index)
        {
            return OpenVR.System.IsTrackedDeviceConnected(index);
        }


        //Ajouter les trackers (s'ils sont connectés)
        private void UpdateTrackerList(Dictionary<string, int> trackersList)
        {
            // First pass: an unseen serial gets a new GameObject and record. A known serial takes
            // its current index, which reactivates its GameObject if it had been turned off.
            foreach (KeyValuePair<string, int> stringElement in trackersList)
            {
                string trackerID = stringElement.Key;
                int trackerIndex = stringElement.Value;
                Tracker trackerInDetectedList = _detectedTrackers.Find(x => x.ID == trackerID);

                if (trackerInDetectedList == null)
                {
                    NewTrackerDetected(trackerID, trackerIndex);
                }
                else
                {
                    trackerInDetectedList.SetIndex(trackerIndex);
                }

            }
            // Second pass: any record missing from this scan, or not connected according to
            // OpenVR, is turned off (index -1, GameObject hidden). Slots bound to it then go
            // inactive in the slot update.
            foreach (Tracker a in _detectedTrackers)
            {
                if (!trackersList.ContainsKey(a.ID) || !a.IsConnected())
                {
                    a.TurnOff();
                };
            }
        }

        /// <summary>
        /// The new GameObject is parented under parentOfGenereated_TrackerGameObject and named
        /// after the serial. Its SteamVR_TrackedObject, taken from the template or added here, is
        /// pointed at the device index.
        /// </summary>
        private void NewTrackerDetected(string trackerID, int trackerIndex)
        {
            GameObject new_TrackerGameObject = Instantiate(this.template_TrackerGameObject, this.parentOfGenereated_TrackerGameObject);
            new_TrackerGameObject.name = "Tracker_" + trackerID;
            SteamVR_TrackedObject trackObj = new_TrackerGameObject.GetComponent<SteamVR_TrackedObject>() ??
                new_TrackerGameObject.AddComponent<SteamVR_TrackedObject>();
            trackObj.SetDeviceIndex(trackerIndex);

            _detectedTrackers.Add(new Tracker(trackerID, trackerIndex, new_TrackerGameObject.transform));
        }

        /// <summary>
        /// Resets the slots so each of the count slots starts empty (ID "", index -1). One full
        /// scan and assignment then runs at once, so slots are filled before the next Update; the
        /// log reports whether every slot got an active tracker.
        /// </summary>
        public void StartUsingTrackers(int count, string[] parameters = null)
        {
            Debug.Log("<b><color=#35C2FF>[TrackersManager]</color></b> Start Using Trackers : " + count);
            _usedTrackers.Clear();
            bool trackerInitialised;
            for (int i = 0; i < count; i++)
            {
                _usedTrackers.Add(new Tracker("", -1, null));
            }
            _devicesList = GetSteamVRDevicesName();
            _trackersList = GetTrackersIndexes(_devicesList);
            UpdateTrackerList(_trackersList);
            trackerInitialised = UpdateUsedTrackerList(_detectedTrackers);
            Debug.Log("<b><color=#35C2FF>[TrackersManager]</color></b> Trackers manager initilised : " + trackerInitialised);
        }

        /// <summary>
        /// Reflects the last slot update: it compares counts of active detected trackers and slots
        /// and does not check OpenVR connection.
        /// </summary>
        public bool AreAllTrackersConnected(string[] parameters = null)
        {
            return _enoughTrackerDetected;
        }

        /// <summary>
        /// Returns null for an index outside the slots or for an unassigned slot. A slot whose
        /// tracker is turned off is still returned, so callers should check IsActive and
        /// IsConnected.
        /// </summary>
        public Tracker GetTracker(int index, string[] parameters = null)
        {
            if (index < 0 || index >= _usedTrackers.Count)
            {
                return null;
            }
            if (_usedTrackers[index].ID == "")
            {
                return null;
            }
            return _usedTrackers[index];
        }

        /// <summary>
        /// True only for an assigned slot whose tracker has a valid index and that OpenVR reports
        /// as connected.
        /// </summary>
        public bool IsTrackerConnected(int index, string[] parameters = null)
        {
            if (index < 0 || index >= _usedTrackers.Count)
            {
                return false;
            }
            if (_usedTrackers[index].ID == "")
            {
                return false;
            }
            if (!_usedTrackers[index].IsActive())
            {
                return false;
            }
            if (!_usedTrackers[index].IsConnected())
            {
                return false;
            }
            return true;
        }

        public Transform GetTrackerTransform(int index, string[] parameters = null)
        {
            // GetTracker(index) resolves to the static overload, which needs no optional argument,
            // and so goes through instance.
            Tracker tracker = GetTracker(index);
            return tracker != null ? tracker.transform : null;
        }

        public List<Tracker> GetTrackers(string[] parameters = null)
        {
            return _usedTrackers;
        }

        /// <summary>
        /// These static methods forward to instance and throw NullReferenceException if no
        /// TrackersManager has run Awake.
        /// </summary>
        public static void StartUsingTrackers(int count)
        {
            instance.StartUsingTrackers(count, null);
        }

        public static bool AreAllTrackersConnected()
        {
            return instance.AreAllTrackersConnected(null);
        }

        public static Tracker GetTracker(int index)
        {
            return instance.GetTracker(index, null);
        }

        public static bool IsTrackerConnected(int index)
        {
            return instance.IsTrackerConnected(index, null);
        }

        public static Transform GetTrackerTransform(int index)
        {
            return instance.GetTrackerTransform(index, null);
        }

        public static List<Tracker> GetTrackers()
        {
            return instance.GetTrackers(null);
        }

        /// <summary>
        /// Returns a new list, but its Tracker objects are the live slots themselves.
        /// </summary>
        public static List<Tracker> GetActiveTrackers()
        {
            return instance.GetTrackers(null).FindAll(x => x.IsActive() && x.IsConnected());
        }

        public List<string> GetDetectedDevicesList() { return this._devicesList; }
        public List<Tracker> GetSawTrackerList() { return this._detectedTrackers; }

        /// <summary>
        /// Binds detected trackers to slots and returns true when every slot ends up active.
        /// Example with two slots: slot 0 is bound to serial A, A has turned off, and B is active
        /// and unbound. The ID match sets slot 0's index to -1, the empty-ID pass skips it, and
        /// only canOverrideDevice lets slot 0 take B.
        /// </summary>
        private bool UpdateUsedTrackerList(List<Tracker> detectedTrackers)
        {
            //If no tracker used, there is no need to find any tracker
            if (_usedTrackers.Count == 0)
            {
                _enoughTrackerDetected = true;
                return true;
            }



            //Detected trackers can be used.
            List<Tracker> detectedActiveTrackers = detectedTrackers.FindAll(x => x.IsActive());
            //Verify there are at least as many active detected trackers as used trackers
            _enoughTrackerDetected = detectedTrackers.FindAll(x => x.IsActive()).Count >= _usedTrackers.Count;


            // Slots that already hold a serial follow that tracker: they copy its current index,
            // which is -1 if it was turned off. The tracker also leaves the pool of unbound active
            // trackers, so no other slot can take it.
            foreach (Tracker usedtracker in _usedTrackers)
            {
                Tracker foundTracker = detectedTrackers.Find(x => x.ID == usedtracker.ID);
                if (foundTracker != null)
                {
                    usedtracker.SetIndex(foundTracker.SteamVR_Index);
                    detectedActiveTrackers.Remove(foundTracker);
                }
            }

            //Roles are set
            foreach (Tracker usedtracker in _usedTrackers)
            {
                // Each empty slot takes the first tracker left in the pool, in detection order,
                // and shares its transform.
                if (usedtracker.ID == "")
                {
                    if (detectedActiveTrackers.Count > 0)
                    {
                        usedtracker.ID = detectedActiveTrackers[0].ID;
                        usedtracker.SetIndex(detectedActiveTrackers[0].SteamVR_Index);
                        usedtracker.transform = detectedActiveTrackers[0].transform;
                        detectedActiveTrackers.RemoveAt(0);
                    }
                }
            }

            //Tout les trackers sont attribués
            if (_usedTrackers.FindAll(x => x.IsActive() == false).Count == 0)
            {
                return true;
            }


            //Option 1 -> if some trackers are not found, but some trackers have been saw
            if (this.canOverrideDevice)
            {
                //Attribuer les trackers vus qui n'ont pas été inclus
                foreach (Tracker item in _usedTrackers.FindAll(x => x.IsActive() == false))
                {
                    // Under override, an inactive slot is rebound to the next free tracker and its
                    // ID is replaced. This includes a slot still holding a serial whose tracker is
                    // off.
                    if (detectedActiveTrackers.Count > 0)
                    {
                        item.ID = detectedActiveTrackers[0].ID;
                        item.transform = detectedActiveTrackers[0].transform;
                        item.SetIndex(detectedActiveTrackers[0].SteamVR_Index);
                        detectedActiveTrackers.RemoveAt(0);
                    }
                }
                if (_usedTrackers.FindAll(x => x.IsActive() == false).Count == 0)
                {
                    return true;
                }
            }

            // At least one slot is still inactive; it keeps its state and is retried in the next
            // frame's call.
            return false;
        }

        /// <summary>
        /// General form of GetSerialNumber for any string property, with the same failure results.
        /// </summary>
        private static (string serial, ETrackedPropertyError error) GetStringTrackedDeviceProperty(uint openVRIndex, ETrackedDeviceProperty property)
        {
            try
            {
                var result = new StringBuilder(64);
                var error = ETrackedPropertyError.TrackedProp_Success;
                OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, property,
                    result, 64, ref error);
                return (serial: error == ETrackedPropertyError.TrackedProp_Success ? result.ToString() : null,
                        error: error);
            }
            catch (Exception)
            {
                return (null, ETrackedPropertyError.TrackedProp_InvalidOperation); // Library not loaded
            }

        }

        public List<Tracker> GetUsedTrackers()
        {
            return this._usedTrackers;
        }

        /// <summary>
        /// Returns true when the hardware revision parses to version 2.1.0 or higher, or equals
        /// "ultimateTracker_rev1". A revision that cannot be read falls back to that string and so
        /// returns true.
        /// </summary>
        public static bool IsNewVersion(uint index)
        {
            if (index < 0) return false;

            var (hardwareRevision, revisionError) = GetStringTrackedDeviceProperty(index, ETrackedDeviceProperty.Prop_HardwareRevision_String);
            if (revisionError != ETrackedPropertyError.TrackedProp_Success)
            {
                Debug.LogWarning("Cannot get hardwareRevision of connected tracker. Set 'ultimateTracker_rev1'. Reason: " + revisionError);
                hardwareRevision = "ultimateTracker_rev1";
            }
            System.Version hardwareRevisionVersion = new System.Version("0.0.0");
            try
            {
                // Takes five characters starting four past "rev" and removes spaces, so "rev
                // 2.1.0" gives 2.1.0. Any failure, such as a string too short for the cut, leaves
                // 0.0.0; "ultimateTracker_rev1" fails here but matches the equality check.
                hardwareRevisionVersion = System.Version.Parse(hardwareRevision.Substring(hardwareRevision.IndexOf("rev") + 4, 5).Replace(" ", ""));
            }
            catch (Exception) { }
            Debug.Log("hardwareRevision of " + index + " = " + hardwareRevision + " => " + ((hardwareRevisionVersion >= new System.Version(2, 1, 0)) || hardwareRevision == "ultimateTracker_rev1").ToString());
            return (hardwareRevisionVersion >= new System.Version(2, 1, 0) || hardwareRevision == "ultimateTracker_rev1");

        }
    }

    /// <summary>
    /// Identified by serial ID, where SteamVR_Index -1 means not currently seen. Slots and detected
    /// records are both Tracker objects and may share one transform.
    /// </summary>
    [System.Serializable]
    public class Tracker
    {
        public string ID = "";
        public int SteamVR_Index = -1;
        public Transform transform;
        public Tracker(string trackerID, int trackerIndex, Transform trackerTransform)
        {
            ID = trackerID;
            SteamVR_Index = trackerIndex;
            transform = trackerTransform;
        }
        /// <summary>
        /// Acts only when the index changes. A real index reactivates the GameObject, but setting
        /// -1 does not hide it; TurnOff does that.
        /// </summary>
        public void SetIndex(int trackerIndex)
        {
            if (SteamVR_Index != trackerIndex)
            {
                this.SteamVR_Index = trackerIndex;
                if (transform && trackerIndex != -1)
                {
                    transform.gameObject.SetActive(true);
                }
            }
        }
        //Si l'index est différent de -1 -> Le tracker est activé
        public bool IsActive()
        {
            //Si pas viré de la détection de SteamVR
            return (ID != "" && SteamVR_Index != -1);
        }
        //Si le tracker est définit actif
        //Si le steamVR sait s'il est connecté
        public bool IsConnected()
        {
            // An index of -1 is answered here without querying OpenVR.
            if (SteamVR_Index == -1)
            {
                return false;
            }
            return OpenVR.System.IsTrackedDeviceConnected((uint)SteamVR_Index);
        }
        public void TurnOff()
        {
            this.SteamVR_Index = -1;
            if (transform)
            {
                transform.gameObject.SetActive(false);
            }
        }

        public override string ToString()
        {
            return "Tracker \"" + this.ID + "\" " + (this.IsActive() ? "Active" : "Undetected");
        }
    }
}
