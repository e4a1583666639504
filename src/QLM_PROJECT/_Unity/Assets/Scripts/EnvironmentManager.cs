/*
 * Switches the scene between difficulty levels behind a fade. Awake registers each level's
 * environment and target roots in the shared Variables.levels table and makes the blocking view
 * transparent. ChangeEnvironment cancels any running fade, sets isInTransition, detaches the
 * direction arrow and fades the blocking material to opaque over about a second. LoadLvl then
 * enables only the chosen level and copies its target count and display options into Variables.
 * Finally the view fades back in and isInTransition is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentManager : MonoBehaviour
{
    #region targets game object
    [SerializeField]
    GameObject targetsSuperEasy;
    [SerializeField]
    GameObject targetsEasy;
    [SerializeField]
    GameObject targetsNormal;
    [SerializeField]
    GameObject targetsHard;
    [SerializeField]
    GameObject targetsSpecial;
    #endregion

    #region enviro game object
    [SerializeField]
    GameObject envSuperEasy;
    [SerializeField]
    GameObject envEasy;
    [SerializeField]
    GameObject envNormal;
    [SerializeField]
    GameObject envHard;
    [SerializeField]
    GameObject envSpecial;
    #endregion

    /// <summary>
    /// Not serialized, so it never saves with the scene. It is true from ChangeEnvironment until
    /// the fade-in finishes.
    /// </summary>
    [System.NonSerialized]
    public bool isInTransition;

    [SerializeField]
    private ArrowDirectionFeedBack _arrowDirection;
    Variables.Level lastLvl = Variables.Level.NONE;
    private Material materialBlockView;

    void Awake()
    {
        // Renderer.material returns this renderer's own material instance, so changing its colour
        // affects only this renderer. This line throws if no object is tagged BlockView.
        materialBlockView = GameObject.FindGameObjectWithTag("BlockView").GetComponent<Renderer>().material;
        //Add inside each level their envs and targets
        Variables.levels[Variables.Level.SUPEREASY] = Variables.levels[Variables.Level.SUPEREASY].AddEnvAndTargets(envSuperEasy, targetsSuperEasy);
        Variables.levels[Variables.Level.EASY] = Variables.levels[Variables.Level.EASY].AddEnvAndTargets(envEasy, targetsEasy);
        Variables.levels[Variables.Level.NORMAL] = Variables.levels[Variables.Level.NORMAL].AddEnvAndTargets(envNormal, targetsNormal);
        Variables.levels[Variables.Level.HARD] = Variables.levels[Variables.Level.HARD].AddEnvAndTargets(envHard, targetsHard);
        Variables.levels[Variables.Level.SPECIAL] = Variables.levels[Variables.Level.SPECIAL].AddEnvAndTargets(envSpecial, targetsSpecial);
        // Alpha 0 makes the blocking view fully transparent; Start applies the same value again.
        ApplyAlphaView(0);
    }

    void Start()
    {
        ApplyAlphaView(0);
    }

    void Update()
    {

    }

    private void DisableAllEnv()
    {
        // Any level whose env or targets was never set would throw here.
        foreach (Variables.Level level in Variables.levels.Keys)
        {
            Variables.levels[level].env.SetActive(false);
            Variables.levels[level].targets.SetActive(false);
        }
    }

    void ApplyAlphaView(float a)
    {
        materialBlockView.color = new Color(0, 0, 0, a);
    }

    IEnumerator TransitionOpen()
    {
        float timer = 0;
        // The timer grows by frame time, so alpha falls from about 1 to 0 in roughly one second
        // and may end slightly below zero.
        while (timer <= 1)
        {
            timer += Time.deltaTime;
            ApplyAlphaView(1 - timer);
            yield return new WaitForEndOfFrame();
        }
        isInTransition = false;
        yield return null;
    }

    IEnumerator TransitionClose(Variables.Level lvl)
    {
        float timer = 0;
        while (timer <= 1)
        {
            timer += Time.deltaTime;
            ApplyAlphaView(timer);
            yield return new WaitForEndOfFrame();
        }
        // The level is swapped only once the view is fully opaque, which hides the change.
        LoadLvl(lvl);
        StartCoroutine(TransitionOpen());
        yield return null;
    }

    void LoadLvl(Variables.Level lvl)
    {
        DisableAllEnv();
        // An unknown level leaves every environment and target root disabled.
        if (Variables.levels.ContainsKey(lvl))
        {
            Variables.LevelOptions opt = Variables.levels[lvl];
            opt.env.SetActive(true);
            opt.targets.SetActive(true);
            // These copies feed the spawning loop and the amplitude display.
            Variables.maxTargets = opt.maxTargets;
            Variables.showAmplitude = opt.showAmplitude;
            Variables.showArrowDirection = opt.showAmplitude;
        }
    }


    public void ChangeEnvironment(Variables.Level lvl)
    {
        // Stops any fade in progress so two fades can't both set the alpha; the new fade-out
        // starts again from zero alpha.
        StopAllCoroutines();
        isInTransition = true;
        _arrowDirection.SetFollowTarget(null);
        StartCoroutine(TransitionClose(lvl));
    }
}
