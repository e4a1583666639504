/*
 * Spawns the bow and its companion item on a pair of SteamVR hands: the controller hands, or the
 * tracker-driven hands when Variables.isUsingTracker is set, with the bow on the side held in
 * _positionBow. In tracker mode, Update copies the real tracker poses onto the fake trackers each
 * frame, swapping sides when hasReversed is set. It then imposes fixed local rotations built from
 * Variables.bowAngle and Variables.bowAngle2, and while an arrow is nocked it pins the non-bow
 * fake tracker along the bow tracker's up axis. InitController spawns the items once, guarded by
 * _isInit, and ChangeBowOrder moves them between sides. CheckTrackers, run two seconds after
 * Start, decides hasReversed.
 */
using Newtonsoft.Json;
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;
using LorreNix.TrackerManager;

public class BowManager : MonoBehaviour
{
    #region Variables

    //Variables
    public enum BowPosition { LEFT, RIGHT };
    /// <summary>
    /// When set, Update feeds each fake tracker from the opposite real tracker; Start clears it and
    /// afterwards only CheckTrackers changes it.
    /// </summary>
    private bool hasReversed = false;

    //Hand
    public Hand handLeft;
    public Hand handRight;
    /// <summary>
    /// Tracker-driven hands; Update rotates each one and its parent, grandparent and
    /// great-grandparent, so each needs at least three ancestors.
    /// </summary>
    public Hand trackerLeft;
    public Hand trackerRight;
    /// <summary>
    /// Turned on in Start only in tracker mode, and given the real trackers' poses every frame in
    /// Update.
    /// </summary>
    public GameObject fakeTrackerLeft;
    public GameObject fakeTrackerRight;
    public GameObject realTrackerLeft;
    public GameObject realTrackerRight;
    public GameObject camera;
    public ItemPackage itemPackage;
    /// <summary>
    /// Current bow and companion item; SpawnAndAttachObject overwrites these references, so the
    /// previous pair must be detached and destroyed first, as SwapObject does.
    /// </summary>
    GameObject spawnedItem;
    GameObject otherHandObjectToAttach;

    //_

    float _timeBeforeCalibrateTrackers = 2f;
    Quaternion _originalRotation = Quaternion.identity;
    bool _isInit = false;

    /// <summary>
    /// Stays LEFT, the first enum value, until ChangeBowOrder is called.
    /// </summary>
    BowPosition _positionBow;

    /// <summary>
    /// Set by HasConnected; controller-mode spawning waits until both are true.
    /// </summary>
    bool leftIsConnected = false;
    bool rightIsConnected = false;

    #endregion

    #region MonoBehaviours

    /// <summary>
    /// Set only after the first InitController call in Start, so in controller mode the spawn can
    /// only happen on a later HasConnected call.
    /// </summary>
    private bool hasStarted = false;
    private float pivotRotation = 0.4f; //rayon pour rotation des trackers autour d'un point.

    void Start() //Triggered at the Start of the playback
    {
        InitController();
        hasStarted = true;
        hasReversed = false;

        if (Variables.isUsingTracker)
        {
            fakeTrackerLeft.SetActive(true);
            fakeTrackerRight.SetActive(true);
        }

        // Invoke looks methods up by name, so renaming CheckTrackers or CalibrateTrackers stops
        // these delayed calls without any error; both run after _timeBeforeCalibrateTrackers, 2
        // seconds by default.
        Invoke("CheckTrackers", _timeBeforeCalibrateTrackers);
        Invoke("CalibrateTrackers", _timeBeforeCalibrateTrackers);
    }

    /// <summary>
    /// Ends each Update equal to Variables.isNocked.
    /// </summary>
    private bool virtualTracker = false;

