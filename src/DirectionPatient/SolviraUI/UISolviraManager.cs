/*
 * Links the settings menu controls to the static Variables store. Most public methods are UI
 * callbacks that copy one control value into one Variables field, and some of them turn
 * percentages into fractions. Update keeps the holding-time block and both bow-angle blocks shown
 * only while Variables.isUsingTracker is set, and the vibration block shown only while it is not.
 * SetMode and SetUniqueMode show or hide blocks for the chosen level. Once Start has run, SetMode
 * also loads that level's preset values into the sliders and the aim-assist toggle.
 * OnAdvancedSettingsToggle switches the advanced blocks between interactable and locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LorreNix.Parameters;

public class UISolviraManager : MonoBehaviour
{
    [SerializeField]
    private Toggle limitedDuration;
    [SerializeField] private GameObject sessionDuration;
    [SerializeField] private GameObject tAmplitude;
    [SerializeField] private GameObject tArrowDir;
    [SerializeField] private GameObject sAppearTime;
    [SerializeField] private GameObject sDisappearTime;
    [SerializeField] private Toggle[] togglesDifficulty;
    [SerializeField] private Toggle[] togglesControllers;
    [SerializeField] private GameObject sHoldingTime;
    [SerializeField] private GameObject vibration;
    [SerializeField] private GameObject shoulderStretch;
    [SerializeField] private GameObject objAimAssist;
    [SerializeField] private GameObject speed;
    [SerializeField] private GameObject scale;
    [SerializeField] private GameObject amplitudeV;
    [SerializeField] private GameObject bowAngle;    
    [SerializeField] private GameObject bowAngle2;
    [SerializeField] private GameObject timer;

    /// <summary>
    /// These flags make SetUniqueMode and SetUniqueControl act only on their first call for this
    /// component; every later call returns at once.
    /// </summary>
    private bool alreadyCalled = false;
    private bool alreadyCalledControl = false;
    /// <summary>
    /// Set in Start. Until then, SetMode only changes which blocks are visible and neither sets
    /// Variables.currentLevel nor pushes preset values into the controls.
    /// </summary>
    private bool initialized = false;

    // Use this for initialization
    void Start()
    {
        initialized = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Each check compares a block's active state with the tracker flag, so SetActive is called
        // only when the two disagree.
        if(sHoldingTime.activeSelf && !Variables.isUsingTracker)
        {
            sHoldingTime.SetActive(false);
        }

        if (!sHoldingTime.activeSelf && Variables.isUsingTracker)
        {
            sHoldingTime.SetActive(true);
        }

        if (bowAngle.activeSelf && !Variables.isUsingTracker)
        {
            bowAngle.SetActive(false);
        }

        if (!bowAngle.activeSelf && Variables.isUsingTracker)
        {
            bowAngle.SetActive(true);
        }

        if (bowAngle2.activeSelf && !Variables.isUsingTracker)
        {
            bowAngle2.SetActive(false);
        }

        if (!bowAngle2.activeSelf && Variables.isUsingTracker)
        {
            bowAngle2.SetActive(true);
        }

        if (!vibration.activeSelf && !Variables.isUsingTracker)
        {
            vibration.SetActive(true);
        }

        if (vibration.activeSelf && Variables.isUsingTracker)
        {
            vibration.SetActive(false);
        }

    }

    public void SetMode (int mode)
    {
        // Mode 4 shows the vertical amplitude and speed blocks in place of the appear and
        // disappear sliders; every other mode does the reverse.
        if(mode == 4)
        {
            amplitudeV.SetActive(true);
            speed.SetActive(true);
            sAppearTime.SetActive(false);
            sDisappearTime.SetActive(false);
        }
        else
        {
            amplitudeV.SetActive(false);
            speed.SetActive(false);
            sAppearTime.SetActive(true);
            sDisappearTime.SetActive(true);
        }

        // The int is cast directly to Variables.Level to index Variables.levels, so each mode a
        // control sends must match an entry there.
        if(!Variables.levels[(Variables.Level)(mode)].showAmplitude)
        {
            tAmplitude.SetActive(false);
            tArrowDir.SetActive(false);
        }
        else
        {
            tAmplitude.SetActive(true);
            tArrowDir.SetActive(true);
        }

        if (!initialized) return;

        Variables.currentLevel = (Variables.Level)(mode);

        sAppearTime.GetComponent<SliderBlock>().SetValue(Variables.levels[Variables.currentLevel].timeBeforeAppear);
        sDisappearTime.GetComponent<SliderBlock>().SetValue(Variables.levels[Variables.currentLevel].timeBeforeDisappear);

        // The level stores the stretch as a fraction, but the slider works in percent, so 0.3
        // shows as 30, which matches the division by 100 in SetStretch.
        shoulderStretch.GetComponent<SliderBlock>().SetValue(Variables.levels[Variables.currentLevel].shoulderStrech * 100.0f);
        objAimAssist.GetComponent<Toggle>().isOn = Variables.levels[Variables.currentLevel].aimAssist;
    }


    public void SetControl (int c)
    {
        // Index 1 selects the tracker and any other index clears the flag; Update then shows or
        // hides the matching blocks on the next frame.
        Variables.isUsingTracker = c == 1;
    }

    public void SetUniqueControl (int c)
    {
        if (alreadyCalledControl) return;
        alreadyCalledControl = true;

        // Every toggle is cleared before the chosen one is set, so exactly one stays on; c must be
        // a valid index into togglesControllers.
        for (int i = 0; i < togglesControllers.Length; i++)
        {
            togglesControllers[i].isOn = false;
        }
        togglesControllers[c].isOn = true;
    }

    public void SetUniqueMode (int mode)
    {
        if (alreadyCalled) return;
        alreadyCalled = true;

        for(int i = 0; i < togglesDifficulty.Length; i++)
        {
            togglesDifficulty[i].isOn = false;
        }
        // Unlike SetMode, this leaves the appear and disappear sliders, Variables.currentLevel and
        // the level presets unchanged.
        togglesDifficulty[mode].isOn = true;

        if (mode == 4)
        {
            amplitudeV.SetActive(true);
            speed.SetActive(true);
        }
        else
        {
            amplitudeV.SetActive(false);
            speed.SetActive(false);
        }

        if (!Variables.levels[(Variables.Level)(mode)].showAmplitude)
        {
            tAmplitude.SetActive(false);
            tArrowDir.SetActive(false);
        }
        else
        {
            tAmplitude.SetActive(true);
            tArrowDir.SetActive(true);
        }
    }

    public void SetPositionBow (int pos)
    {
        Variables.positionBow = pos;
    }

    public void SetRumble (bool r)
    {
        Variables.hasVibration = r;
    }

    public void SetTrajectory(bool r)
    {
        Variables.showTrajectory = r;
    }    

    public void SetArrowDir (float t)
    {
        // A slider value of 50 is stored as 0.5.
        Variables.arrowDirection = t / 100.0f;
    }

    public void SetAmplitude(float a)
    {
        Variables.amplitude = a;
    }

    public void SetAmplitudeV(float a)
    {
        Variables.amplitudeVertical = a;
    }

    public void SetSpeed(float s)
    {
        Variables.speed = s;
    }

    public void SetBurst(float s)
    {
        Variables.timeSpecialScore = s;
    }

    public void SetHighScore(float s)
    {
        Variables.highScore = s;
    }

    public void SetBowAngle(float s)
    {
        Variables.bowAngle = s;
    }

    public void SetBowAngle2(float s)
    {
        Variables.bowAngle2 = s;
    }    

    public void SetWTimer(bool t)
    {
        Variables.wantTimer = t;
    }

    public void SetTimer(float t)
    {
        Variables.valueTimer = t;
    }

    public void SetStretch (float e)
    {
        // A slider value of 30 is stored as 0.3.
        Variables.maxPatientPull = e / 100.0f;
    }

    public void SetFeedBackOnBow(bool f)
    {
        Variables.showArrowFeedback = f;
    }

    public void SetFeedBackOnTarget(bool f)
    {
        Variables.showArrowOnTargetFeedBack = f;
    }

    public void SetTimeAppear(float t)
    {
        Variables.timeBeforeAppear = t;
    }

    public void SetTimeDisappear(float t)
    {
        Variables.timeBeforeDisappear = t;
    }

    public void SetHoldingTime(float t)
    {
        Variables.holdingBeforeFiring = t;
    }    

    public void SetScale(float s)
    {
        // A slider value of 150 is stored as a target scale of 1.5.
        Variables.scaleTargets = s / 100.0f;
    }

    public void SetLimitedDuration(bool on)
    {
        // Writes the same field as SetWTimer, and also shows or hides the session duration block;
        // SetSessionDuration and SetTimer likewise both write valueTimer.
        Variables.wantTimer = on;
        sessionDuration.SetActive(on);
    }

    public void SetSessionDuration(float newValue)
    {
        Variables.valueTimer = newValue;
    }

    public void OnAdvancedSettingsToggle(bool on)
    {
        Variables.advancedSettings = on;

        // Each object listed must carry a UIEnabler component. Session duration, timer and the
        // duration toggle are not listed, so their interactable state is left as it is.
        GameObject[] graphicalObjects = new GameObject[] {
            tAmplitude,
            tArrowDir,
            sAppearTime,
            sDisappearTime,
            sHoldingTime,
            vibration,
            scale,
            shoulderStretch,
            objAimAssist,
            speed,
            amplitudeV,
            bowAngle,
            bowAngle2
        };

        foreach (GameObject graphicalObject in graphicalObjects)
        {
            graphicalObject.GetComponent<UIEnabler>().Interactable = on;
        }
    }
}
