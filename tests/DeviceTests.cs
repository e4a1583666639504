/*
 * Checks how VR trackers and controllers shape the rig, driving the game with World commands and
 * adding devices to VRDevices directly. It covers which hand gets the bow and the arrow hand,
 * where tracker objects and the real tracker transforms hang, and how TrackersManager lists,
 * versions and replaces trackers. Each test begins with World.Start, and the waits give the scene
 * frames to react before the asserts.
 */
using System.Linq;
using LorreNix.TrackerManager;
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;
using Xunit;

public class DeviceTests
{
    [Fact]
    public void TrackersDriveTheRig()
    {
        World.Start();
        // With togglesControllers1 on at start, the bow and the arrow hand go to TrackerLeft and
        // TrackerRight, and the controller hand LeftHand must hold nothing.
        World.Run("toggle togglesControllers1 on", "click startButton", "wait 0.1");
        Assert.Equal("Longbow(Clone)", World.Get<Hand>("TrackerLeft").currentAttachedObject.name);
        Assert.Equal("ArrowHand(Clone)", World.Get<Hand>("TrackerRight").currentAttachedObject.name);
        Assert.Empty(World.Get<Hand>("LeftHand").AttachedObjects);
        // player is read as realLeft's parent before any tracker connects, so later asserts can
        // check that losing a tracker gives the transform back to it.
        Transform realLeft = GameObject.Find("realTrackerLeft").transform, realRight = GameObject.Find("realTrackerRight").transform, player = realLeft.parent;

        World.Run("tracker A on");
        VRDevices.Add(ETrackedDeviceClass.GenericTracker, "B", "{htc}vr_tracker_vive_3_0", "product 133 rev 2.1.0 lot 2021/01/01 0");
        World.Run("wait 0.1");
        Transform a = GameObject.Find("Tracker_A").transform, b = GameObject.Find("Tracker_B").transform;
        Assert.Same(GameObject.Find("TrackersManager").transform, a.parent);
        Assert.Equal((int)VRDevices.All.First(d => d.serialNumber == "A").index, a.GetComponent<SteamVR_TrackedObject>().index);
        Assert.Equal(new[] { "A", "B" }, TrackersManager.GetTrackers().Select(t => t.ID));
        Assert.True(TrackersManager.AreAllTrackersConnected());
        // While trackers are connected, each real tracker transform hangs under its tracker with
        // its own pose switched off; the right one is rolled 180 degrees and the left one is not.
        Assert.Same(a, realLeft.parent);
        Assert.Same(b, realRight.parent);
        Assert.False(realLeft.GetComponent<SteamVR_Behaviour_Pose>().enabled);
        Assert.Equal(0, realLeft.localEulerAngles.z, 3);
        Assert.Equal(180, realRight.localEulerAngles.z, 3);

        // A moves right and B moves left. After 0.1 s fakeTrackerLeft still sits on A, but two
        // seconds later the fakes have swapped sides to match the positions.
        a.position = new Vector3(0.3f, 1, 0.2f);
        b.position = new Vector3(-0.3f, 1, 0.2f);
        World.Run("wait 0.1");
        World.Near(a.position, GameObject.Find("fakeTrackerLeft").transform.position);
        World.Run("wait 2");
        World.Near(b.position, GameObject.Find("fakeTrackerLeft").transform.position);
        World.Near(a.position, GameObject.Find("fakeTrackerRight").transform.position);

        // Losing A returns realLeft to the player with its pose on again, hides Tracker_A and
        // frees slot 0, while B keeps realRight.
        World.Run("tracker A off", "wait 0.1");
        Assert.Same(player, realLeft.parent);
        Assert.True(realLeft.GetComponent<SteamVR_Behaviour_Pose>().enabled);
        Assert.False(a.gameObject.activeSelf);
        Assert.False(TrackersManager.IsTrackerConnected(0));
        Assert.Same(b, realRight.parent);
        World.Run("tracker A on", "wait 0.1");
        Assert.Same(a, realLeft.parent);

        // bowAngle shows as a 20 degree roll on the hand's grandparent, and a bowAngle2 of -10
        // shows as +10 degrees of pitch one level higher.
        World.Run("toggle advancedSettings on", "slide bowAngle 20", "slide bowAngle2 -10", "select positionBow 1", "wait 0.1");
        Transform offHand = World.Get<Hand>("TrackerLeft").transform.parent.parent;
        Assert.Equal("Longbow(Clone)", World.Get<Hand>("TrackerRight").currentAttachedObject.name);
        World.Near(new Vector3(0, 0, 20), offHand.localEulerAngles);
        World.Near(new Vector3(10, 0, 0), offHand.parent.localEulerAngles);
    }

