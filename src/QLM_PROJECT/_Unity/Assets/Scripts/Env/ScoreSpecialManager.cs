/*
 * Runs the special-target mode. Each hit reported through ArrowPut adds to the special score,
 * shrinks the target to nothing, clears the arrows, waits three seconds and grows the target back.
 * The first hit also raises the game-started flag and, when a timer is wanted, starts a per-second
 * count that records the high score and freezes time when it ends. While the target is spawned and
 * not animating, Update points the direction arrow at it; during the animation the arrow is
 * detached. _inAnimation ignores new hits until the regrowth finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreSpecialManager : MonoBehaviour
{
    bool _hasStart = false;
    /// <summary>
    /// Length in seconds of each shrink phase and each regrow phase.
    /// </summary>
    float animationTime = 1;
    bool _inAnimation = false;
    Coroutine timeCorout;
    /// <summary>
    /// Full scale captured at Start; both animations scale relative to it.
    /// </summary>
    Vector3 _originalScale;
    [SerializeField]
    private GameObject _specialTarget;
    [SerializeField]
    private BowManager _bowManager;
    [SerializeField]
    private GameUISolviraManager _gameUISolviraManager;
    void Start()
    {
        _originalScale = _specialTarget.transform.localScale;
        Variables.timeElapsed = 0.0f;
        _hasStart = false;
        _inAnimation = false;
    }

    void Update()
    {
        if(_specialTarget.GetComponent<SpawnerTarget>().isSpawned && !_inAnimation)
        {
            _specialTarget.GetComponent<SpawnerTarget>().GetArrowDirection.SetFollowTarget(_specialTarget);
        }
        else if(_specialTarget.GetComponent<SpawnerTarget>().isSpawned)
        {
            _specialTarget.GetComponent<SpawnerTarget>().GetArrowDirection.SetFollowTarget(null);
        }
    }

    /// <summary>
    /// The int cast truncates toward zero, so 2.7 adds 2 and -0.5 adds 0. The first hit sets the
    /// score instead of adding to it, and any negative total is clamped to 0.
    /// </summary>
    public void ArrowPut(float f)
    {
        if (_inAnimation)
            return;
        if (!_hasStart)
        {
            _hasStart = true;
            Variables.specialScore = (int)f;
            StartCoroutine(StartGame());
            timeCorout = StartCoroutine(TimeCount_Coroutine());
        }
        else
        {
            Variables.specialScore += (int)f;
        }
        if(Variables.specialScore < 0)
        {
            Variables.specialScore = 0;
        }
        StartCoroutine(Reappears());
    }

    IEnumerator TimeCount_Coroutine()
    {
        if (Variables.wantTimer)
        {
            // Adds one whole second per pass until valueTimer is reached; the counter is reset to
            // 0 only here at the end.
            while (Variables.timeSpecialElapsed < Variables.valueTimer)
            {
                Variables.timeSpecialElapsed++;
                yield return new WaitForSeconds(1f);
            }
            Variables.timeSpecialElapsed = 0;
            Variables.highScore = Mathf.Max(Variables.highScore, Variables.specialScore);
            // A time scale of 0 also halts the scaled-time waits, such as the three-second pause
            // in Reappears.
            Time.timeScale = 0;
        }
    }

    IEnumerator StartGame()
    {
        // Uses a realtime wait, so the time scale doesn't delay it.
        yield return new WaitForSecondsRealtime(0.05f);
        _gameUISolviraManager.GameStarted = true;
    }

    IEnumerator Reappears()
    {
        _inAnimation = true;
        float timeSpend = 0;
        while (timeSpend < animationTime)
        {
            timeSpend += Time.deltaTime;
            // The factor goes linearly from 1 to 0. The last frame can push timeSpend past
            // animationTime and make the factor slightly negative, so the scale is set to exactly
            // zero after the loop.
            _specialTarget.transform.localScale = _originalScale * (1 - (timeSpend / animationTime));
            yield return new WaitForEndOfFrame();
        }
        _bowManager.ClearArrow();
        _specialTarget.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(3);
        timeSpend = 0;
        while (timeSpend < animationTime)
        {
            timeSpend += Time.deltaTime;
            _specialTarget.transform.localScale = _originalScale * (timeSpend / animationTime);
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact original scale, because the regrow loop can overshoot slightly above
        // 1.
        _specialTarget.transform.localScale = _originalScale;
        _inAnimation = false;
        yield return null;
    }
}
