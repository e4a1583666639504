/*
 * Spawns a copy of modelTarget under a fresh holder child and grows it in over timeAppear, either
 * by scaling up or by rising from below when spawnFromFloor is set. It then starts the movement
 * coroutine chosen by typeMovement. Unless isPermanent is set, a timer counts a miss after
 * Variables.timeBeforeDisappear and despawns the target. SetScore records a hit, its reaction time
 * and accuracy, turns accuracy into a 1–10 score sent to scoreSent and the ScoreManager, and
 * despawns non-permanent targets. Every disappear path destroys the holder, clears isSpawned and
 * stops all coroutines, while isSpawned and isBeingDead block re-entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is a support for rendering a target wherever we want on the scene (overall creating spawners)
/// </summary>
public class SpawnerTarget : MonoBehaviour
{
    public GameObject modelTarget;
    public bool isPermanent = false; // useful for 'logo' spawners
    /// <summary>
    /// 1 selects Horizontal, 2 selects ToTheTop, and any other value selects Idle.
    /// </summary>
    public int typeMovement = 0;
    /// <summary>
    /// Any positive value replaces the computed score in SetScore.
    /// </summary>
    public int forcedScore = -1;
    private delegate IEnumerator Movement();
    /// <summary>
    /// Selects AppearFloor and DisappearFloor instead of the plain scaling animations.
    /// </summary>
    public bool spawnFromFloor = false;
    /// <summary>
    /// When set, despawning hides the model at once and then waits timeDisappear before destroying
    /// it.
    /// </summary>
    public bool depopNoScale = false;
    /// <summary>
    /// Invoked in SetScore with the final score.
    /// </summary>
    public UnityEventf scoreSent;

    // Variables to control
    public float probabilitySpawn = 1.0f;
    /// <summary>
    /// Radians per second of phase in Horizontal and units per frame (times 0.01) in ToTheTop;
    /// SpecialTarget also uses it as a speed factor.
    /// </summary>
    public float speedMovement = 1.0f;
    /// <summary>
    /// Full width of the horizontal sway: sin/2 * 5 keeps the x offset within -2.5..2.5.
    /// </summary>
    public float distanceOfMovement = 5.0f; // moving target

    /// <summary>
    /// True from SpawnTarget until a disappear coroutine finishes.
    /// </summary>
    [NonSerialized]
    public bool isSpawned = false;
    /// <summary>
    /// Set when a disappear coroutine starts; it makes SetScore and further DespawnTarget calls do
    /// nothing.
    /// </summary>
    [NonSerialized]
    public bool isBeingDead;
    [NonSerialized]
    public Vector3 originalScale;
    /// <summary>
    /// Base scale the model grows to, multiplied by moreScale.
    /// </summary>
    [NonSerialized]
    public Vector3 scaleWanted;
    /// <summary>
    /// Read by OnDrawGizmos and by SpecialTarget, which only uses spawners that have both flags
    /// set.
    /// </summary>
    [NonSerialized]
    public bool isInTheAmplitude;
    [NonSerialized]
    public bool isInTheAmplitudeV;
    /// <summary>
    /// Resolved in Awake; SetScore clears its follow target.
    /// </summary>
    public ArrowDirectionFeedBack GetArrowDirection { get; private set; }
    public bool isAutoFacingPlayer = true;
    /// <summary>
    /// World position at Awake, used as the anchor by the floor animations and ToTheTop.
    /// </summary>
    private Vector3 originalPosition;
    /// <summary>
    /// Extra scale factor set through SetScale.
    /// </summary>
    private float moreScale = 1.0f;

    // Time keeper
    private DateTime timeWhenSpawned = DateTime.Now; // avoid NullrefException

    // Current parent
    private GameObject _currentTarget;
    // Current model spawned
    private GameObject _modelCurrentTarget;
    /// <summary>
    /// Holds either the miss timer or the running disappear coroutine; DespawnTarget stops it
    /// before starting a disappearance.
    /// </summary>
    private Coroutine _coroutDestruct;
    private Coroutine _coroutAppear;

    // Score manager
    private GameObject _scoreManager;

    // Time to disappear after spawned
    private const float timeDisappear = 1.0f;
    // Time to appear
    private const float timeAppear = 1.0f;

    /// <summary>
    /// Becomes true once the appear animation has ended; RefreshScale waits for it so it doesn't
    /// overwrite the growing scale.
    /// </summary>
    private bool endAppearCorout = false;

    // Draw stuff's
    private bool isDrawing = false;

    /// <summary>
    /// Captures scale and position before anything moves; the objects named ScoreManager and
    /// ArrowDirectionFeedBack must exist in the scene.
    /// </summary>
    private void Awake()
    {
        originalScale = transform.localScale;
        scaleWanted = transform.localScale;
        originalPosition = transform.position;
        _scoreManager = GameObject.Find("ScoreManager");
        GetArrowDirection = GameObject.Find("ArrowDirectionFeedBack").GetComponent<ArrowDirectionFeedBack>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (isAutoFacingPlayer)
        {
            GameObject p = GameObject.Find("Player");
            // Turns the spawner to face the object named Player.
            transform.forward = (p.transform.position - transform.position).normalized;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Create a Target at given position using the spawner as reference
    /// </summary>
    public void SpawnTarget(bool instant)
    {
        // Calling this again while a target is alive does nothing.
        if (isSpawned)
        {
            return;
        }

        isBeingDead = false;
        timeWhenSpawned = DateTime.Now;

        // Create a new gameobject to implement movement
        _currentTarget = new GameObject();
        _currentTarget.transform.parent = transform;

        // Create a new target
        _modelCurrentTarget = Instantiate(modelTarget);
        // The new holder also sits at the world origin, so after parenting the model ends up at
        // local zero and follows the holder to the spawner position set below.
        _modelCurrentTarget.transform.position = Vector3.zero;
        _modelCurrentTarget.transform.parent = _currentTarget.transform;
        _modelCurrentTarget.transform.localScale = transform.localScale;

        // The model must have at least one child, and that first child receives the Target tag.
        _modelCurrentTarget.transform.GetChild(0).tag = "Target";

        _currentTarget.transform.position = transform.position;
        _currentTarget.transform.rotation = transform.rotation;

        isSpawned = true;


        Movement mvtSelected = Idle;

        if (typeMovement == 1)
        {
            mvtSelected = Horizontal;
        }
        else if (typeMovement == 2)
        {
            mvtSelected = ToTheTop;
        }

        endAppearCorout = false;
        if (!spawnFromFloor)
        {
            // An instant spawn passes 0 seconds, which skips the growth loop and applies full
            // scale at once.
            _coroutAppear = StartCoroutine(Appear(instant ? 0.0f : timeAppear, mvtSelected));
        } else
        {
            _coroutAppear = StartCoroutine(AppearFloor(instant ? 0.0f : timeAppear, mvtSelected));
        }
        

        // Start a timer
        if (!isPermanent)
        {
            // Starts the miss timer; permanent targets never time out.
            _coroutDestruct = StartCoroutine(NeedToDisappear());
        }
    }

    IEnumerator Idle()
    {
        yield return null;
    }

    IEnumerator Horizontal()
    {
        float f = 0;
        while (true)
        {
            // Sine offset on the holder, so the model sways around the spawner along the holder's
            // local x axis.
            _currentTarget.transform.localPosition = new Vector3(Mathf.Sin(f)/2.0f * distanceOfMovement, 0);
            // Wrapping at 2π keeps f small without changing the sine.
            f = (f + Time.deltaTime * speedMovement) % (360.0f * Mathf.Deg2Rad);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ToTheTop()
    {
        float add = 0.01f * speedMovement;
        float offsetThing = 0;
        while (true)
        {
            // Only y changes: it climbs from originalPosition by a fixed step each frame, so the
            // speed depends on frame rate.
            _modelCurrentTarget.transform.position = new Vector3(_modelCurrentTarget.transform.position.x, originalPosition.y + offsetThing, _modelCurrentTarget.transform.position.z);
            offsetThing += add;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator AppearFloor(float seconds, Movement mvt)
    {
        // Colliders are enabled from the start of the growth, so the target can be hit while still
        // appearing.
        foreach (MeshCollider c in _modelCurrentTarget.GetComponentsInChildren<MeshCollider>())
        {
            c.enabled = true;
        }

        float timer = 0;

        while (timer < seconds)
        {
            yield return new WaitForEndOfFrame();
            // A zero delta (paused time) would stall the timer, so the frame is skipped.
            if (Time.deltaTime == 0)
            {
                continue;
            }

            timer += Time.deltaTime;
            _modelCurrentTarget.transform.localScale = scaleWanted * moreScale * (timer / seconds);
            // Starts 5 times the target height below and rises linearly. Example: with a final
            // height of 0.2, halfway through it sits 0.2*5*0.5 = 0.5 below.
            _modelCurrentTarget.transform.position = new Vector3(originalPosition.x, originalPosition.y - scaleWanted.y * moreScale * 5 * (1.0f- (timer / seconds)), originalPosition.z);
        }

        // Snaps to the exact final values, since the last step can overshoot the timer.
        _modelCurrentTarget.transform.localScale = scaleWanted * moreScale;
        _modelCurrentTarget.transform.position = originalPosition;

        StartCoroutine(mvt());

        endAppearCorout = true;

        yield return null;
    }

    IEnumerator DisappearFloor(float seconds)
    {
        // Flags the target first so SetScore and DespawnTarget ignore it from here on.
        isBeingDead = true;

        foreach (MeshCollider c in _modelCurrentTarget.GetComponentsInChildren<MeshCollider>())
        {
            // Colliders are disabled so a dying target can't be hit again.
            c.enabled = false;
        }

        float timer = 0;

        while (timer < seconds)
        {
            yield return new WaitForEndOfFrame();
            if (Time.deltaTime == 0)
            {
                continue;
            }

            timer += Time.deltaTime;
            _modelCurrentTarget.transform.localScale = scaleWanted * moreScale * (1.0f - (timer / seconds));
            // Mirrors AppearFloor: it shrinks while sinking up to 5 times its height below the
            // origin.
            _modelCurrentTarget.transform.position = new Vector3(originalPosition.x, originalPosition.y - scaleWanted.y * moreScale * 5 * (timer / seconds), originalPosition.z);
        }

        _modelCurrentTarget.transform.localScale = new Vector3(0,0,0);


        // Done, now destruct target
        Destroy(_currentTarget);
        // Destroying the holder also removes the model child; StopAllCoroutines then ends the
        // movement coroutine and the timer.
        isSpawned = false;
        StopAllCoroutines();

        yield return null;
    }

    /// <summary>
    /// Appear model by rescaling target
    /// </summary>
    IEnumerator Appear(float seconds, Movement mvt)
    {
        // Enable collider
        foreach (MeshCollider c in _modelCurrentTarget.GetComponentsInChildren<MeshCollider>())
        {
            c.enabled = true;
        }

        float timer = 0;

        // Scale grows linearly from 0 to full over the given seconds.
        while (timer < seconds)
        {
            yield return new WaitForEndOfFrame();
            if (Time.deltaTime == 0)
            {
                continue;
            }

            timer += Time.deltaTime;
            _modelCurrentTarget.transform.localScale = scaleWanted * moreScale * (timer / seconds);
        }

        _modelCurrentTarget.transform.localScale = scaleWanted * moreScale;

        // Start movement
        StartCoroutine(mvt());

        endAppearCorout = true;

        yield return null;
    }

    IEnumerator Disappear(float seconds)
    {
        isBeingDead = true;
        // The shrink is skipped when no model exists, but the cleanup below still runs.
        if (_modelCurrentTarget != null)
        {

            foreach (MeshCollider c in _modelCurrentTarget.GetComponentsInChildren<MeshCollider>())
            {
                c.enabled = false;
            }

            float timer = 0;

            while (timer < seconds)
            {
                yield return new WaitForEndOfFrame();
                if (Time.deltaTime == 0)
                {
                    continue;
                }

                timer += Time.deltaTime;
                _modelCurrentTarget.transform.localScale = scaleWanted * moreScale * (1.0f - (timer / seconds));
            }

            _modelCurrentTarget.transform.localScale = new Vector3(0, 0, 0);
        }
       

        // Done, now destruct target
        Destroy(_currentTarget);
        isSpawned = false;
        // This also stops the movement coroutine, which otherwise loops forever.
        StopAllCoroutines();

        yield return null;
    }

    IEnumerator DisappearDepop(float seconds)
    {
        isBeingDead = true;
        if (_modelCurrentTarget != null)
        {

            foreach (MeshCollider c in _modelCurrentTarget.GetComponentsInChildren<MeshCollider>())
            {
                c.enabled = false;
            }

            float timer = 0;

            // Hidden immediately; isSpawned stays true through the wait that follows.
            _modelCurrentTarget.transform.localScale = new Vector3(0, 0, 0);

            while (timer < seconds)
            {
                yield return new WaitForEndOfFrame();
                if (Time.deltaTime == 0)
                {
                    continue;
                }

                timer += Time.deltaTime;
            }
        }


        // Done, now destruct target
        Destroy(_currentTarget);
        isSpawned = false;
        StopAllCoroutines();

        yield return null;
    }

    public void RefreshScale()
    {
        // Ignored until a target exists and has finished appearing, so the growth animation keeps
        // control of the scale.
        if (!isSpawned || !endAppearCorout)
        {
            return;
        }

        _modelCurrentTarget.transform.localScale = scaleWanted * moreScale;
    }

    public void SetScale(float s)
    {
        // The stored factor also affects later appear and disappear animations; it is applied now
        // only to a fully shown target.
        moreScale = s;
        RefreshScale();
    }

    /// <summary>
    /// Will wait x seconds before the target disappear
    /// </summary>
    IEnumerator NeedToDisappear()
    {
        // Adds up frame deltas until the limit is reached; if the target is despawned first,
        // DespawnTarget stops this coroutine and no miss is counted.
        for (float time = 0; time < Variables.timeBeforeDisappear; time += Time.deltaTime)
        {
            yield return new WaitForEndOfFrame();
        }

        Variables.nbMissedTarget++;

        DespawnTarget();
    }

    public void DespawnTarget()
    {
        // Skips targets that are not spawned or already disappearing, so repeated calls start only
        // one disappearance.
        if (!isSpawned || isBeingDead)
        {
            return;
        }

        if (_coroutDestruct != null)
        {
            // Stops the miss timer, or an earlier disappearance stored in the same field.
            StopCoroutine(_coroutDestruct);
            _coroutDestruct = null;
        }

        if (depopNoScale)
        {
            _coroutDestruct = StartCoroutine(DisappearDepop(timeDisappear));
        } else if (!spawnFromFloor)
        {
            _coroutDestruct = StartCoroutine(Disappear(timeDisappear));
        } else
        {
            _coroutDestruct = StartCoroutine(DisappearFloor(timeDisappear));
        }
    }

    public void InstantDelete()
    {
        // With 0 seconds the coroutine reaches its cleanup inside StartCoroutine, so the holder is
        // already queued for destruction and isSpawned is false when this returns; it does not
        // check isSpawned or isBeingDead.
        _coroutDestruct = StartCoroutine(Disappear(0.0f));
        _coroutDestruct = null;
    }

    public void SetScore(float s)
    {
        if (isBeingDead)
        {
            return;
        }

        // If the other feedback was targeted, notice it
        GetArrowDirection.SetFollowTarget(null);

        Variables.nbSucceedTarget++;

        // ================== OBTAIN SCORE ================================
        // Calculate reaction time
        DateTime timeDetection = DateTime.Now;
        // Reaction time in milliseconds since spawn, or since the previous hit, because the time
        // is reset below.
        int reaction = (int)(timeDetection - timeWhenSpawned).TotalMilliseconds;
        if (!isPermanent)
        {
            // Spawns won't bother reaction time
            Variables.AddTimeReaction(reaction);
        }

        // Resets the clock so a permanent target measures its next reaction from this hit.
        timeWhenSpawned = DateTime.Now;

        Variables.AddAccuracy(s);

        // ================== CALCULATE SCORE ================================
        float percentScore = Mathf.Clamp(s * 10 + 0.8f, 1, 10); // Heavy bias
        if(forcedScore > 0)
        {
            percentScore = forcedScore;
        }

        scoreSent.Invoke(percentScore);
        // The ScoreManager object must carry a ScoreManager component; the score appears at the
        // model's current position.
        _scoreManager.GetComponent<ScoreManager>().SpawnScoreOnPosition(_modelCurrentTarget.transform.position, percentScore);

        // Delete it
        if (!isPermanent)
        {
            DespawnTarget();
        }
    }

    private void OnDrawGizmos()
    {
        // Gray by default, green when only the horizontal flag is set, blue when only the vertical
        // flag is set, and cyan when both are set.
        Gizmos.color = new Color32(128, 128, 128, 128);
        if (isInTheAmplitude)
        {
            Gizmos.color = new Color32(0, 128, 0, 128); // Green
        }
        if (isInTheAmplitudeV)
        {
            Gizmos.color = new Color32(0, 0, 128, 128); // blue
        }

        if (isInTheAmplitudeV && isInTheAmplitude)
        {
            Gizmos.color = new Color32(0, 128, 128, 128); // cyan
        }

        // The sphere radius follows the spawner's x scale.
        Gizmos.DrawSphere(transform.position, 1.0f * transform.localScale[0]);
    }

     

    private void OnDrawGizmosSelected()
    {
    }
}
