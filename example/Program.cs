// The host's part, which BepInEx and the game do in play: loads the plugin as the loader does,
// builds one surveillance window as the game holds it, turns each typed command into the game's own
// call and prints the window as a player would read it.
using System;
using System.Globalization;
using System.Linq;
using ExtendedSecurityFootageWindow;
using TMPro;
using UnityEngine;

// The invariant culture makes Describe print numbers with a point, such as 0.155, whatever the
// machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// Loaded once, before any window is built, so every game call the commands make is already
// patched.
new Plugin().Load();
var window = new Window();
string line;
// Reads until the input ends; a blank line is skipped, and any other line is echoed after "> " and
// answered with the window's state or with the usage line.
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line.Trim());
    Console.WriteLine(window.Run(line) ? window.Describe()
        : $"Not understood: {line.Trim()}. Commands: time H, capture H [H ...], open, camera, click N (a button), today, yesterday, frames N, close");
}

/// <summary>One surveillance window with its camera, in a session of the game.</summary>
public class Window
{
    public readonly SurveillanceApp App;
    public readonly Transform Panel;
    /// <summary>
    /// The one camera that "camera" selects; "capture" appends to its list.
    /// </summary>
    public readonly Interactable Camera = new();
    /// <summary>
    /// "frames" ticks this citizen's Update before the app's, as the game would each frame.
    /// </summary>
    public readonly CitizenBehaviour Citizen = new GameObject("Citizen").AddComponent<CitizenBehaviour>();

    public Window()
    {
        // Each Window replaces the static session and retention settings, so it starts at game
        // time 0 with 24 hours and 48 captures kept, and any earlier Window now reads these too.
        SessionData.Instance = new SessionData();
        GameplayControls.Instance = new GameplayControls { cameraCaptureMaxTime = 24f, cameraCaptureMemory = 48 };
        var font = new TMP_FontAsset { name = "Computer Font" };

        App = new GameObject("SurveillanceApp").AddComponent<SurveillanceApp>();
        App.titleText = Label(App.transform, "Camera 1", font);
        // The two buttons as the game lays them out, each placed by its top left corner, yesterday above today.
        Panel = UiObject("DayButtons", App.transform);
        // Created in this order, yesterday is the panel's child 0 and today child 1; with tops 0.3
        // and 0.245 and heights of 0.045, a gap of 0.01 lies between them.
        App.yesterdayButton = Button("YESTERDAY", 0.3f, font);
        App.todayButton = Button("TODAY", 0.245f, font);
        App.timelineRect = UiObject("Timeline", App.transform);
        // Without a parent, the prefab stays out of the window's tree and isn't counted as a panel
        // child.
        App.timelineEntryPrefab = UiObject("TimelineEntry", null).gameObject;
        App.timelineEntryPrefab.AddComponent<CruncherTimelineEntry>();
        App.loadedCaptures = new();
        App.spawnedTimelineEntries = new();
    }

    /// <summary>Makes one command the game's own call; false for a command it doesn't know.</summary>
    public bool Run(string command)
    {
        // A command needs at least one word, which the caller ensures by skipping blank lines.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        // One bad number rejects the whole command: "capture 6 x" adds nothing and returns false.
        if (numbers.Any(float.IsNaN)) return false;
        switch (words[0])
        {
            // Hours since Monday midnight: 60 is Wednesday 12:00, since 60 / 24 = 2.5.
            case "time" when numbers.Length == 1: SessionData.Instance.gameTime = numbers[0]; return true;
            case "capture" when numbers.Length > 0:
                // Appended in the order typed; the camera's list is read as oldest first, so times
                // go in rising.
                foreach (float t in numbers) Camera.cap.Add(new SceneRecorder.SceneCapture { t = t });
                return true;
            case "open": App.OnSetup(); return true;
            case "camera": App.SetCamera(Camera); return true;
            case "close": App.OnDestroy(); return true;
            // The index is checked against the panel's buttons; a fraction such as 0.5 passes and
            // truncates to 0.
            case "click" when numbers.Length == 1 && numbers[0] >= 0 && numbers[0] < Panel.childCount:
                Panel.GetChild((int)numbers[0]).gameObject.GetComponent<ComputerOSUIComponent>().OnLeftClick();
                return true;
            case "today": App.TodayButton(); return true;
            case "yesterday": App.YesterdayButton(); return true;
            case "frames" when numbers.Length == 1:
                // Each pass is one frame of one second, so "frames 5" advances 5 seconds, and
                // "frames 2.5" runs three passes.
                for (int i = 0; i < numbers[0]; i++)
                {
                    Time.unscaledTime += 1f;
                    Citizen.Update();
                    App.Update();
                }
                return true;
            default: return false;
        }
    }

    /// <summary>
    /// The window as a player reads it: the title, each panel button with its label, style,
    /// position, size and whether it is hidden, then the timeline marks and the app's day state.
    /// </summary>
    public string Describe()
    {
        var text = new System.Text.StringBuilder();
        text.AppendLine($"  title: {App.titleText.text}");
        for (int i = 0; i < Panel.childCount; i++)
        {
            var rect = (RectTransform)Panel.GetChild(i);
            var label = rect.gameObject.GetComponentInChildren<TextMeshProUGUI>();
            text.AppendLine($"  button {i} {rect.name}: {label.text} [{label.fontStyle}] at ({rect.anchoredPosition.x:0.####}, " +
                $"{rect.anchoredPosition.y:0.####}) size {rect.sizeDelta.x:0.####} x {rect.sizeDelta.y:0.####}" +
                (rect.gameObject.activeSelf ? "" : " (hidden)"));
        }
        text.AppendLine($"  timeline: {App.spawnedTimelineEntries.Count} mark(s)" + string.Concat(App.spawnedTimelineEntries.Select(entry =>
        {
            var rect = entry.gameObject.GetComponent<RectTransform>();
            // A new RectTransform has zero anchors, so the anchor is printed only for a mark whose
            // anchors were set.
            return $" t={entry.capture.t}" + (rect.anchorMax.y > 0f ? $" (anchored at {rect.anchorMin.x:0.###} of the width)" : "");
        })));
        text.AppendLine($"  timelineCovers={App.timelineCovers} dispayYesterday={App.dispayYesterday} " +
            $"shown={(App.shownCapture == null ? "none" : "capture at t=" + App.shownCapture.t)}");
        text.Append($"  retention: cameraCaptureMaxTime={GameplayControls.Instance.cameraCaptureMaxTime} " +
            $"cameraCaptureMemory={GameplayControls.Instance.cameraCaptureMemory}");
        return text.ToString();
    }

    /// <summary>
    /// Parented to the panel, so each button's child index follows the order of these calls.
    /// </summary>
    private ComputerOSUIComponent Button(string text, float top, TMP_FontAsset font)
    {
        var rect = UiObject(text, Panel);
        rect.anchoredPosition = new Vector2(0.05f, top);
        rect.sizeDelta = new Vector2(0.2f, 0.045f);
        Label(rect, text, font);
        return rect.gameObject.AddComponent<ComputerOSUIComponent>();
    }

    private static RectTransform UiObject(string name, Transform parent)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        // With a null parent the object stays a root of its own.
        rect.SetParent(parent, false);
        return rect;
    }

    private static TextMeshProUGUI Label(Transform parent, string text, TMP_FontAsset font)
    {
        // The label sits on a child named "Label", where GetComponentInChildren finds it later.
        var label = UiObject("Label", parent).gameObject.AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.font = font;
        label.fontSize = 18f;
        return label;
    }
}
