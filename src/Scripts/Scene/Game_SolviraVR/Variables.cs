/*
 * Holds the game's state as static fields that any script can read and write: menu settings,
 * per-level presets, score counters and data collected for the session report. Nothing here resets
 * itself, so each value lasts until some code writes it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Variables
{
    /// <summary>
    /// Stored as a fraction. The settings panel shows it multiplied by 100, and GetLongbowScale
    /// enlarges the bow once it reaches 0.7.
    /// </summary>
    public static float maxPatientPull = 0.5f;
    public const float maxPull = 1.5f;
    public const float maxNormalPullSinceString = 0.5f;
    public const float nockToHandleNormalDist = 0.2f;


    // General settings
    public static bool hasVibration = true;
    public static bool wantTimer = false;
    public static float valueTimer = 300f;
    public static float timeElapsed = 0f;
    public static bool showAmplitude = true;
    public static bool advancedSettings = false;

    // Advanced settings
    public static float amplitude = 180f;
    public static float amplitudeVertical = 120f;
    public static float speed = 1;
    public static float timeBeforeDisappear = 20f;
    public static float timeBeforeAppear = 0f;
    public static float scaleTargets = 1f;
    public static int maxTargets = 2;
    public static float fov = 30f;
    public static bool showArrowDirection = true;
    public static float arrowDirection = 1;
    public static float angleHorizontal = 70f;
    public static float angleVertical = 100f;
    public static float maxDistanceToFreeTarget = 30;
    public static float minDistanceToFreeTarget = 10;

    public static Color colorGreen = new Color32(7, 106, 0, 255);
    public static Color colorRed = new Color32(197, 0, 21, 255);

    // Score settings
    public static int missedArrowScore = -1;

    public static float arrowMinVelocity = 3;
    public static float arrowMaxVelocity = 50;

    private static int score = 0;
    /// <summary>
    /// Negative results are clamped: from 1, adding missedArrowScore twice gives 0, then -1 clamped
    /// to 0.
    /// </summary>
    public static int userScore { // Score minimum = 0
        get { return score; }
        set { score = value < 0 ? 0 : value; }
    }

    // Tracker variables
    public static float bowAngle = 0;
    public static float bowAngle2 = 0;
    public static bool isNocked = false;

    public static float maxArrowCount = 10;

    public static bool showArrowFeedback = true;

    public static bool showArrowOnTargetFeedBack = true;
    public static bool showTrajectory = true;

    public static float heightFloor = -20f;

    public static bool isUsingTracker = false;

    public static bool isGrabbing = false;

    public static float holdingBeforeFiring = 2;

    public static float deltaHolding = nockToHandleNormalDist;

    public static float specialScore = 0;
    public static float timeSpecialElapsed = 0;
    public static float timeSpecialScore = 60f;

    /// <summary>
    /// Static initialisers run in text order, so this copies timeSpecialScore and starts at 60.
    /// Later changes to timeSpecialScore do not affect it.
    /// </summary>
    public static float timerSpecial = timeSpecialScore;

    public static float highScore = 0f;


    // Levels
    public enum Level
    {
        /// <summary>
        /// The numeric values match the level dropdown indices used by the settings panel. NONE has
        /// no entry in levels.
        /// </summary>
        SUPEREASY=0, EASY=1, NORMAL=2, HARD=3, SPECIAL=4, NONE=5
    }

    /// <summary>
    /// A struct, so any value read from levels is a copy, and changing it leaves the dictionary
    /// entry unchanged unless it is stored back.
    /// </summary>
    public struct LevelOptions
    {
        public int maxTargets;
        public float scaleTargets;
        public float timeBeforeDisappear;
        public float timeBeforeAppear;
        public float shoulderStrech;
        private GameObject _env;
        public GameObject targets;
        public bool showAmplitude;
        public bool aimAssist;


        public GameObject env
        {
            get { return _env; }
            set { this._env = value; }
        }

        public LevelOptions(int m, float s, float td, float ta, GameObject env, GameObject targets, bool amplitude, float stretch, bool aimAssist)
        {
            this.maxTargets = m;
            this.scaleTargets = s;
            this.timeBeforeDisappear = td;
            this.timeBeforeAppear = ta;
            this._env = env;
            this.targets = targets;
            this.showAmplitude = amplitude;
            this.shoulderStrech = stretch;
            this.aimAssist = aimAssist;
        }

        /// <summary>
        /// Sets the fields on this copy and returns it, so the caller must store the result, for
        /// example back into levels[level], for the change to last.
        /// </summary>
        public LevelOptions AddEnvAndTargets(GameObject env, GameObject targets)
        {
            this.env = env;
            this.targets = targets;
            return this;
        }


    }

    /// <summary>
    /// One preset per playable level. All use one target at scale 1, and stretch rises from 0.3 to
    /// 0.5. The disappear time is 40 s on SUPEREASY, 10 s on HARD and 20 s otherwise. Only the
    /// first three keep aim assist, and only SPECIAL has an appear delay. env and targets start
    /// null.
    /// </summary>
    public static Dictionary<Level, LevelOptions> levels = new Dictionary<Level, LevelOptions>{
        { Level.SUPEREASY, new LevelOptions(1, 1f, 40f, 0f, null, null, false, .3f, true) },
        { Level.EASY, new LevelOptions(1, 1f, 20f, 0f, null, null, false, .35f, true) },
        { Level.NORMAL, new LevelOptions(1, 1f,20f, 0f, null, null, true, .4f, true) },
        { Level.HARD, new LevelOptions(1, 1f, 10f,0f, null, null, true, .45f, false) },
        { Level.SPECIAL, new LevelOptions(1, 1f, 20f, 0.1f, null, null, true, .5f, false) },
    };

    public static Level currentLevel = Level.SUPEREASY;

    /// <summary>
    /// The shortcuts use 0 for the left bow position and 1 for the right.
    /// </summary>
    public static int positionBow = 0;

    // ReportFile
    public static float maxEtirement = 0;
    public static List<float> accuracyValues = new List<float>();
    public static List<int> reactionTimes = new List<int>();

    /// <summary>
    /// get the average accuracy among all the arrows
    /// </summary>
    public static float averageAccuracy
    {
        // Mean of the recorded accuracies, or 0 when none are recorded; 0.8 and 0.6 give 0.7.
        get
        {
            float avg = 0;
            foreach (float t in accuracyValues)
            {
                avg += t;
            }

            if (accuracyValues.Count <= 0)
            {
                return 0;
            }

            return avg / accuracyValues.Count;
        }
    }

    /// <summary>
    /// Return the average reaction time, in millisecondes
    /// </summary>
    public static int averageReactionTime
    {
        get
        {
            if (reactionTimes.Count <= 0)
            {
                return 0;
            }

            int times = 0;
            foreach(int i in reactionTimes) {
                times += i;
            }

            // Integer division truncates, so 250 and 251 ms average to 250.
            return times / reactionTimes.Count;
        }
    }


    /// <summary>
    /// Shot outcome counters that ScoreManager turns into the success percentage.
    /// </summary>
    public static int nbMissedArrow = 0;
    public static int nbMissedTarget = 0;
    public static int nbSucceedTarget = 0;


    public static void SetPatientStrech(float dist)
    {
        maxEtirement = Mathf.Max(maxEtirement, dist);
    }

    public static void AddTimeReaction(int time)
    {
        reactionTimes.Add(time);
    }

    public static void AddAccuracy(float value)
    {
        accuracyValues.Add(value);
    }

    /// <summary>
    /// Below a pull of 0.7 the bow keeps its size. From 0.7 up it grows in proportion, so 1.4
    /// doubles every axis.
    /// </summary>
    public static Vector3 GetLongbowScale()
    {
        if (maxPatientPull < 0.7f)
        {
            return Vector3.one;
        }
        else
        {
            return Vector3.one * (maxPatientPull / 0.7f);
        }
    }
}
