/*
 * Plays the archery game through World commands (clicks, sliders, toggles, key presses, waits and
 * simulated hits) and checks the static Variables, UI texts, hands and spawned targets. Each test
 * starts afresh with World.Start and reads the scene through the helpers at the top. Waits advance
 * the game clock, so the asserted numbers follow the game's timings, and several tests reuse rules
 * worked out in others, such as a hit's accuracy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Objects without a SpawnerTarget give null and are dropped.
    /// </summary>
    static SpawnerTarget[] Spawned() => Engine.SceneObjects.Select(o => o.GetComponent<SpawnerTarget>()).Where(s => s != null && s.isSpawned).ToArray();
    /// <summary>
    /// The target's visible model is the parent of its first ScoreTarget; the tests read its
    /// localScale as the target's size.
    /// </summary>
    static Transform Model(SpawnerTarget spawner) => spawner.GetComponentsInChildren<ScoreTarget>().First().transform.parent;
    static string Text(string name) => World.Get<Text>(name).text;
    static float BlockViewAlpha() => World.Get<Renderer>("BlockView").material.color.a;
    /// <summary>
    /// HasRecentered is a private instance field of ResetView, so reflection reads it; renaming
    /// that field breaks the recenter tests only when they run.
    /// </summary>
    static UnityEvent HasRecentered() => (UnityEvent)typeof(ResetView).GetField("HasRecentered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .GetValue(World.Get<ResetView>("ResetView"));

    [Fact]
    public void StartPauseResume()
    {
        World.Start(1);
        // At 0.4 s after the click the hands hold the bow and the arrow hand and BlockView is
        // mid-fade. By 5 s SuperEasy is loaded, the fade is over and one target is out, which must
        // equal maxTargets.
        World.Run("wait 0.1", "click buttonStart", "wait 0.4");
        Assert.Equal("Longbow(Clone)", World.Get<Hand>("LeftHand").currentAttachedObject.name);
        Assert.Equal("ArrowHand(Clone)", World.Get<Hand>("RightHand").currentAttachedObject.name);
        Assert.InRange(BlockViewAlpha(), 0.3f, 0.7f);
        World.Run("wait 4.6");
        Assert.True(GameObject.Find("envSuperEasy") && GameObject.Find("targetsSuperEasy") && !GameObject.Find("envNormal"));
        Assert.True(BlockViewAlpha() <= 0);
        SpawnerTarget target = Assert.Single(Spawned());
        Assert.Equal(Variables.maxTargets, Spawned().Length);
        Assert.True(target.isInTheAmplitude);
        // Only about 3 of the 5 waited seconds count, so the clock starts some 2 s after the
        // click.
        Assert.Equal(Variables.timeElapsed.ToString("F0"), Text("timeElapsed"));
        Assert.InRange(Variables.timeElapsed, 2.5f, 3.5f);

        // Pausing sets timeScale to 0: two seconds later timeElapsed is unchanged and a hit is
        // refused with a message. Start resumes at scale 1, where one second adds about one
        // second.
        World.Run("click buttonPause");
        float elapsed = Variables.timeElapsed;
        World.Run("wait 2");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(elapsed, Variables.timeElapsed);
        Assert.Equal("time is stopped: no arrow flies", World.Run("hit 0 0"));
        World.Run("click buttonStart", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Assert.InRange(Variables.timeElapsed, elapsed + 0.9f, elapsed + 1.1f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BadArgumentsChangeNothing() // the host's commands read their arguments before their frame
    {
        World.Start(1);
        World.Run("wait 0.1", "toggle advancedSettings on");
        // Each command has a missing, unknown or out-of-range argument and must be answered with
        // itself after "bad arguments: ", leaving every device connected and the trajectory toggle
        // on.
        foreach (string command in new[] { "select modes x", "select modes 7", "controller left", "controller banana off", "toggle trajectory maybe" })
            Assert.Equal("bad arguments: " + command, World.Run(command));
        Assert.True(Valve.VR.VRDevices.All.All(device => device.connected) && World.Get<Toggle>("trajectory").isOn);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HitATarget() // with the wall clock for the reaction time
    {
        World.Start(1, realTime: true);
        World.Run("wait 0.1", "click buttonStart", "wait 3.5");
        SpawnerTarget first = Assert.Single(Spawned());
        Vector3 centre = Model(first).position;
        // Hit offsets map to the PointTarget anchor as (0.5 − x, 0.5 + y): "hit 0 0" marks (0.5,
        // 0.5), and "hit 0.2 0.1" later marks (0.3, 0.6).
        World.Run("hit 0 0", "wait 0.1");
        World.Near(new Vector2(0.5f, 0.5f), GameObject.FindGameObjectWithTag("PointTarget").GetComponent<RectTransform>().anchorMin);
        Text popup = GameObject.Find("ScorePopup(Clone)").GetComponent<Text>();
        Assert.Equal(("+10", Variables.colorGreen), (popup.text, popup.color));
        Assert.True((popup.transform.position - centre).magnitude < 2.5f);
        // scoreText is the share of counted targets that were hit: 100 here, and 50 after one hit
        // and one miss in MissATarget.
        Assert.Equal(("10", "100", "100"), (Text("ScoreTextSign"), Text("accuracyText"), Text("scoreText")));
        Assert.InRange(float.Parse(Text("reactionTimeText"), System.Globalization.CultureInfo.InvariantCulture), 0.5f, 2.5f);
        Assert.True(first.isBeingDead);

        World.Run("wait 2.2");
        SpawnerTarget second = Assert.Single(Spawned());
        Assert.NotSame(first, second);
        // Accuracy is 1 − 2 × distance. The offset (0.2, 0.1) lies 0.2236 away, giving 0.5528, and
        // 10 × 0.5528 ≈ 5.5 shows as +6. The score becomes 10 + 6 = 16, and the mean accuracy (1 +
        // 0.5528) / 2 = 0.776 shows as 78.
        World.Run("hit 0.2 0.1", "wait 0.1");
        World.Near(new Vector2(0.3f, 0.6f), GameObject.FindGameObjectsWithTag("PointTarget")[1].GetComponent<RectTransform>().anchorMin);
        Assert.Equal("+6", Engine.SceneObjects.Last(o => o.name == "ScorePopup(Clone)").GetComponent<Text>().text);
        Assert.Equal(("16", "78", 2), (Text("ScoreTextSign"), Text("accuracyText"), Variables.nbSucceedTarget));
        Assert.Equal(0.5528f, Variables.accuracyValues[1], 3);
    }

    [Fact]
    public void ScoreRules() // the panel before anything is counted, the accuracy floor, the score floor
    {
        World.Start(1);
        World.Run("wait 0.1", "click buttonStart", "wait 3");
        Assert.Equal(("", "0", "0.0"), (Text("scoreText"), Text("accuracyText"), Text("reactionTimeText")));
        // At distance 0.6 the rule gives 1 − 1.2 = −0.2, which is floored to 0.1: one point, shown
        // as accuracy 10.
        World.Run("hit 0.6 0", "wait 0.1");
        Assert.Equal(0.1f, Assert.Single(Variables.accuracyValues), 3);
        Assert.Equal(("+1", "1", "10"), (World.Get<Text>("ScorePopup(Clone)").text, Text("ScoreTextSign"), Text("accuracyText")));
        // A −5 would take the score of 1 below zero, so the score stops at 0.
        World.Get<ScoreManager>("ScoreManager").SpawnScoreOnPosition(new Vector3(0, 1.6f, 10), -5);
        World.Run("wait 0.02");
        Assert.Equal(0, Variables.userScore);
        Assert.Equal("0", Text("ScoreTextSign"));
    }

    [Fact]
    public void SpawnersFollowTheAmplitude() // the spawners inside the horizontal amplitude, and the next ones to spawn
    {
        World.Start(1);
        World.Run("wait 0.1", "select modes 2", "wait 2.5");
        SpawnerManager manager = World.Get<SpawnerManager>("SpawnerManager");
        string InRange(float amplitude) => string.Concat(manager.GetAllSpawners(amplitude).Select(s => s.name.Replace("targetsNormal", "")));
        // Wider amplitudes add spawners in pairs around the middle: 90 takes 3 and 4, 180 adds 2
        // and 5, 300 adds 1 and 6, and 359 takes all eight.
        Assert.Equal(("34", "2345", "123456", "01234567"), (InRange(90), InRange(180), InRange(300), InRange(359)));

        Variables.amplitude = 180;
        manager.UpdateAmplitude();
        // At 180 only spawners 2 to 5 qualify, and a zero probability takes 5 out.
        GameObject.Find("targetsNormal5").GetComponent<SpawnerTarget>().probabilitySpawn = 0;
        // The spawner returned first is not offered again, so asking for five gives the two that
        // remain, fewer than asked rather than repeats.
        GameObject first = manager.GetNextSpawners(2)[0];
        List<GameObject> next = manager.GetNextSpawners(5);
        Assert.Equal(2, next.Count);
        Assert.DoesNotContain(first, next);
        Assert.DoesNotContain(GameObject.Find("targetsNormal5"), next);
        Assert.Single(manager.GetNextSpawners(1));
    }

    [Fact]
    public void MissATarget()
    {
        World.Start(1);
        // Counted from the hit, the next target is partly scaled at 1.8 s, still alive at 2.7 s,
        // missed by 3.2 s, shrinking at 3.6 s and replaced by 4.2 s.
        World.Run("wait 0.1", "toggle advancedSettings on", "slide timeBeforeDisappear 2", "click buttonStart", "wait 3");
        World.Run("hit 0 0", "wait 1.8");
        SpawnerTarget target = Assert.Single(Spawned());
        Assert.InRange(Model(target).localScale.x, 0.5f, 0.99f);
        World.Run("wait 0.9");
        Assert.Equal(0, Variables.nbMissedTarget);
        Assert.False(target.isBeingDead);
        World.Run("wait 0.5");
        Assert.Equal(1, Variables.nbMissedTarget);
        Assert.True(target.isBeingDead);
        Assert.Equal("50", Text("scoreText"));
        World.Run("wait 0.4");
        Assert.InRange(Model(target).localScale.x, 0.3f, 0.7f);
        World.Run("wait 0.6");
        Assert.NotSame(target, Assert.Single(Spawned()));
    }

    [Fact]
    public void ChangeLevel()
    {
        World.Start(1);
        // Changing to mode 3 mid-game clears the targets at once and loads the Hard presets:
        // shoulderStretch 45, timeBeforeDisappear 10 and trajectory off.
        World.Run("wait 0.1", "click buttonStart", "wait 3.5", "select modes 3");
        Assert.Empty(Spawned());
        Assert.Equal((45f, 10f, false), (World.Get<LorreNix.Parameters.SliderBlock>("shoulderStretch").GetValue(), Variables.timeBeforeDisappear, Variables.showTrajectory));
        Assert.True(GameObject.Find("tAmplitude"));
        // The level change fades: half covered at 0.5 s, Hard in place of SuperEasy by 1.1 s, and
        // the fade gone with a Hard target out by 2.6 s.
        World.Run("wait 0.5");
        Assert.InRange(BlockViewAlpha(), 0.4f, 0.6f);
        World.Run("wait 0.6");
        Assert.True(GameObject.Find("envHard") && !GameObject.Find("envSuperEasy") && !GameObject.Find("targetsSuperEasy"));
        Assert.Equal((1, true, true), (Variables.maxTargets, Variables.showAmplitude, Variables.showArrowDirection));
        World.Run("wait 1.5");
        Assert.True(BlockViewAlpha() <= 0);
        Assert.Equal("targetsHard", Assert.Single(Spawned()).transform.parent.name);

        // LowLevel steps down a level (Hard to Normal) and wraps from SuperEasy round to Special;
        // HighLevel from Special wraps back to SuperEasy.
        World.Run("press LowLevel");
        Assert.Equal(Variables.Level.NORMAL, Variables.currentLevel);
        World.Run("select modes 0", "press LowLevel");
        Assert.Equal(Variables.Level.SPECIAL, Variables.currentLevel);
        World.Run("press HighLevel", "wait 2.5");
        Assert.Equal(Variables.Level.SUPEREASY, Variables.currentLevel);
        Assert.False(Variables.showArrowDirection);
        Assert.True(GameObject.Find("envSuperEasy") && !GameObject.Find("tAmplitude") && !GameObject.Find("envSpecial"));

        World.Run("select modes 4", "wait 2.5", "select modes 0");
        Assert.Contains("level=SUPEREASY started=True", World.Run("wait 3"));
        Assert.Equal("targetsSuperEasy", Assert.Single(Spawned()).transform.parent.name);
    }

    [Fact]
    public void InGameSettings()
    {
        World.Start(1);
        Slider amplitude = World.Get<Slider>("amplitude");
        World.Run("slide amplitude 90", "wait 0.1");
        Assert.Equal(180f, Variables.amplitude);
        Assert.Equal(180f, amplitude.value);
        Assert.False(amplitude.interactable);

        World.Run("toggle advancedSettings on", "select modes 2", "click buttonStart", "wait 2.5");
        Assert.Equal(4, GameObject.Find("targetsNormal").GetComponentsInChildren<SpawnerTarget>().Count(s => s.isInTheAmplitude));
        World.Run("slide amplitude 90", "slide arrowDir 50", "toggle trajectory off", "toggle vibration off", "slide shoulderStretch 60", "slide timeBeforeAppear 1", "slide sHoldingTime 3");
        // Percent sliders are stored as fractions: arrowDir 50 gives 0.5 and shoulderStretch 60
        // gives 0.6. sHoldingTime is hidden while no tracker is used, so holdingBeforeFiring stays
        // at 2.
        Assert.Equal((90f, 0.5f, false, false, 0.6f, 1f), (Variables.amplitude, Variables.arrowDirection, Variables.showTrajectory, Variables.hasVibration, Variables.maxPatientPull, Variables.timeBeforeAppear));
        Assert.Equal(2f, Variables.holdingBeforeFiring);
        Assert.Equal(new[] { "targetsNormal3", "targetsNormal4" }, GameObject.Find("targetsNormal").GetComponentsInChildren<SpawnerTarget>().Where(s => s.isInTheAmplitude).Select(s => s.name));

        World.Run("wait 1.5");
        SpawnerTarget target = Assert.Single(Spawned());
        Assert.Equal(1f, Model(target).localScale.x, 3);
        // scale is a percentage of the live target's model size: 150 gives 1.5.
        World.Run("slide scale 150");
        Assert.Equal(1.5f, Model(target).localScale.x, 3);

        Assert.True(GameObject.Find("vibration") && !GameObject.Find("sHoldingTime") && !GameObject.Find("bowAngle"));
        // With isUsingTracker set, vibration hides and the holding time and bow angle sliders
        // appear, so these slides take effect.
        Variables.isUsingTracker = true;
        World.Run("wait 0.1", "slide sHoldingTime 3", "slide bowAngle 20", "slide bowAngle2 -10", "slide hgScore 40");
        Assert.True(!GameObject.Find("vibration") && GameObject.Find("bowAngle2"));
        Assert.Equal((3f, 20f, -10f, 40f), (Variables.holdingBeforeFiring, Variables.bowAngle, Variables.bowAngle2, Variables.highScore));

        World.Run("toggle advancedSettings off");
        Assert.Equal("scale is not interactable", World.Run("slide scale 100"));
        Assert.False(World.Get<Toggle>("trajectory").interactable);
    }

    [Fact]
    public void TimedSessionQuits()
    {
        World.Start(1);
        // By 12.5 s the 10 s timer has quit the app, with the display at 0, no targets and both
        // hands empty.
        World.Run("wait 0.1", "toggle wantTimer on", "slide timer 10", "click buttonStart", "wait 5");
        Assert.Equal("7", Text("timeElapsed"));
        Hand left = World.Get<Hand>("LeftHand"), right = World.Get<Hand>("RightHand");
        World.Run("wait 7.5");
        Assert.True(Engine.HasQuit);
        Assert.Equal("0", Text("timeElapsed"));
        Assert.Empty(Spawned());
        Assert.Empty(left.AttachedObjects);
        Assert.Empty(right.AttachedObjects);
        // The bow is detached, not destroyed: its clone remains with no parent.
        Assert.Null(GameObject.Find("Longbow(Clone)").transform.parent);

        World.Start(1);
        World.Run("wait 0.1", "press Quit");
        Assert.True(Engine.HasQuit);
        World.Start(1);
        World.Run("click quit");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void Shortcuts()
    {
        World.Start(1);
        // The first PlayPause, before the 0.1 s wait, leaves no pause button; the second starts
        // the game and the third pauses it.
        World.Run("press PlayPause");
        Assert.False(GameObject.Find("buttonPause"));
        World.Run("wait 0.1", "press PlayPause", "wait 2.5");
        Assert.True(World.Get<GameUISolviraManager>("GameUISolviraManager").GameStarted);
        World.Run("press PlayPause");
        Assert.Equal(0, Time.timeScale);
        // BowRight, BowLeft and the DPAD axis set positionBow and move the bow to that hand, even
        // while paused.
        World.Run("press BowRight");
        Assert.Equal((1, "Longbow(Clone)"), (Variables.positionBow, World.Get<Hand>("RightHand").currentAttachedObject.name));
        World.Run("press BowLeft");
        Assert.Equal((0, "Longbow(Clone)"), (Variables.positionBow, World.Get<Hand>("LeftHand").currentAttachedObject.name));
        World.Run("axis DPAD 1");
        Assert.Equal(1, Variables.positionBow);
        World.Run("axis DPAD -1");
        Assert.Equal(0, Variables.positionBow);
    }

    [Fact]
    public void SwapTheBowHand()
    {
        World.Start(1);
        World.Run("wait 0.1");
        GameObject bow = World.Get<Hand>("LeftHand").currentAttachedObject, arrowHand = World.Get<Hand>("RightHand").currentAttachedObject;
        HermiteTrajectory trajectory = World.Get<HermiteTrajectory>("HermiteTrajectory");
        trajectory.AddControlPoint(Vector3.one);
        World.Run("select positionBow 1", "wait 0.1");
        // The swap destroys the old bow and arrow hand, so the kept references compare equal to
        // null, and it empties the trajectory's control points.
        Assert.True(bow == null && arrowHand == null);
        Assert.Equal("Longbow(Clone)", World.Get<Hand>("RightHand").currentAttachedObject.name);
        Assert.Equal("ArrowHand(Clone)", World.Get<Hand>("LeftHand").currentAttachedObject.name);
        Assert.Empty(trajectory.controlPoints);
    }

    [Fact]
    public void SpecialMovingTarget()
    {
        World.Start(1);
        Variables.highScore = 7;
        // In mode 4 the click leaves the game unstarted although the special target is already
        // out; the game starts with the first hit.
        World.Run("wait 0.1", "toggle advancedSettings on", "select modes 4", "slide amplitudeV 20", "wait 2.5", "click buttonStart", "wait 0.5");
        Assert.False(World.Get<GameUISolviraManager>("GameUISolviraManager").GameStarted);
        Assert.Equal(10, GameObject.Find("targetsSpecial").GetComponentsInChildren<SpawnerTarget>().Count(s => s.isInTheAmplitudeV && s.isInTheAmplitude));
        SpawnerTarget special = Assert.Single(Spawned());
        Assert.Equal("SpecialTarget", special.name);
        Assert.Equal(("0", "7"), (Text("ScoreSpecial"), Text("HighScore")));
        Assert.Null(GameObject.Find("TimeSpecial"));
        Assert.Equal(30, World.Get<RectTransform>("ScoreSpecial").anchoredPosition.y);
        Vector3 start = special.transform.position;
        World.Run("wait 1");
        Assert.InRange((special.transform.position - start).magnitude, 0.5f, 1.05f);
        Assert.Equal(15, special.transform.position.z, 2);
        // The model's scale follows distance as 2 × tan(10°) × |position| / 10, about 0.0353 per
        // unit, so it is near 0.53 at 15 units.
        float size = 2 * Mathf.Tan(10 * Mathf.Deg2Rad) * special.transform.position.magnitude / 10;
        Assert.Equal(size, Model(special).localScale.x, 2);

        // After the hit the target shrinks to half size in 0.5 s. A second hit meanwhile gets an
        // empty reply and no points, the target is gone by 1.1 s with no projectile left, and it
        // is back at full size 4.1 s later.
        World.Run("hit 0 0", "wait 0.5");
        Assert.Equal(10f, Variables.specialScore);
        Assert.True(World.Get<GameUISolviraManager>("GameUISolviraManager").GameStarted);
        Assert.InRange(special.transform.localScale.x, 0.4f, 0.6f);
        Assert.Equal("", World.Run("hit 0 0"));
        World.Run("wait 0.6");
        Assert.Equal(10f, Variables.specialScore);
        Assert.Equal(0, special.transform.localScale.x);
        Assert.Empty(GameObject.FindGameObjectsWithTag("projectile"));
        World.Run("wait 4.1");
        Assert.Equal(1, special.transform.localScale.x);
        // An offset of 0.1 gives accuracy 1 − 0.2 = 0.8, so 8 points and 18 in all.
        World.Run("hit 0.1 0", "wait 0.1");
        Assert.Equal(18f, Variables.specialScore);
        Assert.Equal("18", Text("ScoreSpecial"));

        // With amplitude 10 the target stays at x 0 and moves only vertically, 0.2 to 0.55 in half
        // a second.
        World.Run("slide amplitude 10", "wait 4");
        start = special.transform.position;
        World.Run("wait 0.5");
        Assert.Empty(Engine.Errors);
        Assert.Equal((0f, 0f), (start.x, special.transform.position.x));
        Assert.InRange(Mathf.Abs(special.transform.position.y - start.y), 0.2f, 0.55f);
    }

    [Fact]
    public void SpecialTimerKeepsTheHighScore() // with a timer
    {
        World.Start(1);
        World.Run("wait 0.1", "toggle wantTimer on", "slide timer 10", "select modes 4", "wait 2.5", "click buttonStart", "wait 0.5");
        Assert.Equal("--", Text("TimeSpecial"));
        World.Run("hit 0 0", "wait 0.2");
        Assert.Equal("9", Text("TimeSpecial"));
        Assert.Null(GameObject.Find("HighScore"));
        // When the 10 s run out, the game pauses instead of quitting and keeps 10 as the high
        // score, shown in hgScore with two trailing spaces.
        World.Run("wait 10");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(10f, Variables.highScore);
        Assert.Equal("10  ", Text("hgScore"));
        Assert.False(Engine.HasQuit);
    }

    [Fact]
    public void DirectionArrow()
    {
        World.Start(1);
        World.Run("wait 0.1", "toggle advancedSettings on", "select modes 2", "slide amplitude 90", "slide arrowDir 40", "click buttonStart", "wait 2.6");
        Assert.Single(Spawned());
        Assert.False(GameObject.Find("leftArrow") || GameObject.Find("rightArrow"));
        Transform camera = GameObject.Find("VRCamera").transform;
        // Facing 90° right of the target shows leftArrow at alpha 0.4, the arrowDir of 40 as a
        // fraction.
        camera.localRotation = Quaternion.Euler(0, 90, 0);
        World.Run("wait 0.1");
        Assert.True(GameObject.Find("leftArrow") && !GameObject.Find("rightArrow"));
        Assert.Equal(0.4f, World.Get<RawImage>("leftArrow").color.a, 3);
        camera.localRotation = Quaternion.Euler(0, -90, 0);
        World.Run("wait 0.1");
        Assert.True(GameObject.Find("rightArrow") && !GameObject.Find("leftArrow"));
        // The camera sits 5 units behind the target along a 30° bearing and turns to 200°, so the
        // target lies 170° to its left and leftArrow shows.
        camera.position = Spawned()[0].transform.position - new Vector3(Mathf.Sin(30 * Mathf.Deg2Rad), 0, Mathf.Cos(30 * Mathf.Deg2Rad)) * 5;
        camera.localRotation = Quaternion.Euler(0, 200, 0);
        World.Run("wait 0.1");
        Assert.True(GameObject.Find("leftArrow") && !GameObject.Find("rightArrow"));
        World.Run("select modes 1", "wait 2.6");
        Assert.Single(Spawned());
        Assert.False(GameObject.Find("leftArrow") || GameObject.Find("rightArrow"));
    }

    [Fact]
    public void RecenterTheView()
    {
        World.Start(1);
        int recentered = 0;
        HasRecentered().AddListener(() => recentered++);
        Transform camera = GameObject.Find("VRCamera").transform;
        camera.localPosition = new Vector3(1, 1.6f, 2);
        camera.localRotation = Quaternion.Euler(0, 30, 0);
        // Key C leaves the camera facing world forward at (0, 1.6, 0), keeping its height.
        // Joystick button 7 and the recenter button recenter too, three events in all.
        World.Run("press C", "wait 0.02");
        World.Near(Vector3.forward, camera.forward);
        World.Near(new Vector3(0, 1.6f, 0), camera.position);
        World.Run("press \"joystick button 7\"", "click recenter", "wait 0.02");
        Assert.Equal(3, recentered);
    }

    [Fact]
    public void RecenterWithoutTheRig() // with the headset's camera gone, the rig stays and the event does not fire
    {
        World.Start(1);
        int recentered = 0;
        HasRecentered().AddListener(() => recentered++);
        Transform player = GameObject.Find("Player").transform;
        player.position = new Vector3(1, 0, 2);
        Object.Destroy(GameObject.Find("VRCamera"));
        // The finally block restores the console even if a command throws.
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        try { World.Run("wait 0.02", "click recenter", "wait 0.02"); }
        finally { System.Console.SetOut(console); }
        Assert.Contains("Error: SteamVR objects not found!", log.ToString());
        Assert.Equal(0, recentered);
        World.Near(new Vector3(1, 0, 2), player.position);
    }
}
