/*
 * Curve helpers that sample points along a spline through given control points, plus an inverse
 * lerp that does not clamp.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Utilities
{
    /// <summary>
    /// Samples a Hermite spline with tension, bias and continuity all 0, which makes each interior
    /// tangent half of pts[j+1] - pts[j-1]. Each segment yields nbPoints samples with t running
    /// from 0 to 1 inclusive, so joint points appear twice and the list holds (pts.Length - 1) *
    /// nbPoints points.
    /// </summary>
    public static List<Vector3> GetHermite(Vector3[] pts, float nbPoints)
    {
        List<Vector3> output = new List<Vector3>();
        Vector3 start = pts[0];
        float tension = 0f;
        float bias = 0f; // Even curve
        float continuity = 0; //toward the segment
        for (int j = 0; j < pts.Length - 1; j++)
        {
            for (var i = 0; i < nbPoints; i++)
            {

                var t = i / (nbPoints - 1f);
                // Hermite basis weights for the start point, end point, start tangent and end
                // tangent. At t = 0.5 they are 0.5, 0.5, 0.125 and -0.125.
                float t1 = 2f * t * t * t - 3f * t * t + 1;
                float t2 = -2f * t * t * t + 3f * t * t;
                float t3 = t * t * t - 2f * t * t + t;
                float t4 = t * t * t - t * t;
                Vector3 tang1 = (1f - tension) * (1f - continuity) * (1f - bias) * (pts[1 + j] - pts[j]);
                Vector3 tang2 = (1f - tension) * (1f + continuity) * (1f - bias) * (pts[1 + j] - pts[j]);
                // End segments have no outer neighbour, so their outer tangent stays the plain
                // chord pts[j+1] - pts[j] set just above.
                if (j > 0)
                {
                    tang1 = (1f - tension) * (1f + continuity) * (1f + bias) / 2f * (pts[j] - pts[j - 1]) + (1f - tension) * (1f - continuity) * (1f - bias) / 2f * (pts[1 + j] - pts[j]);
                }
                if (j < pts.Length - 2)
                {
                    tang2 = (1f - tension) * (1f + continuity) * (1f - bias) / 2f * (pts[1 + j] - pts[j]) + (1f - tension) * (1f - continuity) * (1f + bias) / 2f * (pts[2 + j] - pts[1 + j]);
                }
                Vector3 pnt = pts[j] * t1 + pts[1 + j] * t2 + tang1 * t3 + tang2 * t4;
                output.Add(pnt);
            }

        }
        return output;
    }

    /// <summary>
    /// Uses only pts[0], pts[1] and pts[2], and returns nbPoints samples from t = 0 to t = 1.
    /// </summary>
    public static List<Vector3> GetBeziers(Vector3[] pts, float nbPoints){
        List<Vector3> output = new List<Vector3>();
        Vector3 start = pts[0];
        for (int i = 0; i < nbPoints; i++)
        {
            float t = i / (nbPoints - 1f);
            Vector3 a = Vector3.Lerp(pts[0], pts[1], t);
            Vector3 b = Vector3.Lerp(pts[1], pts[1], t);
            Vector3 c = Vector3.Lerp(pts[1], pts[2], t);

            Vector3 d = Vector3.Lerp(a, b, t);
            Vector3 e = Vector3.Lerp(b, c, t);

            Vector3 p = Vector3.Lerp(d, e, t);

            output.Add(p);
        }
        return output;
    }

    /// <summary>
    /// Returns the Non clamped InverseLerp
    /// </summary>
    public static float InverseLerpUnclamped(float a, float b, float r)
    {
        // Equal ends return 0 instead of dividing by zero. Otherwise r outside the range maps
        // beyond 0 or 1; for example, a = 10, b = 20, r = 25 gives 1.5.
        if (b == a)
        {
            return 0;
        }
        return (r - a) / (b - a);
    }
}
