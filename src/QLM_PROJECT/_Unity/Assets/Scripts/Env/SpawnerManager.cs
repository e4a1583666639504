/*
 * Chooses which tagged spawners lie inside the horizontal angular amplitude in front of the player
 * and keeps targets appearing on them. StartGame stores that filtered list and starts a loop. Each
 * cycle of the loop refills permanent spawners, waits timeBeforeAppear seconds and, if fewer than
 * maxTargets are spawned, spawns one randomly picked spawner and points the direction arrow at it.
 * UpdateAmplitude and UpdateScale reapply changed settings, and StopGame ends the loop and deletes
 * all targets. As a side effect, the filter writes isInTheAmplitude, isInTheAmplitudeV and
 * scaleWanted onto each spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// A UnityEvent that carries a float, marked Serializable so it can be shown and wired in the
/// Inspector.
/// </summary>
[Serializable]
public class UnityEventf : UnityEvent<float> { }

public class SpawnerManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _player;
    [SerializeField]
    private ArrowDirectionFeedBack _arrowDirection;

    /// <summary>
    /// Spawners that passed the amplitude filter; null until StartGame first runs.
    /// </summary>
    private List<GameObject> _spawners;
    /// <summary>
    /// Holds the player's Transform reference, not a copy, so each filter call reads the player's
    /// current position and facing.
    /// </summary>
    private Transform _firstTransform;
    private Coroutine _coroutStart;
    private bool isStarted;
    public bool IsStarted { get => isStarted; }

    void Start()
    {
        
    }

    void Update()
    {
        // An empty filtered list is recomputed every frame until some spawner falls inside the
        // amplitude.
        if(_spawners != null && _spawners.Count <= 0)
        {
            _spawners = GetAllSpawners(Variables.amplitude);
        }
    }

    public void StartGame()
    {
        isStarted = true;
        _spawners = GetAllSpawners(Variables.amplitude);
        StartCoroutine(CheckSpawners());
    }

    /// <summary>
    /// Refills every permanent spawner in the filtered list whose target is currently gone.
    /// </summary>
    private void SpawnPermanents()
    {
        foreach (GameObject spawn in _spawners)
        {
            if(!spawn.GetComponent<SpawnerTarget>().isSpawned && spawn.GetComponent<SpawnerTarget>().isPermanent)
            {
                spawn.GetComponent<SpawnerTarget>().SpawnTarget(true);
                spawn.GetComponent<SpawnerTarget>().scaleWanted = spawn.GetComponent<SpawnerTarget>().originalScale * Variables.scaleTargets;
            }
        }
    }
    public void StopGame()
    {
        isStarted = false;
        // Also ends the CheckSpawners loop.
        StopAllCoroutines();
        if (_spawners != null)
        {
            foreach (GameObject spawn in _spawners)
            {
                spawn.GetComponent<SpawnerTarget>().InstantDelete();
            }
        }
    }
    IEnumerator CheckSpawners()
    {
        while (true)
        {
            SpawnPermanents();
            yield return new WaitForSeconds(Variables.timeBeforeAppear);
            // Counts every tagged spawner, including those outside the amplitude, so those still
            // take up maxTargets slots.
            int count_spawned = GameObject.FindGameObjectsWithTag("Spawners").ToList().FindAll(x => x.GetComponent<SpawnerTarget>().isSpawned).Count;
            int count_needed = Variables.maxTargets - count_spawned;
            if (count_needed > 0)
            {
                _arrowDirection.SetFollowTarget(null);
                // The break means only the first candidate is spawned, so at most one target
                // appears per cycle. The arrow is cleared first so it stays detached when no
                // candidate qualifies.
                foreach (GameObject spawn in GetNextSpawners(count_needed))
                {
                    spawn.GetComponent<SpawnerTarget>().SpawnTarget(false);
                    _arrowDirection.SetFollowTarget(spawn);
                    break;
                }
            }
        }
    }

    public void UpdateAmplitude()
    {
        _spawners = GetAllSpawners(Variables.amplitude);
        if (isStarted)
        {
            SpawnPermanents();
        }
    }

    public void UpdateScale()
    {
        foreach (GameObject spawn in GameObject.FindGameObjectsWithTag("Spawners"))
        {
            spawn.GetComponent<SpawnerTarget>().scaleWanted = spawn.GetComponent<SpawnerTarget>().originalScale * Variables.scaleTargets;
            spawn.GetComponent<SpawnerTarget>().RefreshScale();
        }
    }

    /// <summary>
    /// Cross product of (b−a) and (c−a) on the x/z plane; its sign tells which side of line a→b
    /// point c is on. Example: a at the origin, b=(0,0,1), c=(1,0,0) gives 0·0−1·1 = −1.
    /// </summary>
    public float det(Vector3 a, Vector3 b, Vector3 c)
    {
        return (b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x);
    }

    /// <summary>
    /// The same side test on the z/y plane, used for the vertical bounds.
    /// </summary>
    public float detV(Vector3 a, Vector3 b, Vector3 c)
    {
        return (b.z - a.z) * (c.y - a.y) - (b.y - a.y) * (c.z - a.z);
    }

    public List<GameObject> GetAllSpawners(float amp)
    {
        amp = amp + 1;//adding one to make the radial a bit bigger to allow targets to be between the limits instead of hared limits
        List<GameObject> newSpawners = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawners"));
        if(_firstTransform == null)
        {
            _firstTransform = _player.transform;
        }
        Vector3 fd = _firstTransform.forward;
        // Rotating forward by ±amp/2 about Y gives the two boundary rays of the horizontal sector;
        // an amplitude of 90 becomes 91, so the rays sit at ±45.5°.
        Vector3 vecLeft = (Quaternion.Euler(0, -amp / 2, 0) * fd);
        Vector3 vecRight = (Quaternion.Euler(0, amp / 2, 0) * fd);
        // Vertical boundary rays, made by rotating forward about the world X axis by
        // ±amplitudeVertical/2.
        Vector3 vecLeftV = (Quaternion.Euler(-Variables.amplitudeVertical / 2, 0, 0) * fd);
        Vector3 vecRightV = (Quaternion.Euler(Variables.amplitudeVertical / 2, 0, 0) * fd);
        return newSpawners.FindAll(x =>
        {
            // Special targets always pass and keep their flags and scale untouched.
            if (x.GetComponent<SpecialTarget>())
            {
                return true;
            }
            x.GetComponent<SpawnerTarget>().scaleWanted = x.GetComponent<SpawnerTarget>().originalScale * Variables.scaleTargets;
            Vector2 vec2 = new Vector2(x.transform.position.x, x.transform.position.z);
            Vector2 fd2 = new Vector2(fd.x, fd.z);
            Vector2 ft2 = new Vector2(_firstTransform.position.x, _firstTransform.position.z);
            float angle = Vector2.SignedAngle(fd2,vec2 - ft2);
            // Rotates the spawner position about the world Y axis through the origin by its signed
            // x/z angle from forward; the vertical test checks this rotated point.
            Vector3 newCenter = (Quaternion.Euler(0, angle, 0) * x.transform.position);

            float resultV = detV(_firstTransform.position, _firstTransform.position + vecLeftV, newCenter);
            float resultV2 = detV(_firstTransform.position, _firstTransform.position + vecRightV, newCenter);
            x.GetComponent<SpawnerTarget>().isInTheAmplitudeV = false;
            // Inside means strictly between the two vertical rays, so points on a ray are
            // excluded. The vertical flag doesn't affect whether the spawner is returned.
            if (resultV < 0 && resultV2 > 0)
            {
                x.GetComponent<SpawnerTarget>().isInTheAmplitudeV = true;
            }

            float result = det(_firstTransform.position, _firstTransform.position + vecLeft, x.transform.position);
            float result2 = det(_firstTransform.position, _firstTransform.position + vecRight, x.transform.position);
            x.GetComponent<SpawnerTarget>().isInTheAmplitude = false;
            // Up to 180° a point must lie strictly between both rays. Above 180° the sector is
            // reflex, so lying on the inner side of either ray is enough, boundaries included.
            // Example: with forward +z, the player at the origin and amp 91, a spawner at (0,0,5)
            // gives about −3.57 and 3.57, so it is inside.
            if ((amp <= 180 && result < 0 && result2 > 0)
                || amp > 180 && (result <= 0 || result2 >= 0))
            {
                x.GetComponent<SpawnerTarget>().isInTheAmplitude = true;
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// First spawner of the last non-empty pick; it stays excluded until a later pick replaces it.
    /// </summary>
    GameObject oldSpawner = null;
    /// <summary>
    /// One random roll is shared by all spawners. A spawner qualifies when the roll is at most its
    /// probabilitySpawn, it isn't spawned and it isn't the previous pick; a roll of 0.4 admits
    /// probabilities 0.5 and 1 but not 0.3. Extra candidates are removed at random until maxNeeded
    /// remain. Returns null before StartGame and can return an empty list.
    /// </summary>
    public List<GameObject> GetNextSpawners(int maxNeeded)
    {
        if (_spawners == null)
            return null;

        float random = UnityEngine.Random.Range(0f, 1f);
        List<GameObject> finalList = new List<GameObject>();
        finalList = _spawners.FindAll(x =>
        {
            float spawnerProba = x.GetComponent<SpawnerTarget>().probabilitySpawn;
            bool isSpawned = x.GetComponent<SpawnerTarget>().isSpawned;

            if (random <= spawnerProba && !isSpawned && oldSpawner != x)
                return true;
            return false;
        });
        while(finalList.Count > maxNeeded)
        {
            int index = UnityEngine.Random.Range(0, finalList.Count);
            finalList.RemoveAt(index);
        }
        if(finalList.Count > 0)
            oldSpawner = finalList[0];
        return finalList;
    }

    void OnDrawGizmos()
    {
    }
}
