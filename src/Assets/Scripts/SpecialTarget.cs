/*
 * Moves this spawner along a chain of the other Spawners-tagged objects while its target is
 * spawned. The chain is built from a neighbour table giving each usable spawner's nearest left,
 * right, top and bottom spawner, and is rebuilt whenever Variables.amplitude or amplitudeVertical
 * change. GetNextTarget walks that table, alternating horizontal and vertical steps, and the
 * object follows a Hermite curve through a sliding window of four waypoints. Each physics step
 * also resizes the target with distance and lowers Variables.heightFloor while the object is below
 * the floor height it started with.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpawnerTarget))]
/// <summary>
/// This script is used to make neighbour relationship between spawners
/// </summary>
public class SpecialTarget : MonoBehaviour
{
    /// <summary>
    /// Object that this spawner faces and measures its distance from.
    /// </summary>
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private AnimationCurve theta;
    [SerializeField]
    private AnimationCurve phi;
    [SerializeField]
    private AnimationCurve rho;

    private float frames = 0;

    /// <summary>
    /// Floor height read when the component is created; used as the ceiling for the shared
    /// heightFloor.
    /// </summary>
    private float originalLimitHeight = Variables.heightFloor;

    //spline interpolation to the next point
    private List<Vector3> interpolatePoints = new List<Vector3>();
    /// <summary>
    /// Distance at which a curve point counts as reached.
    /// </summary>
    private float epsilon = 0.1f;

    /// <summary>
    /// Maps each spawner to {left, right, top, bottom}; any entry can be null.
    /// </summary>
    public Dictionary<GameObject, GameObject[]> voisinage = new Dictionary<GameObject, GameObject[]>();

    /// <summary>
    /// Sliding window of waypoints: [0] the previous one, [1] and [2] the next ones, [3] the
    /// lookahead.
    /// </summary>
    GameObject[] listPositions = new GameObject[4];

    private List<GameObject> positions;

    /// <summary>
    /// Index of the curve point currently steered toward.
    /// </summary>
    private int currentIndexInterpolatePts = 0;

    private SpawnerTarget spawnerTarget;

    /// <summary>
    /// Last amplitudes seen; a difference triggers a neighbour table rebuild.
    /// </summary>
    private float oldAmplitude = 0;
    private float oldAmplitudeV = 0;

    /// <summary>
    /// Its parity selects the step kind passed to GetNextTarget: even is horizontal, odd is
    /// vertical.
    /// </summary>
    private int dir = 0; // chamge direction

    /// <summary>
    /// 1 prefers left neighbours and 2 prefers right; GetNextTarget flips it when the preferred
    /// side is blocked.
    /// </summary>
    private int dirHorizontal = 0;

    private int compt = 0;

    // Start is called before the first frame update
    void Start()
    {
        // The integer overload excludes 3, so this is 1 or 2.
        dirHorizontal = UnityEngine.Random.Range(1, 3);
        spawnerTarget = GetComponent<SpawnerTarget>();

        positions = FetchPosition();
        // There must be at least one other spawner, or indexing fails.
        transform.position = positions[0].transform.position;
    }

    private List<GameObject> FetchPosition()
    {
        List<GameObject> lGo = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawners"));
        // Find returns the first spawner that carries a SpecialTarget, and only that one is
        // removed.
        lGo.Remove(lGo.Find(x => x.GetComponent<SpecialTarget>()));

        return lGo;
    }

    // FixedUpdate is called once per physics calcul
    void FixedUpdate()
    {
        if (!spawnerTarget.isSpawned)
        {
            return;
        }

        float distance = (player.transform.position - transform.position).magnitude;
        // Width that subtends 20 degrees at this distance. Example: at a distance of 10,
        // 2*tan(10°)*10 ≈ 3.53, so the scale becomes 0.353 and the target keeps a constant
        // apparent size.
        float cubeForwardsize = 2 * Mathf.Tan(10 * Mathf.Deg2Rad) * distance;
        spawnerTarget.SetScale(cubeForwardsize/10.0f);

        // May rebuild the table, jump to a new start point and replace the curve before steering.
        RefreshPosition();


        transform.forward = -(transform.position - player.transform.position).normalized;

        // SPLINE FOLLOWING PATH ////
        float speed = Time.fixedDeltaTime * spawnerTarget.speedMovement * Variables.speed;

        Vector3 directionV3 = interpolatePoints[currentIndexInterpolatePts] - transform.position;

        // At most one point is advanced per step; the step length is used to steer toward the next
        // point.
        if (directionV3.magnitude < epsilon)
        {
            currentIndexInterpolatePts++;
        }


        // Past the first half of the curve the window shifts and a new curve is built from the
        // current position, so the end of the curve is never reached and motion carries on into
        // the next segment.
        if (currentIndexInterpolatePts >= (interpolatePoints.Count * 2 / 4))
        {
            listPositions[0] = listPositions[1];
            listPositions[1] = listPositions[2];
            listPositions[2] = listPositions[3];
            // The new lookahead is a neighbour of listPositions[2] other than listPositions[1].
            listPositions[3] = GetNextTarget(listPositions[1], listPositions[2], dir%2, dirHorizontal);

            dir++;

            currentIndexInterpolatePts = 0;

            interpolatePoints = Utilities.GetHermite(new Vector3[] { transform.position, listPositions[1].transform.position, listPositions[2].transform.position, listPositions[3].transform.position }, 30);
            directionV3 = interpolatePoints[currentIndexInterpolatePts] - transform.position;
        }

        // Normalizing makes the step length equal speed whatever the distance to the point.
        transform.position += directionV3.normalized * speed;

        if (this.originalLimitHeight > transform.position.y)
        {
            // While below its starting floor height, this object drags the shared floor height
            // down with it; otherwise the original value is restored.
            Variables.heightFloor = this.transform.position.y;
        }
        else
        {
            Variables.heightFloor = originalLimitHeight;
        }

        compt++;

    }


    /// <summary>
    /// Returns a neighbour of next that differs from prec, or a fallback. next must be a key in
    /// voisinage. dir 0 picks a horizontal neighbour and any other value a vertical one, with top
    /// or bottom tried in random order.
    /// </summary>
    private GameObject GetNextTarget(GameObject prec, GameObject next, int dir, int dir2)
    {
        // Randomly choose vertical or forward
        int pVertical = UnityEngine.Random.Range(0, 2);

        // dir2 1 tries left first; if left is missing or equals prec, it switches the preference
        // to right and returns right, or prec when right is null.
        if (dir2 == 1)
        {
            if (dir == 0)
            { // Start with prec as Position Target
                if (voisinage[next][0] != null && voisinage[next][0] != prec)
                {
                    return voisinage[next][0];
                }
                else
                {
                    dirHorizontal = 2;
                    return voisinage[next][1] ?? prec;
                }
            }
            else
            { // Randomly choose vertical or forward
                if (voisinage[next][2 + pVertical] != null && voisinage[next][2 + pVertical] != prec)
                {
                    return voisinage[next][2 + pVertical];
                }
                else
                {
                    // The fallback is not compared with prec, so it can lead back to prec.
                    return voisinage[next][2 + (pVertical + 1) % 2] ?? prec;
                }
            }
        }
        else if (dir2 == 2)
        {
            // Mirror of the left case: right first, falling back to left and switching the
            // preference to 1.
            if (dir == 0)
            { // Start with prec as Position Target
                if (voisinage[next][1] != null && voisinage[next][1] != prec)
                {
                    return voisinage[next][1];
                }
                else
                {
                    dirHorizontal = 1;
                    return voisinage[next][0] ?? prec;
                }
            }
            else
            { // Randomly choose vertical or forward
                if (voisinage[next][2 + pVertical] != null && voisinage[next][2 + pVertical] != prec)
                {
                    return voisinage[next][2 + pVertical];
                }
                else
                {
                    return voisinage[next][2 + (pVertical + 1) % 2] ?? prec;
                }
            }
        }
        else
        {
            // Any other dir2 (0 when seeding the chain) picks left or right at random, with the
            // other side as fallback.
            if (dir == 0)
            { // Start with prec as Position Target
                if (voisinage[next][pVertical] != null && voisinage[next][pVertical] != prec)
                {
                    return voisinage[next][pVertical];
                }
                else
                {
                    return voisinage[next][(pVertical + 1) % 2] ?? prec;
                }
            }
            else
            { // Randomly choose vertical or forward
                if (voisinage[next][2 + pVertical] != null && voisinage[next][2 + pVertical] != prec)
                {
                    return voisinage[next][2 + pVertical];
                }
                else
                {
                    return voisinage[next][2 + (pVertical + 1) % 2] ?? prec;
                }
            }
        }
    }


    void OnDrawGizmos()
    {
    }

    private void RefreshPosition()
    {
        // Refresh voisinage
        if (voisinage.Count==0 || oldAmplitude != Variables.amplitude || oldAmplitudeV != Variables.amplitudeVertical)
        {
            // Resets the parity so the first shift in FixedUpdate is a horizontal step.
            dir = 0;
            voisinage = new Dictionary<GameObject, GameObject[]>();
            oldAmplitude = Variables.amplitude;
            oldAmplitudeV = Variables.amplitudeVertical;

            // Fetch without me
            List<GameObject> positions = FetchPosition().FindAll(x => x.GetComponent<SpawnerTarget>().isInTheAmplitude
            && x.GetComponent<SpawnerTarget>().isInTheAmplitudeV);

            // This object needs a next sibling; that sibling is rotated per spawner below and
            // restored afterwards.
            GameObject TargetReceiver = transform.parent.GetChild(transform.GetSiblingIndex() + 1).gameObject;
            Quaternion previousPos = TargetReceiver.transform.rotation;

            foreach (GameObject go in positions)
            {
                GameObject left = null, right = null, top = null, bot = null;
                Vector3 referenceCoordSys = new Vector3(0.0f, 0.0f, 1.0f);
                Vector3 vectorToRotate = go.transform.position;

                Quaternion rotationNeeded = Quaternion.Euler(0.0f, 1.0f - Vector3.SignedAngle(referenceCoordSys, vectorToRotate, new Vector3(0.0f, 1.0f, 0.0f)), 0.0f);

                TargetReceiver.transform.rotation *= rotationNeeded;

                foreach (GameObject go2 in positions)
                {
                    if (!go2.Equals(go))
                    {
                        Vector3 resultingVector = go2.transform.position - go.transform.position;

                        // A candidate must be within 10 units. At equal height (|dy| ≤ 0.001) it
                        // is left or right by the sign of world x; otherwise, with |dx| ≤ 2.3, it
                        // is top or bottom by the sign of y. The nearest candidate wins each slot.
                        // Example: an offset of (-3,0,0) is a left candidate, and (1,2,0) is a top
                        // candidate.
                        if (resultingVector.magnitude <= 10.0f)
                        {
                            if (Mathf.Abs(resultingVector.y) <= 0.001f)
                            {
                                if (resultingVector.x < 0)
                                {
                                    if (left != null && (left.transform.position - go.transform.position).magnitude <= resultingVector.magnitude)
                                    {
                                        continue;
                                    }
                                    left = go2;
                                }
                                else if (resultingVector.x > 0)
                                {
                                    if (right != null && (right.transform.position - go.transform.position).magnitude <= resultingVector.magnitude)
                                    {
                                        continue;
                                    }
                                    right = go2;
                                }
                            }
                            else if (Mathf.Abs(resultingVector.x) <= 2.3f)
                            {
                                if (resultingVector.y > 0)
                                {
                                    if (top != null && (top.transform.position - go.transform.position).magnitude <= resultingVector.magnitude)
                                    {
                                        continue;
                                    }
                                    top = go2;
                                }
                                else if (resultingVector.y < 0)
                                {
                                    if (bot != null && (bot.transform.position - go.transform.position).magnitude <= resultingVector.magnitude)
                                    {
                                        continue;
                                    }
                                    bot = go2;
                                }
                            }
                        }
                    }
                }
                voisinage.Add(go, new GameObject[] { left, right, top, bot });
            }

            // Restores the sibling's rotation, so the rotations applied in the loop leave no
            // lasting change.
            TargetReceiver.transform.rotation = previousPos;

            // There must be at least one usable spawner. Example: with 13 spawners the start is
            // index 12/6 = 2.
            listPositions[0] = positions[(positions.Count - 1) / 6];
            transform.position = listPositions[0].transform.position;
            // Passing the start as both prec and next accepts any vertical neighbour; then a
            // random-side horizontal step and another vertical step fill the window.
            listPositions[1] = GetNextTarget(listPositions[0], listPositions[0], 1, 0);
            listPositions[2] =  GetNextTarget(listPositions[0], listPositions[1],  0, 0);
            listPositions[3] =  GetNextTarget(listPositions[1], listPositions[2], 1, 0);

            currentIndexInterpolatePts = 0;

            // The new curve starts from the jumped-to position, and the index is reset to its
            // first point.
            interpolatePoints = Utilities.GetHermite(new Vector3[] { transform.position, listPositions[1].transform.position, listPositions[2].transform.position, listPositions[3].transform.position }, 30);
        }
    }
}
