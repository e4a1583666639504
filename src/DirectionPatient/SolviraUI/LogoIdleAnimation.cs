/*
 * Scales the attached RectTransform from zero up to full size over the first three seconds along
 * an S-shaped curve, then keeps it gently pulsing. Start and every Update recompute the scale from
 * one shared stopwatch.
 */
using System.Diagnostics;
using UnityEngine;

public class LogoIdleAnimation : MonoBehaviour
{
    private Stopwatch _stopwatch;
    private RectTransform _rectTransform;

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _stopwatch = Stopwatch.StartNew();
        
        Animation();
    }

    private void Update()
    {
        Animation();
    }

    private void Animation()
    {
        if (_rectTransform)
        {
            _rectTransform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, ScaleFromTime());
        }
    }

    /// <summary>
    /// Logistic curve centred on 0.5 with steepness 15: x = 0 gives about 0.0006, x = 0.5 gives 0.5
    /// and x = 1 gives about 0.9994.
    /// </summary>
    private float Ease(float x)
    {
        return 1f / (1f + Mathf.Exp((-x + 0.5f) * 15f));
    }

    private float ScaleFromTime()
    {
        float time = (float)_stopwatch.Elapsed.TotalSeconds;

        if (_stopwatch.Elapsed.TotalSeconds < 3.0)
        {
            return Ease(time / 3f);
        }

        // After three seconds the scale swings between 0.95 and 1.0; at time 3, cos(0) = 1 gives
        // 1.0, which meets the end of the eased growth.
        return Mathf.Cos(time - 3f) * 0.025f + 0.975f;
    }
}