    void Update() // Update is called once per frame
    {
        if (Variables.isUsingTracker)
        {
            SteamVR_TrackedObject leftTrackedObject = realTrackerLeft.GetComponentInParent<SteamVR_TrackedObject>();
            SteamVR_TrackedObject rightTrackedObject = realTrackerRight.GetComponentInParent<SteamVR_TrackedObject>();
            // With no SteamVR_TrackedObject found, -1 is passed, which the unchecked uint cast
            // turns into 4294967295. Trackers reported as the new version get a 180-degree turn
            // about z in their OverrideByTracker.
            if (TrackersManager.IsNewVersion((uint)((int?)leftTrackedObject?.index ?? -1)))
            {
                realTrackerLeft.GetComponent<OverrideByTracker>().deltaRotation = new Vector3(0, 0, 180);
            }
            else
            {
                realTrackerLeft.GetComponent<OverrideByTracker>().deltaRotation = new Vector3(0, 0, 0);
            }

            if (TrackersManager.IsNewVersion((uint)((int?)rightTrackedObject?.index ?? -1)))
            {
                realTrackerRight.GetComponent<OverrideByTracker>().deltaRotation = new Vector3(0, 0, 180);
            }
            else
            {
                realTrackerRight.GetComponent<OverrideByTracker>().deltaRotation = new Vector3(0, 0, 0);
            }

            // The fake trackers take the live real poses first, so the nocked adjustment further
            // down always starts from the current tracker positions.
            if (hasReversed)
            {
                fakeTrackerLeft.transform.position = realTrackerRight.transform.position;
                fakeTrackerLeft.transform.rotation = realTrackerRight.transform.rotation;

                fakeTrackerRight.transform.position = realTrackerLeft.transform.position;
                fakeTrackerRight.transform.rotation = realTrackerLeft.transform.rotation;

            }
            else
            {
                fakeTrackerLeft.transform.position = realTrackerLeft.transform.position;
                fakeTrackerLeft.transform.rotation = realTrackerLeft.transform.rotation;

                fakeTrackerRight.transform.position = realTrackerRight.transform.position;
                fakeTrackerRight.transform.rotation = realTrackerRight.transform.rotation;
            }

            // The bow side's tracker gets bowAngle about x on its grandparent and bowAngle2 about
            // y on its great-grandparent. The other side gets bowAngle about z, negated when the
            // bow is on the left, and -bowAngle2 about x.
            if (_positionBow == BowPosition.LEFT)
            {
                trackerLeft.transform.localRotation = Quaternion.Euler(0, 0, 0);
                trackerLeft.transform.parent.localRotation = Quaternion.Euler(0f, -90, 90);

                trackerRight.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);
                trackerRight.transform.localRotation = Quaternion.Euler(-90, 90, 0);

                trackerRight.transform.parent.parent.localRotation = Quaternion.identity;

                trackerRight.transform.parent.parent.parent.localRotation = Quaternion.identity;

                trackerLeft.transform.parent.parent.localRotation = Quaternion.Euler(Variables.bowAngle, 0, 0);
                trackerLeft.transform.parent.parent.parent.localRotation = Quaternion.Euler(0, Variables.bowAngle2, 0);

                trackerRight.transform.parent.parent.localRotation = Quaternion.Euler(0, 0, -Variables.bowAngle);
                trackerRight.transform.parent.parent.parent.localRotation = Quaternion.Euler(-Variables.bowAngle2, 0, 0);
            }
            else
            {
                trackerRight.transform.localRotation = Quaternion.Euler(0, 0, 0);
                trackerRight.transform.parent.localRotation = Quaternion.Euler(0, 90, -90);

                trackerLeft.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);
                trackerLeft.transform.localRotation = Quaternion.Euler(-90, 90, 0);

                trackerLeft.transform.parent.parent.localRotation = Quaternion.identity;

                trackerLeft.transform.parent.parent.parent.localRotation = Quaternion.identity;

                trackerRight.transform.parent.parent.localRotation = Quaternion.Euler(Variables.bowAngle, 0, 0);
                trackerRight.transform.parent.parent.parent.localRotation = Quaternion.Euler(0, Variables.bowAngle2, 0);

                trackerLeft.transform.parent.parent.localRotation = Quaternion.Euler(0, 0, Variables.bowAngle);
                trackerLeft.transform.parent.parent.parent.localRotation = Quaternion.Euler(-Variables.bowAngle2, 0, 0);
            }

