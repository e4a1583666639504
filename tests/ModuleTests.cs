/*
 * Checks the game's smaller modules one at a time: trajectory drawing, the bow gauge, the hit
 * marker, timed means and curve helpers, sliders bound to parameters, parameter serialization and
 * cloning, scene clean-up and command-line handling. Scene tests begin with World.Start so static
 * state is fresh, then build objects by hand or drive the loaded scene with commands and short
 * waits so Unity callbacks run before the checks. Objects whose components read their fields on
 * activation are created inactive, filled, then activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorreNix.Parameters;
using LorreNix.QLM;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ModuleTests
{
    [Fact]
    public void TrajectoryLine()
    {
        World.Start(1);
        HermiteTrajectory trajectory = World.Get<HermiteTrajectory>("HermiteTrajectory");
        LineRenderer line = World.Get<LineRenderer>("HermiteTrajectory");
        // The line stays hidden until control points exist.
        World.Run("wait 0.1");
        Assert.False(line.enabled);
        Vector3 a = new Vector3(0, 1, 0), b = new Vector3(1, 2, 3), c = new Vector3(2, 1, 5);
        foreach (Vector3 point in new[] { a, b, c }) trajectory.AddControlPoint(point);
        // One frame later three points give a 40-position line through the first, middle and last
        // points at positions 0, 20 and 39.
        World.Run("wait 0.02");
        Assert.True(line.enabled);
        Assert.Equal(40, line.positionCount);
        World.Near(a, line.GetPosition(0));
        World.Near(b, line.GetPosition(20));
        World.Near(c, line.GetPosition(39));
        Assert.Equal("Legacy Shaders/Particles/Additive", line.material.shader.name);
        // GetPointWithHermite is asserted to give the middle point for arguments 20 and 10 and the
        // zero vector for 2 and 1.
        World.Near(b, trajectory.GetPointWithHermite(trajectory.controlPoints, 20, 10));
        World.Near(Vector3.zero, trajectory.GetPointWithHermite(trajectory.controlPoints, 2, 1));
        // Clearing the points hides the line again at the next frame.
        trajectory.ResetControlPoints();
        World.Run("wait 0.02");
        Assert.False(line.enabled);
    }

    [Fact]
    public void GaugeAndArrowColour()
    {
        World.Start(1);
        GameObject bow = new GameObject("Longbow"), plane = new GameObject("jaugePlane"), colour = new GameObject("jaugeColor", typeof(MeshRenderer));
        GameObject arrow = new GameObject("arrow", typeof(MeshRenderer)), nextArrow = new GameObject("nextArrow", typeof(MeshRenderer));
        // The bow stays inactive until Scenes.Fill has set its private fields, because Unity runs
        // a component's Awake only once its object is active.
        bow.SetActive(false);
        Material arrowMaterial = new Material(Shader.Find("Standard"));
        arrowMaterial.color = Color.blue;
        JaugeBehaviour jauge = Scenes.Fill(bow.AddComponent<JaugeBehaviour>(), ("jaugePlane", plane), ("jaugeColor", colour),
            ("jaugeMaterialRes", new Material(Shader.Find("Standard"))), ("_arrowMaterial", arrowMaterial));
        jauge.arrowColorWhenMax = new Color(1, 0, 0);
        bow.SetActive(true);
        World.Run("wait 0.02");
        // An empty gauge has zero depth; at half charge the plane depth and the colour texture
        // offset both read 0.495.
        Assert.Equal(0, plane.transform.localScale.z);
        jauge.SetGauge(0.5f, arrow);
        Assert.Equal(0.495f, plane.transform.localScale.z, 4);
        Assert.Equal(0.495f, colour.GetComponent<Renderer>().material.mainTextureOffset.y, 4);
        // Below full charge the arrow turns white on its own material instance, not the shared
        // one; at full charge it takes arrowColorWhenMax.
        Assert.Equal(Color.white, arrow.GetComponent<Renderer>().material.color);
        Assert.NotSame(arrowMaterial, arrow.GetComponent<Renderer>().material);
        jauge.SetGauge(1, arrow);
        Assert.Equal(new Color(1, 0, 0), arrow.GetComponent<Renderer>().material.color);
        // With showArrowFeedback off even a full gauge leaves the next arrow white.
        Variables.showArrowFeedback = false;
        jauge.SetGauge(1, nextArrow);
        Assert.Equal(Color.white, nextArrow.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void StuckArrowMarker()
    {
        World.Start(1);
        World.Run("wait 0.1", "click buttonStart", "wait 4.5", "hit 0 0", "wait 0.02");
        GameObject marker = GameObject.Find("ArrowFeedback");
        Assert.True(marker.GetComponent<MeshRenderer>().enabled);
        // The marker spans 20 degrees seen from the world origin: its width is 2·tan(10°) times
        // its distance, about 0.35 at distance 1.
        float size = 2 * Mathf.Tan(10 * Mathf.Deg2Rad) * marker.transform.position.magnitude;
        Assert.Equal(size, marker.transform.localScale.x, 3);
        // Turning on-target feedback off hides the marker within one frame.
        Variables.showArrowOnTargetFeedBack = false;
        World.Run("wait 0.02");
        Assert.False(marker.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void MeansAndCurves()
    {
        // Mean throws while no value is held.
        DynamicTimedMean mean = new DynamicTimedMean(1);
        Assert.Throws<NotSupportedException>(() => mean.Mean);
        mean.AddValue(0, 1);
        // Trace with a one-second window: 1 at t=0 and 3 at t=0.5 average 2; at t=1.2 the first is
        // older than 1 s and dropped, leaving 3; with the window cut to 0.5, at t=1.7 only the 5
        // added at t=1.3 remains.
        mean.AddValue(0.5f, 3);
        Assert.Equal(2, mean.Mean);
        mean.Update(1.2f);
        Assert.Equal(3, mean.Mean);
        mean.MaxTimeIn = 0.5f;
        mean.AddValue(1.3f, 5);
        mean.Update(1.7f);
        Assert.Equal(5, mean.Mean);

        Vector3 a = new Vector3(0, 0, 0), b = new Vector3(1, 2, 0), c = new Vector3(3, 0, 1);
        // Three points at 10 samples per span give 20 points, with the middle point at index 9 and
        // the last at 19.
        List<Vector3> hermite = Utilities.GetHermite(new[] { a, b, c }, 10);
        Assert.Equal(20, hermite.Count);
        World.Near(a, hermite[0]);
        World.Near(b, hermite[9]);
        World.Near(c, hermite[19]);
        List<Vector3> bezier = Utilities.GetBeziers(new[] { a, b, c }, 5);
        World.Near(a, bezier[0]);
        World.Near(new Vector3(1.125f, 1.5f, 0.125f), bezier[2]);
        World.Near(c, bezier[4]);
        // (5−2)/(4−2) = 1.5 with no clamping, and equal bounds give 0 rather than a division by
        // zero.
        Assert.Equal(1.5f, Utilities.InverseLerpUnclamped(2, 4, 5));
        Assert.Equal(0, Utilities.InverseLerpUnclamped(2, 2, 5));
    }

    [Fact]
    public void SliderBlockFollowsTheParametersManager()
    {
        World.Start();
        GameObject holder = new GameObject("ParametersManager"), go = new GameObject("block", typeof(Slider), typeof(Text));
        // The manager is filled while inactive so its startup finds the amplitude parameter
        // already listed.
        holder.SetActive(false);
        ParametersManager manager = holder.AddComponent<ParametersManager>();
        manager.parameters.Add(new Parameter { parameterID = "amplitude", parameterSuffixe = Parameter.Suffixe.AMGLE_DEG,
            valueSlider = new SliderParameter { minValue = 0, maxValue = 90, value = 45, wholeNumbers = true, coefficient = 5 } });
        holder.SetActive(true);
        SliderBlock block = go.AddComponent<SliderBlock>();
        block.controlledByParameterManager = true;
        block.parameterName = "amplitude";
        block.CustomSuffixe = " max";
        block.Slider_AttachedSlider = go.GetComponent<Slider>();
        block.Text_AttachedText = go.GetComponent<Text>();
        // Wiring the slider to SetSliderValue lets slide commands reach the block.
        block.Slider_AttachedSlider.onValueChanged.AddListener(block.SetSliderValue);
        List<float> changes = new List<float>();
        block.OnValueChanged.AddListener(changes.Add);
        World.Run("wait 0.02");
        // Worked example: range 0 to 90 with coefficient 5 shows as a slider from 0 to 18 at 9
        // with the label 45 plus both suffixes; sliding to 10 stores 50 in the shared parameter
        // and raises OnValueChanged with 50.
        Assert.Same(manager.parameters[0].valueSlider, block.sliderParameter);
        Slider slider = block.Slider_AttachedSlider;
        Assert.Equal((0f, 18f, 9f, true), (slider.minValue, slider.maxValue, slider.value, slider.wholeNumbers));
        Assert.Equal("45 ° max", block.Text_AttachedText.text);
        Assert.Equal(45, changes.Last());
        World.Run("slide block 10");
        Assert.Equal(50, ParametersManager.GetParameter("amplitude").GetSlider().value);
        Assert.Equal(("50 ° max", 50f), (block.Text_AttachedText.text, changes.Last()));
        Assert.False(ParametersManager.Exists("speed"));
    }

    [Fact]
    public void ParametersSerializeAndClone()
    {
        // A slider parameter survives a round trip through its serialized form.
        SliderParameter slider = SliderParameter.FromSerialiezedObject(new SliderParameter { minValue = 1, maxValue = 9, value = 4, wholeNumbers = true, coefficient = 2 }.ToSerialiezedObject());
        Assert.Equal((1f, 9f, 4f, true, 2f), (slider.minValue, slider.maxValue, slider.value, slider.wholeNumbers, slider.coefficient));
        DropdownParameter dropdown = new DropdownParameter { value = 1 };
        dropdown.dropdownElements.Add(new TranslatedTermList { translatedTerms = { new TranslatedTerm { language = "French", translation = "Gauche" } } });
        DropdownParameter copy = DropdownParameter.FromSerialiezedObject(DropdownParameter.ToSerialiezedObject(dropdown));
        Assert.Equal(1, copy.value);
        Assert.Equal(new[] { "Gauche" }, copy.GetDropdownOptions("French"));
        // A language with no translation yields one empty option, not none.
        Assert.Equal(new[] { "" }, copy.GetDropdownOptions("English"));
        // Malformed input makes both parsers return null, and an undefined Suffixe value maps to
        // an empty suffix.
        Assert.Null(SliderParameter.FromSerialiezedObject("{not json"));
        Assert.Null(DropdownParameter.FromSerialiezedObject("[1,"));
        Assert.Equal(("°", "", "%"), (Parameter.GetSuffixe(Parameter.Suffixe.AMGLE_DEG), Parameter.GetSuffixe((Parameter.Suffixe)12), new Parameter { parameterSuffixe = Parameter.Suffixe.PERCENTAGE }.GetSuffixe()));

        AParameter parameter = new AParameter(new Dictionary<string, string> { { "en", "Speed" } }, 3, suffix: "m/s");
        // Clone gives a distinct object that is equal under == and to HashSet's Equals and hash
        // checks, while the copy constructors give objects that compare unequal.
        AParameter clone = parameter.Clone();
        Assert.True(clone == parameter && !ReferenceEquals(clone, parameter));
        Assert.Equal(("Speed", 3, "m/s"), (clone.Name["en"], clone.Content, clone.Suffix));
        Assert.True(new AParameter(parameter) != parameter);
        ASubmodule module = new ASubmodule("Bow");
        module.AddParameter("speed", parameter);
        // A cloned module holds its own parameter objects, each still equal to the original.
        ASubmodule moduleClone = module.Clone();
        Assert.True(moduleClone == module && moduleClone != new ASubmodule(module));
        Assert.NotSame(parameter, moduleClone.ParameterManager["speed"]);
        Assert.True(moduleClone.ParameterManager["speed"] == parameter);
        AStep step = new AStep(module.ParameterManager);
        Assert.True(step.Clone() == step && step != new AStep(step));
        Assert.True(step.ParameterManager["speed"] == parameter);
        Assert.True(new HashSet<AParameter> { parameter }.Contains(clone) && new HashSet<ASubmodule> { module }.Contains(moduleClone) && new HashSet<AStep> { step }.Contains(step.Clone()));
    }

    [Fact]
    public void SceneHousekeeping()
    {
        World.Start(1);
        GameObject player = GameObject.Find("Player");
        // The scene turns a deactivated Player back on within 0.1 s.
        player.SetActive(false);
        World.Run("wait 0.1");
        Assert.True(player.activeSelf);
        // The target's sound is not playing after the first hit but is after a second, and the two
        // hits leave two PointTarget objects.
        World.Run("click buttonStart", "wait 3", "hit 0 0", "wait 2.1");
        Transform target = GameObject.FindGameObjectWithTag("Target").transform;
        Assert.False(target.GetComponent<AudioSource>().isPlaying);
        World.Run("hit 0.1 0.1");
        Assert.True(target.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("PointTarget").Length);
        // The clear buttons remove every PointTarget and the remaining projectile.
        World.Run("click clearTargetReceiver");
        Assert.Empty(GameObject.FindGameObjectsWithTag("PointTarget"));
        Assert.Single(GameObject.FindGameObjectsWithTag("projectile"));
        World.Run("click clearArrow");
        Assert.Empty(GameObject.FindGameObjectsWithTag("projectile"));
        // Loading scene 0 destroys Player, and the old reference equals null through Unity's
        // overloaded ==.
        World.Run("scene 0");
        Assert.True(player == null && GameObject.Find("Player") == null);
        Assert.Equal(0, Engine.SceneIndex);
    }

    [Fact]
    public void SmallBehaviours()
    {
        World.Start(1);
        GameObject remover = new GameObject("Floor", typeof(RemoveArrowProjectile)), arrow = UnityEngine.Object.Instantiate(Scenes.ArrowPrefab), stick = new GameObject("Stick");
        // Both collisions happen in one frame; the arrow survives 0.06 s but is gone by 0.12 s,
        // while the plain object is left alone.
        Engine.Frame(() => { Engine.Collide(remover, arrow, Vector3.zero); Engine.Collide(remover, stick, Vector3.zero); });
        World.Run("wait 0.06");
        Assert.True(arrow != null);
        World.Run("wait 0.06");
        Assert.True(arrow == null && stick != null);

        GameObject popup = new GameObject("Popup", typeof(Animator)), panel = new GameObject("Panel"), animated = new GameObject("Animated", typeof(Animator));
        animated.transform.parent = panel.transform;
        // Entering these states destroys the popup, and the animated object with its parent panel,
        // by the next frame.
        new ExitStateScore().OnStateEnter(popup.GetComponent<Animator>(), default, 0);
        new DisappearExit().OnStateEnter(animated.GetComponent<Animator>(), default, 0);

        GameObject tracker = new GameObject("Tracker"), head = new GameObject("Head");
        head.transform.parent = tracker.transform;
        // A 90 degree yaw turns the head's forward to +x, so distance 2 puts it at local (2,0,0).
        head.transform.localRotation = Quaternion.Euler(0, 90, 0);
        tracker.AddComponent<TrackerBehaviour>().distance = 2;
        TextValueSlider label = new GameObject("Label", typeof(Text), typeof(Slider)).AddComponent<TextValueSlider>();
        label.slider = label.GetComponent<Slider>();
        label.slider.maxValue = 10;
        label.slider.value = 3;
        label.endOfText = " s";
        GameObject score = new GameObject("Score", typeof(Text), typeof(TextScoreBehaviour));
        // A negative score is shown in Variables.colorRed.
        score.BroadcastMessage("ChangeTextScore", -1);
        World.Run("wait 0.02");
        Assert.True(popup == null && panel == null && animated == null);
        World.Near(new Vector3(2, 0, 0), head.transform.localPosition);
        Assert.Equal("3 s", label.GetComponent<Text>().text);
        Assert.Equal(("-1", Variables.colorRed), (score.GetComponent<Text>().text, score.GetComponent<Text>().color));
    }

    [Fact]
    public void CommandLineAndFeatures()
    {
        World.Start();
        CommandLineArgs.Add("--Autostart");
        // Args holds the process arguments plus added ones without duplicates, and Contains
        // ignores case and the leading dashes.
        Assert.Equal(Environment.GetCommandLineArgs().Append("--Autostart").Distinct(), CommandLineArgs.Args);
        Assert.True(CommandLineArgs.Contains("AUTOSTART"));
        Assert.False(CommandLineArgs.Contains("gpv3"));
        List<QLMFeatures.QLMFeature> features = QLMFeatures.GetAllFeaturesList();
        // Fourteen distinct feature IDs, with the first and last checked by ID and name.
        Assert.Equal(14, features.Select(f => f.ID).Distinct().Count());
        Assert.Equal(("FeatureID_0_1", "Starter"), (features[0].ID, features[0].name));
        Assert.Equal(("FeatureID_3_32", "VOR"), (features[13].ID, features[13].name));
    }
}
