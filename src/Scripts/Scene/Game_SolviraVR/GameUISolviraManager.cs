/*
 * Binds the settings panel of the archery game to the static Variables store and drives the
 * session from it. Start copies stored values into the widgets while _ready is false, and most
 * setter methods write to Variables only once _ready is set, so that copy leaves the store alone.
 * After that, each setter turns a widget value back into a stored value. SetMode applies a level's
 * presets and, if a game is running, restarts it once the environment change finishes. Update
 * advances the on-screen clock, ends the session when a countdown runs out, polls shortcuts and
 * shows or hides the widgets that depend on the tracker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;

public class GameUISolviraManager : MonoBehaviour
{
    [SerializeField]
    private BowManager bowManager;
    [SerializeField]
    private SpawnerManager spawnerManager;
    [SerializeField]
    private EnvironmentManager environmentManager;
    [SerializeField]
    private TargetReceiver targetReceiver;

    /// <summary>
    /// Labels that SetMode shows or hides together, following the level's showAmplitude flag.
    /// </summary>
    [SerializeField]
    private GameObject tAmplitude, tArrowDir;
    [SerializeField]
    private GameObject sAppearTime, sDisappearTime;

    [SerializeField]
    private DropdownBlock positionBow, modes;


    [SerializeField]
    private Toggle trajectory;
    [SerializeField]
    private Toggle vibration;

    [SerializeField]
    private SliderBlock arrowDir;
    [SerializeField]
    private SliderBlock amplitude;
    [SerializeField]
    private SliderBlock shoulderStretch;
    [SerializeField]
    private SliderBlock timeBeforeAppear;
    [SerializeField]
    private SliderBlock timeBeforeDisappear;
    [SerializeField]
    private SliderBlock scale;

    [SerializeField]
    private Text timeElapsed;
    [SerializeField]
    private GameObject sHoldingTime;
    [SerializeField]
    private GameObject calibrate;

    [SerializeField]
    private SliderBlock amplitudeV, speed;

    /// <summary>
    /// True while a non-SPECIAL game runs. It gates the elapsed-time counter in Update and makes
    /// StartGame act as a resume instead of a fresh start.
    /// </summary>
    private bool _gameStarted = false;
    public bool GameStarted { get { return _gameStarted; } set { this._gameStarted = value; } }

    [SerializeField]
    private GameObject hgScore;

    [SerializeField]
    private GameObject bowAngle;
    [SerializeField]
    private GameObject buttonStart, buttonPause;

    [SerializeField]
    private GameObject bowAngle2;

    [SerializeField]
    private Toggle advancedSettings;

    [SerializeField]
    private Toggle[] levels;

    [SerializeField]
    private QuitManager quitManager;

    /// <summary>
    /// Stays false until Start has pushed the stored values into the widgets. Until then most
    /// setters skip their writes and ShortcutsInput returns at once.
    /// </summary>
    private bool _ready = false;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        

        // The session clock is reset before anything else, so Update's timer starts from zero or
        // from the full countdown.
        Variables.timeElapsed = 0;

        yield return new WaitForEndOfFrame();


        // Set values of UI from script
        positionBow.SetSelectedIndex(Variables.positionBow);

        trajectory.isOn = Variables.showTrajectory;
        vibration.isOn = Variables.hasVibration;

        // Arrow direction and shoulder stretch are stored as fractions and shown as percentages,
        // so 0.5 appears as 50. SetArrowDir and SetStrech divide by 100 on the way back.
        arrowDir.SetValue(Variables.arrowDirection * 100);
        amplitude.SetValue(Variables.amplitude);
        amplitudeV.SetValue(Variables.amplitudeVertical);
        speed.SetValue(Variables.speed);

        bowAngle.GetComponent<SliderBlock>().SetValue(Variables.bowAngle);
        bowAngle2.GetComponent<SliderBlock>().SetValue(Variables.bowAngle2);

        hgScore.GetComponent<SliderBlock>().SetValue(Variables.highScore);

        shoulderStretch.SetValue(Variables.maxPatientPull * 100);

        sHoldingTime.GetComponent<SliderBlock>().SetValue(Variables.holdingBeforeFiring);

        ChangeToggleLevel((int) Variables.currentLevel);

        // The stored timings, stretch and trajectory flag are kept in locals and written back
        // after SetMode. This means selecting the level here leaves the user's saved values in
        // place instead of the level presets.
        float timeAppear = Variables.timeBeforeAppear;
        float timeDisappear = Variables.timeBeforeDisappear;
        float stretch = Variables.maxPatientPull * 100;
        bool traj = Variables.showTrajectory;

        scale.SetValue(Variables.scaleTargets * 100);


        
        // Runs while _ready is still false, so SetMode only changes widget visibility, the
        // amplitude and the environment. Its per-level preset block is skipped.
        SetMode((int)Variables.currentLevel);

        timeBeforeAppear.SetValue(timeAppear);
        timeBeforeDisappear.SetValue(timeDisappear);
        shoulderStretch.SetValue(stretch);
        trajectory.isOn = traj;
        Variables.showTrajectory = traj;


        shoulderStretch.SetValue(stretch);


        //To avoid a default value at 0 sometimes
        yield return new WaitForEndOfFrame();
        // From here on, the setters write widget changes into Variables.
        _ready = true;

        // Applied after _ready is set. If the toggle raises OnAdvancedSettingsToggle, the widgets'
        // interactable state then follows the stored flag.
        advancedSettings.isOn = Variables.advancedSettings;
    }

    /// <summary>
    /// Floored modulo whose result takes the sign of b, unlike the % operator. For example, Mod(-1,
    /// 5) = -1 - 5 * Floor(-0.2) = -1 + 5 = 4.
    /// </summary>
    private float Mod(float a, float b)
    {
        return a - b * Mathf.Floor(a / b);
    }

    // Update is called once per frame
    void Update()
    {

        ShortcutsInput();

        if (this._gameStarted)
        {
            // In countdown mode the label shows valueTimer minus the elapsed time, rounded by F0,
            // so 300 and 12.6 give "287". While PauseGame holds timeScale at 0, Time.deltaTime is
            // 0 and the clock stops too.
            Variables.timeElapsed += Time.deltaTime;
            timeElapsed.text = (Variables.wantTimer ? (Variables.valueTimer - Variables.timeElapsed) : Variables.timeElapsed).ToString("F0");

            if (Variables.wantTimer && (Variables.valueTimer - Variables.timeElapsed) <= 0)
            {
                // Forced to "0" because the difference is usually slightly negative in the frame
                // that crosses the limit.
                timeElapsed.text = "0";
                spawnerManager.StopGame();
                quitManager.Quit();
            }
        }

        // The holding-time slider and both bow angle sliders are shown only with a tracker, and
        // the vibration toggle only without one. Each pair of checks calls SetActive only when the
        // state has to change.
        if (sHoldingTime.activeSelf && !Variables.isUsingTracker)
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

        if (!vibration.gameObject.activeSelf && !Variables.isUsingTracker)
        {
            vibration.gameObject.SetActive(true);
        }

        if (vibration.gameObject.activeSelf && Variables.isUsingTracker)
        {
            vibration.gameObject.SetActive(false);
        }

        // Refreshed every frame so the slider tracks Variables.highScore whatever updates it.
        hgScore.GetComponent<SliderBlock>().SetValue(Variables.highScore);
    }

    /// <summary>
    /// Maps input-manager buttons to panel actions by invoking the same handlers the on-screen
    /// widgets use, so keyboard or pad input gives the same result as clicking.
    /// </summary>
    public void ShortcutsInput()
    {
        
        if (!_ready) return;

        if (Input.GetButtonDown("PlayPause"))
        {
            // An active pause button is taken to mean a game is running, so one key both starts
            // and pauses.
            if (!buttonPause.activeInHierarchy)
            {
                buttonStart.GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                buttonPause.GetComponent<Button>().onClick.Invoke();
            }

        }
        if (Input.GetButtonDown("LowLevel"))
        {
            // Levels cycle through indices 0 to 4 only, never NONE. From SUPEREASY, Mod(-1, 5)
            // wraps to 4 (SPECIAL), and from SPECIAL, (4 + 1) % 5 wraps to 0.
            this.ChangeToggleLevel((int)this.Mod((int)Variables.currentLevel - 1, 5));
        }
        if (Input.GetButtonDown("HighLevel"))
        {
            this.ChangeToggleLevel(((int)Variables.currentLevel + 1) % 5);
        }
        // GetAxis reports a held pad direction on every frame, unlike GetButtonDown, so the bow
        // side is set again each frame while the pad is held. Index 0 is left and 1 is right.
        if (Input.GetAxis("DPAD") < 0 || Input.GetButtonDown("BowLeft"))
        {
            positionBow.SetSelectedIndex(0);
        }
        if (Input.GetAxis("DPAD") > 0 || Input.GetButtonDown("BowRight"))
        {
            positionBow.SetSelectedIndex(1);
        }
        if (Input.GetButtonDown("Quit"))
        {
            quitManager.Quit();
        }
    }


    /// <summary>
    /// Only moves the level dropdown. In this class, Variables.currentLevel is written only by
    /// SetMode.
    /// </summary>
    private void ChangeToggleLevel(int mode)
    {
        this.modes.SetSelectedIndex(mode);
    }

    /// <summary>
    /// mode is a Variables.Level index and must be 0 to 4, because levels has no NONE entry and the
    /// lookup below would throw KeyNotFoundException. Mode 4 (SPECIAL) swaps the appear and
    /// disappear timing sliders for vertical amplitude and speed.
    /// </summary>
    public void SetMode(int mode)
    {

        if (mode == 4)
        {
            this.amplitudeV.gameObject.SetActive(true);
            this.speed.gameObject.SetActive(true);
            this.timeBeforeAppear.gameObject.SetActive(false);
            this.timeBeforeDisappear.gameObject.SetActive(false);
        }
        else
        {
            this.amplitudeV.gameObject.SetActive(false);
            this.speed.gameObject.SetActive(false);
            this.timeBeforeAppear.gameObject.SetActive(true);
            this.timeBeforeDisappear.gameObject.SetActive(true);
        }

        if (!Variables.levels[(Variables.Level) mode].showAmplitude)
        {
            tAmplitude.SetActive(false);
            tArrowDir.SetActive(false);
        }
        else
        {
            tAmplitude.SetActive(true);
            tArrowDir.SetActive(true);
        }

        // Before _ready the stored settings are kept. After that, choosing a level overwrites
        // stretch, timings and aim assist with that level's presets; for example, HARD gives 45 on
        // the stretch slider, a 10 s disappear time and no trajectory.
        if (_ready)
        {
            Variables.currentLevel = (Variables.Level)mode;
            shoulderStretch.SetValue(Variables.levels[Variables.currentLevel].shoulderStrech * 100);
            timeBeforeAppear.SetValue(Variables.levels[Variables.currentLevel].timeBeforeAppear);
            timeBeforeDisappear.SetValue(Variables.levels[Variables.currentLevel].timeBeforeDisappear);
            trajectory.isOn = Variables.levels[Variables.currentLevel].aimAssist;
        }

        spawnerManager.UpdateAmplitude();


        // A running game is stopped before the environment switch and restarted afterwards by
        // StartGame_Coroutine, which waits out the transition.
        bool running = this._gameStarted || spawnerManager.IsStarted;
        if (running)
        {
            spawnerManager.StopGame();
        }
        environmentManager.ChangeEnvironment(Variables.currentLevel);

        if (running)
        {
            this.StartCoroutine(this.StartGame_Coroutine());
        }
    }

    /// <summary>
    /// Polls once per frame until the environment transition ends, then starts spawning.
    /// _gameStarted stays false for SPECIAL, so that mode runs without the elapsed-time counter in
    /// Update.
    /// </summary>
    private IEnumerator StartGame_Coroutine()
    {
        while (environmentManager.isInTransition)
        {
            yield return new WaitForEndOfFrame();
        }

        this.SpawnerManager_StartGame();
        this._gameStarted = !(Variables.currentLevel == Variables.Level.SPECIAL);
        yield return null;
    }

    public void SpawnerManager_StartGame()
    {
        this.spawnerManager.StartGame();
    }

    public void SetTrajectory(bool r)
    {
        Variables.showTrajectory = r;
    }

    /// <summary>
    /// If a game is already running, this only undoes PauseGame by restoring a time scale of 1.
    /// Otherwise it initialises the bow controller, starts the game once any environment transition
    /// ends and orders the bows for the stored side.
    /// </summary>
    public void StartGame()
    {
        if (this._gameStarted)
        {
            Time.timeScale = 1;
            return;
        }

        bowManager.InitController();
        StartCoroutine(this.StartGame_Coroutine());
        this.bowManager.ChangeBowOrder((BowManager.BowPosition) Variables.positionBow);
    }

    /// <summary>
    /// Freezing Time.timeScale also stops the session clock, since Time.deltaTime becomes 0.
    /// StartGame resumes it.
    /// </summary>
    public void PauseGame()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// The bow order is applied even before _ready, in that case from the stored
    /// Variables.positionBow rather than pos.
    /// </summary>
    public void SetPositionBow(int pos)
    {
        if (_ready)
        {
            Variables.positionBow = pos;
        }
        this.bowManager.ChangeBowOrder((BowManager.BowPosition) Variables.positionBow);
    }

    /// <summary>
    /// Converts the slider's percentage to the stored fraction, so 100 becomes 1.
    /// </summary>
    public void SetArrowDir(float t)
    {
        if (_ready)
        {
            Variables.arrowDirection = t / 100;
        }
    }

    public void SetRumble(bool r)
    {
        if (_ready)
        {
            Variables.hasVibration = r;
        }
    }

    public void SetWTimer(bool t)
    {
        if(_ready)
        {
            Debug.Log("changed to " + t);
            Variables.wantTimer = t;
        }
    }

    public void SetTimer(float t)
    {
        if (_ready)
        {
            Variables.valueTimer = t;
        }
    }

    /// <summary>
    /// UpdateAmplitude is called only after the store holds the new value.
    /// </summary>
    public void SetAmplitude(float a)
    {
        if (_ready)
        {
            Variables.amplitude = a;
            this.spawnerManager.UpdateAmplitude();
        }
    }

    public void SetAmplitudeV(float a)
    {
        if (_ready)
        {
            Variables.amplitudeVertical = a;
            this.spawnerManager.UpdateAmplitude();
        }
    }

    public void SetSpeed(float s)
    {
        if (_ready)
        {
            Variables.speed = s;
        }
    }

    public void SetHighScore(float s)
    {
        if (_ready)
        {
            Variables.highScore = s;
        }
    }

    public void SetBowAngle(float s)
    {
        if (_ready)
        {
            Variables.bowAngle = s;
        }
    }

    public void SetBowAngle2(float s)
    {
        if (_ready)
        {
            Variables.bowAngle2 = s;
        }
    }

    /// <summary>
    /// Converts a percentage to a fraction as SetArrowDir does, so 45 becomes 0.45, the same unit
    /// as the levels' shoulderStrech values.
    /// </summary>
    public void SetStrech(float e)
    {
        if (!_ready) return;

        Variables.maxPatientPull = e / 100;
      
    }

    public void SetTimeAppear(float t)
    {
        if (_ready)
        {
            Variables.timeBeforeAppear = t;
        }
    }

    public void SetTimeDisappear(float t)
    {
        if (_ready)
        {
            Variables.timeBeforeDisappear = t;
        }
    }

    /// <summary>
    /// Converts a percentage to a fraction, so 150 becomes 1.5. UpdateScale is called only while a
    /// game runs.
    /// </summary>
    public void SetScale(float s)
    {
        if (_ready)
        {
            Variables.scaleTargets = s / 100;
        }
        if (_gameStarted)
        {
            this.spawnerManager.UpdateScale();
        }
    }

    public void SetHoldingTime(float t)
    {
        if (_ready)
        {
            Variables.holdingBeforeFiring = t;
        }
    }

    public void ClearTargetReceiver()
    {
        this.targetReceiver.ClearPoints();
    }

    public void ClearArrow()
    {
        this.bowManager.ClearArrow();
    }

    /// <summary>
    /// Each listed widget, toggles included, must have a UIEnabler on its own GameObject. Otherwise
    /// GetComponent returns null and the loop throws a NullReferenceException.
    /// </summary>
    public void OnAdvancedSettingsToggle(bool on)
    {
        foreach (MonoBehaviour mono in new MonoBehaviour[] { this.amplitude, this.amplitudeV, this.speed, this.shoulderStretch, this.scale, this.trajectory, this.vibration, this.arrowDir, this.timeBeforeAppear, this.timeBeforeDisappear, this.bowAngle.GetComponent<SliderBlock>(), this.bowAngle2.GetComponent<SliderBlock>(), this.sHoldingTime.GetComponent<SliderBlock>() })
        {
            mono.GetComponent<UIEnabler>().Interactable = on;
        }
    }
}
