/*
 * Draws a smooth curve through controlPoints with a LineRenderer, sampling numberOfPoints cubic
 * Hermite points per segment. Tangents at inner points are half the difference between their
 * neighbours, and the end tangents are the one-sided segment difference. GetPointWithHermite
 * evaluates a single sample of the same curve for any list. An empty list hides the line.
 */
using System.Collections.Generic;
using UnityEngine;



[ExecuteInEditMode()]
[RequireComponent(typeof(LineRenderer))]
public class HermiteTrajectory : MonoBehaviour
{
    public List<Vector3> controlPoints = new List<Vector3>();
    public Color color = new Vector4(1, 1, 1, 0.4f);
    public int numberOfPoints = 20;
    
    LineRenderer lineRenderer;

    void Awake()
    {
    }

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.useWorldSpace = true;
        lineRenderer.material = new Material(Shader.Find("Legacy Shaders/Particles/Additive"));
    }

    // Update is called once per frame
    void Update()
    {
        if (controlPoints.Count == 0)
        {
            lineRenderer.enabled = false;
            return;
        }
        else
            lineRenderer.enabled = true;

        lineRenderer.startColor = color;
        lineRenderer.endColor = color;

        // Example: 4 control points at 20 samples each give 60 positions; with a single point the
        // count is 0.
        lineRenderer.positionCount = numberOfPoints * (controlPoints.Count - 1);
        

        Vector3 p1, p2, m1, m2;

        Vector3 p;
        float s;


        for (int i = 0; i < controlPoints.Count-1; ++i)
        {
            p1 = controlPoints[i];
            p2 = controlPoints[i + 1];
            if (i > 0)
            {
                // Half the neighbour-to-neighbour difference, so adjacent segments share the same
                // tangent and meet smoothly.
                m1 = 0.5f * (controlPoints[i + 1] - controlPoints[i - 1]);
            }
            else
            {
                m1 = controlPoints[i + 1] - controlPoints[i];
            }
            if (i < controlPoints.Count - 2)
            {
                m2 = 0.5f * (controlPoints[i + 2] - controlPoints[i]);
            }
            else
            {
                m2 = controlPoints[i + 1] - controlPoints[i];
            }
            
            float factor = 1 / (float)numberOfPoints;
            if (i == controlPoints.Count - 2)
            {
                // Only the last segment spreads its samples over n-1 steps, so its final sample
                // reaches s = 1 on the last control point. Other segments stop short because the
                // next segment starts at that point.
                factor = 1 / (float)(numberOfPoints-1);
            }

            for (int j = 0; j < numberOfPoints; ++j)
            {
                // Create a smooth line with hermite curves.
                s = j * factor;
                // The four cubic Hermite basis weights for the two end points and two tangents at
                // parameter s.
                p = (2 * s * s * s - 3 * s * s + 1) * p1 + (s * s * s - 2 * s * s + s) * m1 + (-2 * s * s * s + 3 * s * s) * p2 + (s * s * s - s * s) * m2;

                // Then set the line renderer positions with them.
                lineRenderer.SetPosition(j + i * numberOfPoints, p);
            }
        }

    }

    public Vector3 GetPointWithHermite(List<Vector3> ctrlPoints, int nbPointsWanted, int indice)
    {
        // Returns the zero vector when fewer samples than control points are asked for or fewer
        // than two points are given. indice must lie in [0, nbPointsWanted), or factor + 1 passes
        // the end of the list.
        if (nbPointsWanted < ctrlPoints.Count || ctrlPoints.Count <= 1)
        {
            return new Vector3(0,0,0);
        }

        Vector3 p1, p2, m1, m2;

        Vector3 p;
        float s;
        float size = nbPointsWanted / ((float)ctrlPoints.Count-1);
        if (size <= 0)
        {
            return new Vector3(0,0,0);
        }

        // Example: 3 points and 20 wanted give size 10; indice 15 gives segment 1 and offset 5,
        // and as the last segment s = 5/9.
        int factor = (int)(indice / size);
        int left = (int)(indice - factor * size);
        
        p1 = ctrlPoints[factor];
        p2 = ctrlPoints[factor + 1];
        if (factor > 0)
        {
            m1 = 0.5f * (ctrlPoints[factor + 1] - ctrlPoints[factor - 1]);
        }
        else
        {
            m1 = ctrlPoints[factor + 1] - ctrlPoints[factor];
        }
        if (factor < ctrlPoints.Count - 2)
        {
            m2 = 0.5f * (ctrlPoints[factor + 2] - ctrlPoints[factor]);
        }
        else
        {
            m2 = ctrlPoints[factor + 1] - ctrlPoints[factor];
        }

        float countFactor = 1 / size;
        if (factor == ctrlPoints.Count - 2)
        {
            countFactor = 1 / (size - 1);
        }
        // Create a smooth line with hermite curves.
        s = left * countFactor;

        p = (2 * s * s * s - 3 * s * s + 1) * p1 + (s * s * s - 2 * s * s + s) * m1 + (-2 * s * s * s + 3 * s * s) * p2 + (s * s * s - s * s) * m2;

        return p;
    }

    public void AddControlPoint(Vector3 p)
    {
        controlPoints.Add(p);
    }

    public void  ResetControlPoints()
    {
        // Assigns a new list rather than clearing, so anyone holding the old list keeps its
        // points.
        if(controlPoints.Count > 0)
            controlPoints = new List<UnityEngine.Vector3>();
    }
}