    [Fact]
    public void TrackerRevisionsAndTheOverride() // which revision is new, and a new tracker taking a lost one's place
    {
        World.Start();
        // Adds a generic tracker and returns its table index, which is the form IsNewVersion
        // takes.
        uint Tracker(string serial, string revision) => VRDevices.Add(ETrackedDeviceClass.GenericTracker, serial, "{htc}vr_tracker_vive_3_0", revision).index;
        Assert.False(TrackersManager.IsNewVersion(Tracker("old", "product 129 rev 1.5.0 lot 2000/0/0 0")));
        Assert.True(TrackersManager.IsNewVersion(Tracker("new", "product 133 rev 2.1.0 lot 2021/01/01 0")));
        Assert.False(TrackersManager.IsNewVersion(Tracker("odd", "unknown")));
        Assert.True(TrackersManager.IsNewVersion(15));

        World.Start(1);
        World.Run("tracker A on", "tracker B on", "wait 0.1", "tracker A off", "wait 0.1");
        Assert.False(TrackersManager.AreAllTrackersConnected());
        // With the override off, C must not take the lost slot 0, which keeps A's ID and index -1.
        // Turning the override on lets C take over that slot's index and transform, while B stays
        // in slot 1.
        TrackersManager.instance.canOverrideDevice = false;
        World.Run("tracker C on", "wait 0.1");
        Assert.Equal(("A", -1), (TrackersManager.GetTracker(0).ID, TrackersManager.GetTracker(0).SteamVR_Index));
        TrackersManager.instance.canOverrideDevice = true;
        World.Run("wait 0.1");
        int indexOfC = (int)VRDevices.All.First(d => d.serialNumber == "C").index;
        Assert.Equal(("C", indexOfC), (TrackersManager.GetTracker(0).ID, TrackersManager.GetTracker(0).SteamVR_Index));
        Assert.Same(GameObject.Find("Tracker_C").transform, TrackersManager.GetTrackerTransform(0));
        Assert.Equal("B", TrackersManager.GetTracker(1).ID);
        Assert.True(TrackersManager.AreAllTrackersConnected() && TrackersManager.IsTrackerConnected(0));
    }

    [Fact]
    public void ControllersShowHandsAndBow()
    {
        World.Start();
        // LeftHand is inactive here, so it is looked up through Engine.SceneObjects, since
        // GameObject.Find returns only active objects.
        World.Run("controller left off", "scene 1", "wait 0.1");
        Hand left = Engine.SceneObjects.First(o => o.name == "LeftHand").GetComponent<Hand>(), right = World.Get<Hand>("RightHand");
        Assert.False(left.gameObject.activeSelf);
        Assert.Empty(right.AttachedObjects);
        Assert.True(GameObject.Find("RightHandControllerModel"));

        // Connecting the left controller shows that hand, attaches the bow and the arrow hand, and
        // hides both controller models.
        World.Run("controller left on", "wait 0.1");
        Assert.True(left.gameObject.activeSelf);
        Assert.Equal("Longbow(Clone)", left.currentAttachedObject.name);
        Assert.Equal("ArrowHand(Clone)", right.currentAttachedObject.name);
        Assert.False(GameObject.Find("LeftHandControllerModel") || GameObject.Find("RightHandControllerModel"));
        World.Run("controller right off");
        Assert.False(right.gameObject.activeSelf);
    }
}
