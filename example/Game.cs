// The host's commands: what a person does to the running game (wait, look, press, click, slide, shoot, plug
// devices in and out), each input delivered during one frame of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using I2.Loc;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR;
using Valve.VR.InteractionSystem;

/// <summary>
/// Turns text commands into the actions a player takes on the running game and reports the results
/// as text. Start clears the engine and devices, connects the headset and both controllers, and
/// loads a scene. Run splits a line into words, chooses a case from the first word, and returns
/// what to print. Most actions run inside a single Engine.Frame call, so scripts react to them
/// within that frame. Widget commands go through Use, which finds the widget by name and refuses
/// one that is not interactable. Status and Show read the scene back as text.
/// </summary>
public static class Game
{
    /// <summary>
    /// Run's switch decides what is accepted; this string is only help text, shown at startup and
    /// in the unknown-command reply.
    /// </summary>
    public const string Commands = "wait SECONDS | show | press NAME | axis NAME VALUE | click NAME | toggle NAME on|off | slide NAME VALUE | select NAME INDEX"
        + " | hit X Y | controller left|right on|off | tracker SERIAL on|off | language NAME | scene N";

    /// <summary>An empty world with the headset and both controllers connected, then the given scene and its first frame, as it is first shown.</summary>
    public static void Start(int scene = 0)
    {
        // The world is cleared before devices are added, so the scene loaded below starts with the
        // headset and both controllers already connected.
        Engine.Reset();
        VRDevices.Clear();
        LocalizationManager.CurrentLanguage = "English";
        VRDevices.Add(ETrackedDeviceClass.HMD, "LHR-HMD", "generic_hmd", "product 1 rev 1.0.0 lot 2020/01/01 0");
        VRDevices.Add(ETrackedDeviceClass.Controller, "LHR-LEFT", "vr_controller_vive_1_5", "product 2 rev 1.0.0 lot 2020/01/01 0", SteamVR_Input_Sources.LeftHand);
        VRDevices.Add(ETrackedDeviceClass.Controller, "LHR-RIGHT", "vr_controller_vive_1_5", "product 2 rev 1.0.0 lot 2020/01/01 0", SteamVR_Input_Sources.RightHand);
        // Assigned before LoadScene so that the load builds the scene through Scenes.Build.
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Runs one command and returns what it prints ("" for none).</summary>
    public static string Run(string line)
    {
        // A word is either a quoted run with its quotes trimmed or a run of non-space characters.
        // For example, click "Start Button" gives [click, Start Button], and "" gives an empty
        // word.
        string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        if (words.Length == 0) return "";
        try
        {
            switch (words[0])
            {
                // Advances the engine by that many seconds and then reports the status, so the
                // time that passed is visible.
                case "wait": Engine.Run(Number(words[1])); return Status();
                case "show": return Show();
                case "press": Engine.Press(words[1]); return "";
                // The axis is held for exactly one frame and then set back to 0. So axis
                // Horizontal 1 acts as a one-frame push, not a held stick.
                case "axis":
                    Engine.SetAxis(words[1], Number(words[2]));
                    Engine.Frame();
                    Engine.SetAxis(words[1], 0);
                    return "";
                case "click": return Use<Button>(words[1], button => button.onClick.Invoke());
                case "toggle":
                    bool isOn = OnOff(words[2]);
                    // Toggle.isOn raises onValueChanged only when the value differs, so toggling
                    // to the current state triggers no listener.
                    return Use<Toggle>(words[1], toggle => toggle.isOn = isOn);
                case "slide":
                    float value = Number(words[2]);
                    // The slider clamps the value to its range and rounds it when it is set to
                    // whole numbers. So slide X 5 on a 0..1 slider gives 1.
                    return Use<Slider>(words[1], slider => slider.value = value);
                case "select":
                    int index = int.Parse(words[2]);
                    // An index outside 0..options-1 of a dropdown listed in DropdownOptions
                    // becomes bad arguments. A dropdown not in that table takes any index.
                    if (Scenes.DropdownOptions.TryGetValue(words[1], out int options) && (index < 0 || index >= options)) throw new FormatException();
                    return Use<DropdownBlock>(words[1], dropdown => dropdown.SetSelectedIndex(index));
                case "hit": return Hit(Number(words[1]), Number(words[2]));
                case "controller":
                    // Only the words left and right are accepted. The connection changes inside a
                    // frame, so scripts see the controller appear or vanish during that frame.
                    SteamVR_Input_Sources hand = words[1] == "left" ? SteamVR_Input_Sources.LeftHand
                        : words[1] == "right" ? SteamVR_Input_Sources.RightHand : throw new FormatException();
                    bool connected = OnOff(words[2]);
                    TrackedDevice controller = VRDevices.All.First(d => d.deviceClass == ETrackedDeviceClass.Controller && d.hand == hand);
                    Engine.Frame(() => VRDevices.SetConnected(controller, connected));
                    return "";
                case "tracker":
                    bool tracked = OnOff(words[2]);
                    // The serial is looked up before the frame. An unknown serial with on
                    // registers a new generic tracker inside the frame, and an unknown serial with
                    // off does nothing.
                    TrackedDevice tracker = VRDevices.All.FirstOrDefault(d => d.serialNumber == words[1]);
                    Engine.Frame(() =>
                    {
                        if (tracker != null) VRDevices.SetConnected(tracker, tracked);
                        else if (tracked) VRDevices.Add(ETrackedDeviceClass.GenericTracker, words[1], "{htc}vr_tracker_vive_1_0", "product 129 rev 1.5.0 lot 2000/0/0 0");
                    });
                    return "";
                // The language is set at once, with no frame run.
                case "language": LocalizationManager.CurrentLanguage = words[1]; return "";
                case "scene":
                    int scene = int.Parse(words[1]);
                    // The load runs inside a frame, so the Status that follows already shows the
                    // new scene index.
                    Engine.Frame(() => SceneManager.LoadScene(scene));
                    return Status();
                default: return "unknown command: " + words[0] + " (commands: " + Commands + ")";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            // A missing word, such as words[1] past the end, or an argument that does not parse
            // ends here. Any other exception propagates to the caller.
            return "bad arguments: " + line;
        }
    }

    /// <summary>
    /// Uses the invariant culture, so 0.5 reads as one half whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Anything other than exactly on or off throws FormatException, which Run reports as bad
    /// arguments.
    /// </summary>
    static bool OnOff(string word) => word == "on" ? true : word == "off" ? false : throw new FormatException();

    /// <summary>Acts on a shown widget during one frame; a widget that is not interactable refuses.</summary>
    static string Use<T>(string name, Action<T> action) where T : Component
    {
        GameObject go = GameObject.Find(name);
        T widget = go == null ? null : go.GetComponent<T>();
        // A missing object and an object without a T component both end here.
        if (widget is null) return $"no {typeof(T).Name} shown named {name}";
        // Only Selectable widgets can refuse. DropdownBlock is a plain MonoBehaviour, so it is
        // never refused.
        if (widget is Selectable selectable && !selectable.interactable) return name + " is not interactable";
        Engine.Frame(() => action(widget));
        return "";
    }

    /// <summary>A released arrow hits the oldest target that can be hit, at X, Y target diameters from its centre, and sticks in it.</summary>
    static string Hit(float x, float y)
    {
        if (Time.timeScale == 0) return "time is stopped: no arrow flies";
        // The first Target-tagged object whose mesh collider is enabled and whose world x scale is
        // above 0.
        GameObject target = GameObject.FindGameObjectsWithTag("Target").FirstOrDefault(t => t.GetComponent<MeshCollider>().enabled && t.transform.lossyScale.x > 0);
        if (target == null) return "no target to hit";
        Transform body = target.transform.parent;
        SphereCollider sphere = body.GetComponent<SphereCollider>();
        // Offsets are measured in diameters in the body's local space: centre + (x, y, 0) × 2 ×
        // radius. With radius 0.5, hit 0.25 0 gives centre + (0.25, 0, 0), a quarter diameter to
        // the right. TransformPoint then applies the body's position, rotation and scale.
        Vector3 point = body.TransformPoint(sphere.center + new Vector3(x, y, 0) * (sphere.radius * 2));
        Engine.Frame(() =>
        {
            // The arrow is created already released and fixed and is parented to the target so
            // that it moves with it. The collision is then raised at the hit point as if the arrow
            // had flown there.
            GameObject arrow = UnityEngine.Object.Instantiate(Scenes.ArrowPrefab);
            arrow.transform.position = point;
            arrow.GetComponent<Arrow>().isReleased = arrow.GetComponent<Arrow>().isFixed = true;
            arrow.transform.parent = target.transform;
            Engine.Collide(target, arrow, point);
        });
        return "";
    }

    /// <summary>Time, scene, level, whether the game is started, and the spawned targets.</summary>
    public static string Status()
    {
        // Null when no GameUISolviraManager object is found; started then prints "-".
        GameUISolviraManager game = GameObject.Find("GameUISolviraManager")?.GetComponent<GameUISolviraManager>();
        int spawned = Engine.SceneObjects.Count(o => o.GetComponent<SpawnerTarget>()?.isSpawned == true);
        // For example: t=1.50s scene=0 level=1 started=False targets=0, with " paused" added when
        // the time scale is 0 and " quit" added after a quit.
        return $"t={Time.time:F2}s scene={Engine.SceneIndex} level={Variables.currentLevel} started={(game ? game.GameStarted.ToString() : "-")} targets={spawned}"
            + (Time.timeScale == 0 ? " paused" : "") + (Engine.HasQuit ? " quit" : "");
    }

    /// <summary>What a person would see: texts, toggles, sliders, images, the environment, targets, landmarks and hands.</summary>
    public static string Show()
    {
        List<string> lines = new List<string> { Status() };
        // Only objects active in the hierarchy are listed here. One object can add several lines,
        // one for each kind of component it has.
        foreach (GameObject o in Engine.SceneObjects.Where(o => o.activeInHierarchy))
        {
            // The suffix is added only for a Selectable that is not interactable.
            string state = o.GetComponent<Selectable>() is Selectable s && !s.interactable ? " (not interactable)" : "";
            if (o.GetComponent<Text>() is Text text) lines.Add($"text {o.name}: \"{text.text}\" {text.color}");
            if (o.GetComponent<Toggle>() is Toggle toggle) lines.Add($"toggle {o.name}: {(toggle.isOn ? "on" : "off")}{state}");
            if (o.GetComponent<Slider>() is Slider slider) lines.Add($"slider {o.name}: {slider.value.ToString(CultureInfo.InvariantCulture)}{state}");
            if (o.GetComponent<Image>() is Image image) lines.Add($"image {o.name}: fill {image.fillAmount:F2}{(image.sprite ? " sprite " + image.sprite.name : "")}{(image.enabled ? "" : " (disabled)")}");
            if (o.GetComponent<RawImage>() is RawImage raw) lines.Add($"rawimage {o.name}: alpha {raw.color.a:F2}");
            // Listed only when the name starts with "env" and the parent has an
            // EnvironmentManager.
            if (o.name.StartsWith("env") && o.transform.parent?.GetComponent<EnvironmentManager>()) lines.Add("environment: " + o.name);
            if (o.CompareTag("BlockView")) lines.Add($"blockview alpha: {o.GetComponent<Renderer>().material.color.a:F2}");
            if (o.GetComponent<SpawnerTarget>() is SpawnerTarget spawner && spawner.isSpawned)
            {
                // Position and scale are read from the parent of the first ScoreTarget under the
                // spawner, not from the spawner itself.
                Transform model = spawner.GetComponentsInChildren<ScoreTarget>().First().transform.parent;
                lines.Add($"target {o.name}: position {model.position} scale {model.lossyScale}");
            }
            if (o.CompareTag("PointTarget")) lines.Add($"landmark: anchor {o.GetComponent<RectTransform>().anchorMin}");
            if (o.GetComponent<Arrow>() is Arrow arrow && arrow.isReleased) lines.Add($"arrow: position {o.transform.position}");
        }
        // Unlike the loop above, this loop also covers inactive objects, so hidden hands are
        // listed with "(hidden)" after all other lines.
        foreach (Hand hand in Engine.SceneObjects.Select(o => o.GetComponent<Hand>()).Where(h => !(h is null)))
            lines.Add($"hand {hand.name}{(hand.gameObject.activeInHierarchy ? "" : " (hidden)")}: {string.Join(", ", hand.AttachedObjects.Select(a => a.name))}");
        return string.Join(Environment.NewLine, lines);
    }
}
