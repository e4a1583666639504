/*
 * Drives the menu and the autostart countdown, either in process through World commands or by
 * launching the example program and matching what it prints. In-process tests reset static state
 * with World.Start, change widgets by text command, then read results from Variables and from
 * scene objects found by name.
 */
using System.Diagnostics;
using System.IO;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// GameObject.Find skips inactive objects, so false means the object is missing or hidden.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    [Fact]
    public void MenuSetUpReachesTheGame()
    {
        World.Start();
        // Before any change the timer reads the default 300 s and advanced settings are off, which
        // keeps the scale slider locked.
        Assert.Contains("text timer: \"300 s\"", World.Run("show"));
        Assert.False(World.Get<Toggle>("advancedSettings").isOn || World.Get<Slider>("scale").interactable);
        // Choosing the second difficulty sets the level and values checked below.
        World.Run("wait 0.1", "toggle advancedSettings on", "toggle togglesDifficulty2 on");
        Assert.Equal(Variables.Level.NORMAL, Variables.currentLevel);
        Assert.Equal(40f, World.Get<SliderBlock>("shoulderStretch").GetValue());
        Assert.Equal(0.4f, Variables.maxPatientPull, 3);
        Assert.Equal(20f, World.Get<SliderBlock>("sDisappearTime").GetValue());
        Assert.True(World.Get<Toggle>("objAimAssist").isOn);
        Assert.True(Shown("tAmplitude") && Shown("tArrowDir") && Shown("sAppearTime") && !Shown("amplitudeV") && !Shown("speed"));

        // Difficulty toggles act as a group: the first hides amplitude and arrow direction, and
        // the fourth shows vertical amplitude and speed, hides both appear times and clears aim
        // assist.
        World.Run("toggle togglesDifficulty1 on");
        Assert.False(Shown("tAmplitude") || Shown("tArrowDir"));
        World.Run("toggle togglesDifficulty4 on");
        Assert.True(Shown("amplitudeV") && Shown("speed") && !Shown("sAppearTime") && !Shown("sDisappearTime"));
        Assert.False(World.Get<Toggle>("objAimAssist").isOn);

        // Tracker control swaps the vibration option for holding time and both bow angles.
        Assert.True(Shown("vibration") && !Shown("sHoldingTime") && !Shown("bowAngle"));
        World.Run("toggle togglesControllers1 on", "wait 0.1");
        Assert.True(Variables.isUsingTracker);
        Assert.True(!Shown("vibration") && Shown("sHoldingTime") && Shown("bowAngle") && Shown("bowAngle2"));

        Assert.False(Shown("sessionDuration"));
        // Some sliders store scaled values: scale 150 becomes scaleTargets 1.5 and tArrowDir 40
        // becomes arrowDirection 0.4, while speed and duration keep their values.
        World.Run("toggle limitedDuration on", "slide sessionDuration 60", "slide speed 2.5", "slide scale 150", "slide tArrowDir 40");
        Assert.True(Variables.wantTimer);
        Assert.Equal(60f, Variables.valueTimer);
        Assert.Equal("60 s", World.Get<Text>("sessionDuration").text);
        Assert.Equal((2.5f, 1.5f, 0.4f), (Variables.speed, Variables.scaleTargets, Variables.arrowDirection));

        // With advanced settings off, amplitudeV is locked and greyed, and the slide command
        // reports it instead of moving it.
        World.Run("toggle advancedSettings off");
        Assert.False(Variables.advancedSettings);
        Assert.False(World.Get<Slider>("amplitudeV").interactable);
        Assert.Equal((Color)new Color32(185, 185, 185, 255), World.Get<Text>("amplitudeV").color);
        Assert.Equal("amplitudeV is not interactable", World.Run("slide amplitudeV 30"));

        // Scene 1 keeps the menu's choices: level SPECIAL, advanced settings on, the longbow in
        // the left tracker hand and a 60 s timer.
        World.Run("toggle advancedSettings on", "click startButton", "wait 0.1");
        Assert.Equal(1, Engine.SceneIndex);
        Assert.Equal(Variables.Level.SPECIAL, Variables.currentLevel);
        Assert.True(World.Get<Toggle>("advancedSettings").isOn && World.Get<Slider>("scale").interactable);
        Assert.Equal("Longbow(Clone)", World.Get<Hand>("TrackerLeft").currentAttachedObject.name);
        Assert.Equal("60 s", World.Get<Text>("timer").text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MenuSettersSetTheirVariables() // the setters that no menu widget above reached
    {
        World.Start();
        UISolviraManager menu = World.Get<UISolviraManager>("UISolviraManager");
        // Setters are called directly; SetUniqueControl(0) after SetUniqueControl(1) is asserted
        // to leave tracker control on.
        menu.SetPositionBow(1);
        menu.SetBurst(45);
        menu.SetFeedBackOnBow(false);
        menu.SetFeedBackOnTarget(false);
        menu.SetHighScore(12);
        menu.SetUniqueControl(1);
        menu.SetUniqueControl(0);
        Assert.Equal((1, 45f, false, false, 12f), (Variables.positionBow, Variables.timeSpecialScore, Variables.showArrowFeedback, Variables.showArrowOnTargetFeedBack, Variables.highScore));
        Assert.True(World.Get<Toggle>("togglesControllers1").isOn && Variables.isUsingTracker);
        menu.SetUniqueMode(4);
        Assert.True(World.Get<Toggle>("togglesDifficulty4").isOn && Shown("amplitudeV"));
    }

    /// <summary>Runs the example program with these arguments and commands, and returns what it printed.</summary>
    static string RunProgram(string arguments, string commands)
    {
        // Example.dll is resolved from the folder of the assembly that defines Game.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "Example.dll " + arguments)
        {
            WorkingDirectory = Path.GetDirectoryName(typeof(Game).Assembly.Location),
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using Process process = Process.Start(start);
        process.StandardInput.Write(commands);
        process.StandardInput.Close();
        // Reading all output before WaitForExit keeps the child from blocking on a full output
        // pipe.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void Gpv3SkipsTheMenu()
    {
        // With --gpv3 the game starts by itself and reports scene 1 at 0.22 s; without it the
        // program stays in scene 0 with the AutoStart image full and disabled.
        string skipped = RunProgram("--gpv3", "wait 0.2\n");
        Assert.Contains("[GPV3] Menu : AutoStart triggered", skipped);
        Assert.Contains("t=0.22s scene=1", skipped);

        string menu = RunProgram("", "wait 0.2\nshow\n");
        Assert.Contains("t=0.22s scene=0", menu);
        Assert.Contains("image AutoStart: fill 1.00 (disabled)", menu);
        Assert.DoesNotContain("AutoStart triggered", menu);
    }

    [Fact]
    public void ExerciseAutostart()
    {
        // A one-second countdown is sampled halfway, where the regexes accept 0,4 or 0,5 s left
        // and a fill of 0.4 or 0.5, then the game starts by itself.
        string started = RunProgram("--autostart 1", "scene 1\nwait 0.5\nshow\nwait 2\nshow\n");
        Assert.Contains("Autostart timer set to 1", started);
        Assert.Matches("text timeBeforeStartText: \"<size=200>0</size><size=50>,[45]</size>\"", started);
        Assert.Matches("image timerClockwise: fill 0.[45]", started);
        Assert.Contains("Autostart triggered !", started);
        Assert.Contains("started=True", started);

        // Clicking start first means no countdown text and no autostart message.
        string byHand = RunProgram("--autostart 1", "scene 1\nclick buttonStart\nwait 1.5\nshow\n");
        Assert.DoesNotContain("Autostart triggered", byHand);
        Assert.DoesNotContain("timeBeforeStartText", byHand);

        World.Start(1);
        World.Run("wait 1.5");
        Assert.False(World.Get<GameUISolviraManager>("GameUISolviraManager").GameStarted);
        Assert.Null(GameObject.Find("canvas"));
    }

    [Fact]
    public void LogoAndLanguage()
    {
        World.Start(0, realTime: true);
        // The French sprite starts nearly unscaled, grows to between 0.1 and 0.9 after about 1.55
        // s and is near full size later; German shows the EN sprite.
        World.Run("language French", "wait 0.1");
        Assert.Equal("SolviraLogo_FR", World.Get<Image>("logo").sprite.name);
        Assert.True(World.Get<RectTransform>("logo").localScale.x < 0.05f);
        World.Run("wait 1.45");
        Assert.InRange(World.Get<RectTransform>("logo").localScale.x, 0.1f, 0.9f);
        World.Run("language German", "wait 1.8");
        Assert.Equal("SolviraLogo_EN", World.Get<Image>("logo").sprite.name);
        Assert.InRange(World.Get<RectTransform>("logo").localScale.x, 0.95f, 1f);
    }
}
