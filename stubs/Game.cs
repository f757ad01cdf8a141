// Plain stand-in for the game's own types, as its interop assembly shows them: the surveillance
// app's window, the in-game computer's clickable parts, the camera with its captures, the session's
// clock and the retention settings. The methods the plugin patches are kept from inlining, so the
// patches always run.
using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using CaptureList = Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture>;

public class SurveillanceApp : Component
{
    public Interactable selectedCamera;
    public CaptureList loadedCaptures;
    public Il2CppSystem.Collections.Generic.List<CruncherTimelineEntry> spawnedTimelineEntries;
    public float timelineCovers;
    public bool dispayYesterday;
    public GameObject timelineEntryPrefab;
    public RectTransform timelineRect;
    public TextMeshProUGUI titleText;
    public ComputerOSUIComponent todayButton;
    public ComputerOSUIComponent yesterdayButton;

    /// <summary>[host] The capture on screen, as SetScene left it.</summary>
    public SceneRecorder.SceneCapture shownCapture;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSetup() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCamera(Interactable camera) => selectedCamera = camera;

    /// <summary>The game's own switch between today and yesterday.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TodayButton() => dispayYesterday = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void YesterdayButton() => dispayYesterday = true;

    public void SetScene(SceneRecorder.SceneCapture capture) => shownCapture = capture;
}

/// <summary>A clickable part of the in-game computer.</summary>
public class ComputerOSUIComponent : Component
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLeftClick() { }
}

public class CitizenBehaviour : Component
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }
}

/// <summary>One mark on the surveillance timeline.</summary>
public class CruncherTimelineEntry : Component
{
    /// <summary>[host] The capture the mark stands for.</summary>
    public SceneRecorder.SceneCapture capture;

    public void Setup(SurveillanceApp app, SceneRecorder.SceneCapture capture) => this.capture = capture;
}

public class GameplayControls
{
    public static GameplayControls Instance;

    public float cameraCaptureMaxTime;
    public int cameraCaptureMemory;
}

public class SessionData
{
    public enum WeekDay { monday, tuesday, wednesday, thursday, friday, saturday, sunday }

    public static SessionData Instance;

    /// <summary>Hours since the game's start, a Monday midnight.</summary>
    public float gameTime;

    /// <summary>Hours since this day's midnight.</summary>
    public float decimalClock => SceneRecorder.HoursSinceMidnight(gameTime);

    public WeekDay day => (WeekDay)((int)Math.Floor(gameTime / 24f) % 7);
}

/// <summary>A security camera.</summary>
public class Interactable
{
    /// <summary>The camera's captures, oldest first.</summary>
    public CaptureList cap = new();
}

public class SceneRecorder
{
    internal static float HoursSinceMidnight(float time) => time - (float)Math.Floor(time / 24f) * 24f;

    public class SceneCapture
    {
        /// <summary>Game time in hours.</summary>
        public float t;

        public float GetDecimalClock() => HoursSinceMidnight(t);
    }
}
