// Stand-in for the SteamVR plug-in and the VR devices (Valve.VR, Valve.VR.InteractionSystem). The devices are a
// plain table that the host fills (VRDevices); OpenVR.System and the poses answer from it. Hands hold what is
// attached to them; items, arrows and their physics are not simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Valve.VR
{
    public enum ETrackedPropertyError { TrackedProp_Success, TrackedProp_InvalidDevice, TrackedProp_InvalidOperation }
    public enum ETrackedDeviceProperty { Prop_SerialNumber_String, Prop_RenderModelName_String, Prop_HardwareRevision_String }
    public enum ETrackedDeviceClass { Invalid, HMD, Controller, GenericTracker }
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

    /// <summary>One device of the VR system, as the host declares it.</summary>
    public class TrackedDevice
    {
        public uint index;
        public ETrackedDeviceClass deviceClass;
        public string serialNumber, renderModelName, hardwareRevision;
        public SteamVR_Input_Sources hand;
        public bool connected;
    }

    /// <summary>The host's table of the devices known to the VR system (indexes 0..15).</summary>
    public static class VRDevices
    {
        static readonly List<TrackedDevice> devices = new List<TrackedDevice>();
        public static IReadOnlyList<TrackedDevice> All => devices;

        public static void Clear() => devices.Clear();

        public static TrackedDevice Add(ETrackedDeviceClass deviceClass, string serialNumber, string renderModelName,
            string hardwareRevision = "", SteamVR_Input_Sources hand = SteamVR_Input_Sources.Any)
        {
            uint index = 0;
            while (devices.Any(d => d.index == index)) index++;
            TrackedDevice device = new TrackedDevice { index = index, deviceClass = deviceClass, serialNumber = serialNumber,
                renderModelName = renderModelName, hardwareRevision = hardwareRevision, hand = hand, connected = true };
            devices.Add(device);
            SteamVR_Behaviour_Pose.ReportAll();
            return device;
        }

        public static void SetConnected(TrackedDevice device, bool connected)
        {
            device.connected = connected;
            SteamVR_Behaviour_Pose.ReportAll();
        }

        internal static TrackedDevice At(uint index) => devices.FirstOrDefault(d => d.index == index);
    }

    public class CVRSystem
    {
        /// <summary>Writes the property of that device; for an index with no device, writes nothing and sets an error.</summary>
        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            TrackedDevice device = VRDevices.At(unDeviceIndex);
            if (device == null)
            {
                pError = ETrackedPropertyError.TrackedProp_InvalidDevice;
                return 0;
            }
            string value = prop == ETrackedDeviceProperty.Prop_SerialNumber_String ? device.serialNumber
                : prop == ETrackedDeviceProperty.Prop_RenderModelName_String ? device.renderModelName : device.hardwareRevision;
            // unBufferSize is ignored: the whole value is written and no error is set, unlike
            // OpenVR, which returns the needed size with TrackedProp_BufferTooSmall when the value
            // does not fit.
            pchValue.Clear().Append(value);
            pError = ETrackedPropertyError.TrackedProp_Success;
            return (uint)value.Length + 1;
        }

        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex) => VRDevices.At(unDeviceIndex)?.deviceClass ?? ETrackedDeviceClass.Invalid;
        public bool IsTrackedDeviceConnected(uint unDeviceIndex) => VRDevices.At(unDeviceIndex)?.connected ?? false;
    }

    public static class OpenVR
    {
        public static CVRSystem System { get; } = new CVRSystem();
    }

    /// <summary>The pose of a hand's controller; reports when that controller connects or disconnects.</summary>
    public class SteamVR_Behaviour_Pose : MonoBehaviour
    {
        [Serializable] public class ConnectedChangedEvent : UnityEvent<SteamVR_Behaviour_Pose, SteamVR_Input_Sources, bool> { }
        static readonly List<SteamVR_Behaviour_Pose> poses = new List<SteamVR_Behaviour_Pose>();
        public SteamVR_Input_Sources inputSource;
        public ConnectedChangedEvent onConnectedChanged = new ConnectedChangedEvent();
        bool reportedConnected;

        void Awake() => poses.Add(this);
        void Start() => Report();

        /// <summary>The index of this hand's connected controller, else -1.</summary>
        public int GetDeviceIndex()
        {
            TrackedDevice controller = VRDevices.All.FirstOrDefault(d => d.deviceClass == ETrackedDeviceClass.Controller && d.hand == inputSource && d.connected);
            return controller == null ? -1 : (int)controller.index;
        }

        void Report()
        {
            bool connected = GetDeviceIndex() != -1;
            if (connected == reportedConnected) return;
            reportedConnected = connected;
            onConnectedChanged.Invoke(this, inputSource, connected);
        }

        internal static void ReportAll()
        {
            poses.RemoveAll(p => !p);
            foreach (SteamVR_Behaviour_Pose pose in poses.ToList()) pose.Report();
        }
    }

    public class SteamVR_TrackedObject : MonoBehaviour
    {
        public int index = -1;
        /// <summary>
        /// This stub only stores the index, whereas SteamVR_TrackedObject moves its object to the
        /// device's pose each time new poses arrive.
        /// </summary>
        public void SetDeviceIndex(int index) => this.index = index;
    }
}

namespace Valve.VR.InteractionSystem
{
    public enum GrabTypes { None, Scripted }

    /// <summary>A hand: what is attached to it is put under it and recorded.</summary>
    public class Hand : MonoBehaviour
    {
        [Flags] public enum AttachmentFlags { ParentToHand = 1 }
        public const AttachmentFlags defaultAttachmentFlags = AttachmentFlags.ParentToHand;
        public Hand otherHand;
        readonly List<GameObject> attached = new List<GameObject>();

        /// <summary>The attached objects that still exist.</summary>
        public List<GameObject> AttachedObjects
        {
            get
            {
                attached.RemoveAll(o => !o);
                return attached;
            }
        }

        public GameObject currentAttachedObject => AttachedObjects.LastOrDefault();

        /// <summary>
        /// The grab type and flags are ignored, and every object is parented and snapped to the
        /// hand's origin; in the SteamVR Interaction System, flags such as ParentToHand and
        /// SnapOnAttach decide this.
        /// </summary>
        public void AttachObject(GameObject objectToAttach, GrabTypes grabbedWithType, AttachmentFlags flags = defaultAttachmentFlags)
        {
            objectToAttach.transform.parent = transform;
            objectToAttach.transform.localPosition = Vector3.zero;
            objectToAttach.transform.localRotation = Quaternion.identity;
            attached.Add(objectToAttach);
        }

        public bool ObjectIsAttached(GameObject go) => attached.Contains(go);

        public void DetachObject(GameObject objectToDetach)
        {
            if (attached.Remove(objectToDetach)) objectToDetach.transform.parent = null;
        }
    }

    public class ItemPackage : MonoBehaviour
    {
        public GameObject itemPrefab, otherHandItemPrefab;
    }

    public class Arrow : MonoBehaviour
    {
        public bool isReleased, isFixed;
    }
}