            if (Variables.isNocked && virtualTracker == false)
            {
                virtualTracker = true;
            }

            if (!Variables.isNocked && virtualTracker == true)
            {
                virtualTracker = false;
            }

            if (virtualTracker)
            {
                if (_positionBow == BowPosition.LEFT)
                {
                    // Keeps the distance between the two fake trackers but replaces its direction.
                    // For example, with them 0.5 apart, the right fake tracker is put 0.5 along
                    // trackerLeft's up axis from the left one and copies its rotation.
                    float norm = (fakeTrackerLeft.transform.position - fakeTrackerRight.transform.position).magnitude;

                    fakeTrackerRight.transform.position = fakeTrackerLeft.transform.position + trackerLeft.transform.up * norm;
                    fakeTrackerRight.transform.rotation = fakeTrackerLeft.transform.rotation;

                }
                else
                {
                    float norm = (fakeTrackerRight.transform.position - fakeTrackerLeft.transform.position).magnitude;

                    fakeTrackerLeft.transform.position = fakeTrackerRight.transform.position + trackerRight.transform.up * norm;
                    fakeTrackerLeft.transform.rotation = fakeTrackerRight.transform.rotation;
                }
            }
        }
    }

    /// <summary>
    /// An index of 0 marks the left controller connected and any other value marks the right one;
    /// InitController then spawns once both are connected.
    /// </summary>
    public void HasConnected(int i)
    {
        if (i == 0)
        {
            leftIsConnected = true;
        }
        else
        {
            rightIsConnected = true;
        }
        InitController();
    }

    #endregion

    #region Controls functions

    /// <summary>
    /// In tracker mode the items spawn on the first call whatever the connection state. In
    /// controller mode both hands must be assigned and connected and Start must have run. _isInit
    /// keeps either path from spawning twice.
    /// </summary>
    public void InitController()
    {
        if (Variables.isUsingTracker && !_isInit)
        {
            _isInit = true;
            if (_positionBow == BowPosition.LEFT)
            {
                SpawnAndAttachObject(trackerLeft, GrabTypes.Scripted);
            }
            else
            {
                SpawnAndAttachObject(trackerRight, GrabTypes.Scripted);
            }
        }
        else if (hasStarted && handLeft != null && handRight != null && leftIsConnected && rightIsConnected)
        {
            if (_isInit)
            {
                return;
            }
            _isInit = true;
            if (_positionBow == BowPosition.LEFT)
            {
                SpawnAndAttachObject(handLeft, GrabTypes.Scripted);
            }
            else
            {
                SpawnAndAttachObject(handRight, GrabTypes.Scripted);
            }
        }
    }

    /// <summary>
    /// _positionBow is set before the swap so that SwapObject works with the new bow side.
    /// GameObject.Find needs an object named HermiteTrajectory, or GetComponent is called on null.
    /// Nothing moves if the items were never spawned.
    /// </summary>
    public void ChangeBowOrder(BowPosition p)
    {
        _positionBow = p;

        if (Variables.isUsingTracker)
        {
            Variables.isGrabbing = false;
            Variables.isNocked = false;
        }

        HermiteTrajectory hermite = GameObject.Find("HermiteTrajectory").GetComponent<HermiteTrajectory>();
        hermite.ResetControlPoints();

        if (_isInit)
        {
            if (_positionBow == BowPosition.LEFT)
            {
                if (!Variables.isUsingTracker)
                    SwapObject(handLeft, GrabTypes.Scripted);
                else
                    SwapObject(trackerLeft, GrabTypes.Scripted);
            }
            else
            {
                if (!Variables.isUsingTracker)
                    SwapObject(handRight, GrabTypes.Scripted);
                else
                    SwapObject(trackerRight, GrabTypes.Scripted);
            }
        }
    }

    private void SwapObject(Hand hand, GrabTypes grabType)
    {
        // Before the swap the bow may be on either side, so the hand actually holding it is found
        // first. Both items are then detached and destroyed, and respawned with the bow on hand.
        Hand bowHand = hand.ObjectIsAttached(spawnedItem) ? hand : hand.otherHand;
        bowHand.DetachObject(spawnedItem);
        bowHand.otherHand.DetachObject(otherHandObjectToAttach);

        Destroy(spawnedItem);
        Destroy(otherHandObjectToAttach);

        if(Variables.isUsingTracker)
        {
            CalibrateTrackers();
        }
        SpawnAndAttachObject(hand, grabType);
    }

    /// <summary>
    /// The bow goes to hand and the companion item to hand.otherHand, both with the caller's grab
    /// type and the default attachment flags.
    /// </summary>
    private void SpawnAndAttachObject(Hand hand, GrabTypes grabType)
    {
        spawnedItem = Instantiate(itemPackage.itemPrefab);
        spawnedItem.SetActive(true);
        hand.AttachObject(spawnedItem, grabType, Hand.defaultAttachmentFlags);

        otherHandObjectToAttach = Instantiate(itemPackage.otherHandItemPrefab);
        otherHandObjectToAttach.SetActive(true);
        hand.otherHand.AttachObject(otherHandObjectToAttach, grabType, Hand.defaultAttachmentFlags);
    }

    /// <summary>
    /// Starts at the parent, so the object's own tag is never checked; returns the nearest tagged
    /// ancestor, or null once the root is passed.
    /// </summary>
    public static GameObject FindParentWithTag(GameObject childObject, string tag)
    {
        Transform t = childObject.transform;
        while (t.parent != null)
        {
            if (t.parent.tag == tag)
            {
                return t.parent.gameObject;
            }
            t = t.parent.transform;
        }
        return null; // Could not find a parent with given tag.
    }

    public void CheckTrackers()
    {
        if (Variables.isUsingTracker)
        {
            trackerLeft.transform.localPosition = Vector3.zero;
            trackerRight.transform.localPosition = Vector3.zero;

            // Both trackers need a fakeTracker-tagged ancestor, since the result is dereferenced.
            // Example: the right ancestor at x 0.1 and the left at x 0.3 give -0.2, so
            // bowAtRightPosition is true.
            bool bowAtRightPosition = FindParentWithTag(trackerRight.gameObject, "fakeTracker").transform.position.x - FindParentWithTag(trackerLeft.gameObject, "fakeTracker").transform.position.x <= 0;

            // When already reversed, the operands swap; the two checks below then leave
            // hasReversed equal to bowAtRightPosition.
            if (hasReversed)
            {
                bowAtRightPosition = FindParentWithTag(trackerLeft.gameObject, "fakeTracker").transform.position.x - FindParentWithTag(trackerRight.gameObject, "fakeTracker").transform.position.x <= 0;
            }

            if (bowAtRightPosition && !hasReversed)
            {
                hasReversed = true;
            }

            if (!bowAtRightPosition && hasReversed)
            {
                hasReversed = false;
            }
        }
    }

    public void CalibrateTrackers()
    {
    }

    /// <summary>
    /// Only arrows whose Arrow reports isReleased are destroyed. Every projectile-tagged object
    /// needs an Arrow component, because the result of GetComponent is used without a check.
    /// </summary>
    public void ClearArrow()
    {
        GameObject[] projectiles = GameObject.FindGameObjectsWithTag("projectile");
        foreach (GameObject p in projectiles)
        {
            if (p.GetComponent<Arrow>().isReleased)
            {
                GameObject.Destroy(p);
            }
        }
    }

    //When Application close, detach grabbed object
    public void OnQuit()
    {
        // Unassigned hands are skipped; each assigned one detaches whatever it currently holds.
        if (handLeft != null)
            handLeft.DetachObject(handLeft.currentAttachedObject);
        if (handRight != null)
            handRight.DetachObject(handRight.currentAttachedObject);
        if (trackerLeft != null)
            trackerLeft.DetachObject(trackerLeft.currentAttachedObject);
        if (trackerRight != null)
            trackerRight.DetachObject(trackerRight.currentAttachedObject);
    }

    /// <summary>
    /// Runs the same detachment when Unity shuts the application down.
    /// </summary>
    void OnApplicationQuit()
    {
        OnQuit();
    }

    #endregion
}
