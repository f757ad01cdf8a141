using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ExtendedSecurityFootageWindow;

/// <summary>
/// Widens the surveillance timeline from 12 hours to a full day, shows more than today's
/// captures, and puts day navigation buttons on the window.
/// </summary>
/// <remarks>
/// The game rebuilds the timeline whenever it repopulates the window. When the mark count shows
/// a rebuild happened while an older day was open, this mod rebuilds for the day the player is
/// on, so the chosen day is put back.
/// </remarks>
internal static class SurveillanceTimeline
{
    /// <summary>
    /// Hours the timeline covers when showing a whole day.
    /// </summary>
    private const float FullDayCoverage = 24f;

    /// <summary>
    /// Returns the window to today and forgets what this mod recorded about it.
    /// </summary>
    internal static void Reset(SurveillanceApp app, SurveillanceState state)
    {
        // CapturesPerDay, the day buttons and the measured row survive a reset; only the day and
        // the rebuild tracking go back to their start values.
        state.DayOffset = 0;
        // Minus one makes KeepInStep stand down until an older day is rebuilt.
        state.OwnedEntries = -1;
        state.BaseTitle = null;
        state.TitleWritten = null;
        state.DayCaptures.Clear();
        state.MidnightAtRebuild = float.NaN;
        state.LoggedNativeComparison = false;
        state.LoggedNoCamera = false;
    }

    /// <summary>
    /// Clamps into 0..MaxDayOffset, so an out of range request lands on today or the oldest day
    /// instead of being refused.
    /// </summary>
    internal static void GoToDay(SurveillanceApp app, SurveillanceState state, int dayOffset)
    {
        if (dayOffset < 0)
        {
            dayOffset = 0;
        }

        int max = FootageDays.MaxDayOffset;
        if (dayOffset > max)
        {
            dayOffset = max;
        }

        // Choosing the day already shown costs nothing and leaves the game's timeline as it is.
        if (dayOffset == state.DayOffset)
        {
            return;
        }

        state.DayOffset = dayOffset;
        Rebuild(app, state, showNewestOfDay: true);
    }

    /// <summary>
    /// Same clamping as GoToDay, relative to the current day; stepping past either end stays at
    /// that end.
    /// </summary>
    internal static void StepDay(SurveillanceApp app, SurveillanceState state, int deltaDays)
    {
        int target = state.DayOffset + deltaDays;
        if (target < 0)
        {
            target = 0;
        }

        int max = FootageDays.MaxDayOffset;
        if (target > max)
        {
            target = max;
        }

        if (target == state.DayOffset)
        {
            return;
        }

        state.DayOffset = target;
        Rebuild(app, state, showNewestOfDay: true);
    }

    /// <summary>
    /// A different camera was selected, which rebuilds the timeline around the camera's own
    /// footage date, so anything this mod did is gone.
    /// </summary>
    internal static void OnCameraSelected(SurveillanceApp app, SurveillanceState state)
    {
        if (app == null || state == null)
        {
            return;
        }

        // Keep the chosen day across a camera change.
        if (state.DayOffset > 0)
        {
            // The game's rebuild replaced this mod's marks, so an older day has to be filled
            // again.
            Rebuild(app, state, showNewestOfDay: true);
        }
        else
        {
            // Today is left to the game, so nothing of this mod's needs keeping in step.
            state.OwnedEntries = -1;
            RefreshDayAvailability(app, state);
            LogTodayOnce(app, state);
            UpdateChrome(app, state);
        }
    }

    /// <summary>
    /// Counts the selected camera's captures by day.
    /// </summary>
    internal static void RefreshDayAvailability(SurveillanceApp app, SurveillanceState state)
    {
        int count = FootageDays.MaxDayOffset + 1;
        // The array is reused when its length still fits MaxDayOffset + 1 and reallocated
        // otherwise, so a changed maximum never indexes past the end.
        state.CapturesPerDay = state.CapturesPerDay != null && state.CapturesPerDay.Length == count
            ? state.CapturesPerDay
            : new int[count];
        // Cleared before the early returns, so with no camera or no midnight every day reads zero
        // rather than stale counts.
        Array.Clear(state.CapturesPerDay, 0, count);
        state.NamesKnown = false;

        Interactable camera = app.selectedCamera;
        if (camera == null || !FootageDays.TryGetMidnightToday(out float midnight))
        {
            return;
        }

        Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture> captures = camera.cap;
        if (captures == null)
        {
            return;
        }
        int total = captures.Count;
        for (int i = 0; i < total; i++)
        {
            SceneRecorder.SceneCapture capture = captures[i];
            if (capture == null)
            {
                continue;
            }

            int offset = FootageDays.DayOffsetOf(capture, midnight);
            // Captures dated in the future or further back than MaxDayOffset are left uncounted.
            if (offset >= 0 && offset < count)
            {
                state.CapturesPerDay[offset]++;
            }
        }

    }

    /// <summary>
    /// Logs, once per window and only where there is footage for today, both what the game
    /// loaded and what this mod found, for comparison.
    /// </summary>
    private static void LogTodayOnce(SurveillanceApp app, SurveillanceState state)
    {
        if (state.LoggedNativeComparison)
        {
            return;
        }

        Interactable camera = app.selectedCamera;
        if (camera == null || !FootageDays.TryGetMidnightToday(out float midnight))
        {
            return;
        }

        List<SceneRecorder.SceneCapture> today = CollectDay(camera, state, midnight);
        if (today.Count == 0)
        {
            return;
        }

        // Set only after finding footage for today, so a window with none keeps trying on later
        // calls.
        state.LoggedNativeComparison = true;

        FootageDays.LogUnitEvidence(today[today.Count - 1]);

        Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture> nativeList = app.loadedCaptures;
        // Minus one in the log means the game had no list at all, as distinct from an empty one.
        int nativeCount = nativeList != null ? nativeList.Count : -1;
        Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] TODAY: the game loaded {nativeCount} " +
            $"capture(s), this mod found {today.Count} " +
            $"(camera holds {CaptureCount(camera)} in total). These should agree.");
    }

    /// <summary>
    /// Refills the front list with the selected day's captures, clearing whatever the game put
    /// there first.
    /// </summary>
    /// <remarks>
    /// Clearing is required, not tidying up: if this mod only ever added, each navigation step
    /// would leave every earlier day's marks behind. The old list is emptied rather than
    /// replaced so the collection the game reads next is the one it was given.
    /// </remarks>
    internal static void Rebuild(SurveillanceApp app, SurveillanceState state, bool showNewestOfDay)
    {
        if (app == null || state == null)
        {
            return;
        }

        Interactable camera = app.selectedCamera;
        if (camera == null)
        {
            if (!state.LoggedNoCamera)
            {
                state.LoggedNoCamera = true;
                Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] No camera is selected yet, so the " +
                    "timeline stays empty until one is picked.");
            }

            // No camera, so there is nothing of this mod's to keep in step until one is picked.
            state.OwnedEntries = -1;
            return;
        }

        if (!FootageDays.TryGetMidnightToday(out float midnight))
        {
            return;
        }

        // Collected before anything is cleared, so the day is read from the camera, not from the
        // list about to be emptied.
        List<SceneRecorder.SceneCapture> captures = CollectDay(camera, state, midnight);
        // Recorded before the early returns below, so KeepInStep compares against the midnight
        // this collection used.
        state.MidnightAtRebuild = midnight;
        RefreshDayAvailability(app, state);
        ClearTimeline(app);

        // An older day shows all 24 hours.
        if (state.DayOffset > 0)
        {
            // The coverage the game set is kept, so today gets it back; this only widens it for
            // older days.
            if (float.IsNaN(state.GameCoverage)) state.GameCoverage = app.timelineCovers;
            app.timelineCovers = FullDayCoverage;
        }
        else if (!float.IsNaN(state.GameCoverage))
        {
            app.timelineCovers = state.GameCoverage;
            state.GameCoverage = float.NaN;
        }

        // 0 is today.
        app.dispayYesterday = state.DayOffset != 0;

        Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture> loaded = app.loadedCaptures;
        Il2CppSystem.Collections.Generic.List<CruncherTimelineEntry> spawned = app.spawnedTimelineEntries;
        // By this point ClearTimeline has already emptied whatever lists exist, so the timeline is
        // left empty.
        if (loaded == null || spawned == null)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] The surveillance app has no capture or " +
                "timeline list to fill. Leaving the timeline alone.");
            state.OwnedEntries = -1;
            return;
        }

        GameObject entryPrefab = app.timelineEntryPrefab;
        RectTransform parent = app.timelineRect;
        int spawnedCount = 0;

        for (int i = 0; i < captures.Count; i++)
        {
            SceneRecorder.SceneCapture capture = captures[i];

            // The front list every consumer reads.
            loaded.Add(capture);

            // One mark per capture, with no count cap and no age filter.
            CruncherTimelineEntry entry = SpawnEntry(app, entryPrefab, parent, capture);
            // A failed spawn still keeps its capture in loaded, so loaded can hold more items than
            // spawned.
            if (entry == null)
            {
                continue;
            }

            spawned.Add(entry);
            spawnedCount++;
        }

        state.DayCaptures.Clear();
        state.DayCaptures.AddRange(captures);

        // Whether any entry is ours, which is what the safeguard below checks. Today can
        // legitimately have none, and that must cost nothing.
        state.OwnedEntries = state.DayOffset > 0 ? spawnedCount : -1;

        // Rebuilds forced by KeepInStep pass false, so the capture the player was viewing is not
        // replaced.
        if (showNewestOfDay && captures.Count > 0)
        {
            // The list holds the whole day, so the newest is last.
            try
            {
                // Assumes camera.cap holds captures oldest first; CollectDay keeps that order.
                app.SetScene(captures[captures.Count - 1]);
            }
            catch (Exception e)
            {
                Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Showing the newest capture of " +
                    $"{FootageDays.LabelFor(state.DayOffset)} threw: {e.Message}");
            }
        }

        if (DebugConfig.VerboseLogging.Value)
        {
            Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] Timeline rebuilt for " +
                $"{FootageDays.LabelFor(state.DayOffset)}: {spawnedCount} mark(s) " +
                $"from {captures.Count} capture(s){DescribeSpread(captures)}");
        }
        else if (spawnedCount == 0 && state.DayOffset > 0)
        {
            Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] No footage for " +
                $"{FootageDays.LabelFor(state.DayOffset)} on this camera.");
        }

        UpdateChrome(app, state);
    }

    /// <summary>
    /// Keeps a rebuild in step with midnight, and notices when the game rebuilt behind this
    /// mod's back.
    /// </summary>
    /// <remarks>
    /// Midnight is what the days are counted from, so when it changes, the day shown has moved
    /// one further back. Otherwise a mark count that differs from this mod's means the game
    /// rebuilt the timeline.
    /// </remarks>
    internal static void KeepInStep(SurveillanceApp app, SurveillanceState state)
    {
        // Minus one means today or nothing of this mod's is showing, so there is nothing to keep
        // in step.
        if (state.OwnedEntries < 0)
        {
            return;
        }

        // Checked before the entry count below, which can match even after midnight passed.
        if (!float.IsNaN(state.MidnightAtRebuild)
            && FootageDays.TryGetMidnightToday(out float now)
            && Math.Abs(now - state.MidnightAtRebuild) > 0.5f)
        {
            Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] Midnight passed while an older day was " +
                $"open. Rebuilding for {FootageDays.LabelFor(state.DayOffset)}, " +
                $"which is now a day further back than it was.");
            Rebuild(app, state, showNewestOfDay: false);
            return;
        }

        Il2CppSystem.Collections.Generic.List<CruncherTimelineEntry> entries = app.spawnedTimelineEntries;
        // An equal count is taken as no game rebuild; a rebuild that produced exactly the same
        // number of marks goes unnoticed.
        if (entries == null || entries.Count == state.OwnedEntries)
        {
            return;
        }

        if (DebugConfig.VerboseLogging.Value)
        {
            Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] The game rebuilt the timeline " +
                $"({entries.Count} marks against this mod's {state.OwnedEntries}). " +
                $"Putting {FootageDays.LabelFor(state.DayOffset)} back.");
        }
        Rebuild(app, state, showNewestOfDay: false);
    }

    /// <summary>
    /// Builds the day navigation buttons if needed and writes the day into the title.
    /// </summary>
    internal static void UpdateChrome(SurveillanceApp app, SurveillanceState state)
    {
        DayButtonRow.Build(app, state);
        DayButtonRow.UpdateLabels(state);
        if (TimelineConfig.ShowDayInTitle.Value)
        {
            UpdateTitle(app, state);
        }
    }

    private static void UpdateTitle(SurveillanceApp app, SurveillanceState state)
    {
        TextMeshProUGUI title = app.titleText;
        if (title == null)
        {
            return;
        }

        string current = ReadLabel(title);
        if (current == null)
        {
            return;
        }
        // A title that differs from the last one this mod wrote must be the game's own, so it
        // becomes the new base; otherwise the suffix would pile up, for example "Cam - Mon - Mon".
        if (current != state.TitleWritten)
        {
            state.BaseTitle = current;
        }

        string suffix = FootageDays.WeekdayShort(state.DayOffset);
        // With an empty base only the weekday is shown, with no leading separator.
        string wanted = string.IsNullOrEmpty(state.BaseTitle)
            ? suffix
            : state.BaseTitle + " - " + suffix;

        // Write only on change.
        if (wanted == current)
        {
            return;
        }

        // TitleWritten changes only after a successful write, so a failed write leaves the next
        // call treating the current title as the game's.
        if (SetLabel(title, wanted))
        {
            state.TitleWritten = wanted;
        }
    }

    /*
     * Labels.
     *
     * The game objects are read through Il2Cpp proxies, so a failed read or write is caught
     * rather than trusted.
     */
    #region Labels

    private static string ReadLabel(TextMeshProUGUI label)
    {
        try
        {
            return label.text;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static bool SetLabel(TextMeshProUGUI label, string text)
    {
        if (label == null)
        {
            return false;
        }

        // Skipping an unchanged write avoids making TextMeshPro rebuild its mesh for nothing.
        if (ReadLabel(label) == text)
        {
            return true;
        }

        try
        {
            label.text = text;
            return true;
        }
        catch (Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Writing a label failed: {e.Message}");
            return false;
        }
    }

    #endregion Labels

    // A day is the camera's captures whose date falls on the chosen day offset, regardless of
    // time of day.
    private static List<SceneRecorder.SceneCapture> CollectDay(Interactable camera,
        SurveillanceState state, float midnight)
    {
        List<SceneRecorder.SceneCapture> day = new();
        Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture> captures = camera.cap;
        if (captures == null)
        {
            return day;
        }

        int total = captures.Count;
        for (int i = 0; i < total; i++)
        {
            SceneRecorder.SceneCapture capture = captures[i];
            if (capture == null)
            {
                continue;
            }
            // Captures are kept in camera order, so the newest capture is last only if the camera
            // stores them oldest first.
            if (FootageDays.DayOffsetOf(capture, midnight) != state.DayOffset)
            {
                continue;
            }

            day.Add(capture);
        }

        return day;
    }

    private static CruncherTimelineEntry SpawnEntry(SurveillanceApp app, GameObject prefab,
        RectTransform parent, SceneRecorder.SceneCapture capture)
    {
        if (prefab == null || parent == null)
        {
            return null;
        }

        try
        {
            UnityEngine.Object spawned = UnityEngine.Object.Instantiate(prefab);
            // Instantiate returns the base Object proxy, so it has to be cast back to a GameObject
            // through Il2Cpp.
            GameObject entryObject = spawned != null ? spawned.TryCast<GameObject>() : null;
            if (entryObject == null)
            {
                return null;
            }

            // Passing false keeps the prefab's local layout rather than preserving its world
            // position under the new parent.
            entryObject.transform.SetParent(parent, false);
            entryObject.SetActive(true);

            CruncherTimelineEntry entry = entryObject.GetComponent<CruncherTimelineEntry>();
            if (entry == null)
            {
                // A clone without the component would otherwise be left orphaned in the scene.
                UnityEngine.Object.Destroy(entryObject);
                return null;
            }

            entry.Setup(app, capture);
            // When this is off, placement is left to whatever Setup does.
            if (TimelineConfig.PlaceEntriesManually.Value)
            {
                Place(entry, parent, capture);
            }
            return entry;
        }
        catch (Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Could not add a timeline mark: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// Anchors the entry at the capture's fraction of the day.
    /// </summary>
    /// <remarks>
    /// Setting both anchors and the pivot to the same point pins it exactly.
    /// </remarks>
    private static void Place(CruncherTimelineEntry entry, RectTransform parent,
        SceneRecorder.SceneCapture capture)
    {
        RectTransform rect = entry.gameObject.GetComponent<RectTransform>();
        if (rect == null)
        {
            return;
        }

        // Clock hours over 24, so a capture at 18.0 sits at 0.75 of the width; values outside
        // 0..24 are clamped to the ends.
        float fraction = capture.GetDecimalClock() / FullDayCoverage;
        if (fraction < 0f) fraction = 0f;
        if (fraction > 1f) fraction = 1f;

        rect.anchorMin = new Vector2(fraction, 0f);
        rect.anchorMax = new Vector2(fraction, 1f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = Vector2.zero;
    }

    private static void ClearTimeline(SurveillanceApp app)
    {
        Il2CppSystem.Collections.Generic.List<CruncherTimelineEntry> entries = app.spawnedTimelineEntries;
        if (entries != null)
        {
            int total = entries.Count;
            for (int i = 0; i < total; i++)
            {
                CruncherTimelineEntry entry = entries[i];
                if (entry == null)
                {
                    continue;
                }

                GameObject entryObject = entry.gameObject;
                if (entryObject != null)
                {
                    // Destroy is deferred to the end of the frame, but the list is cleared at once
                    // so the refill starts from empty.
                    UnityEngine.Object.Destroy(entryObject);
                }
            }

            entries.Clear();
        }

        // The captures go too, so the refill starts from an empty list.
        Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture> loaded = app.loadedCaptures;
        if (loaded != null)
        {
            loaded.Clear();
        }
    }

    private static int CaptureCount(Interactable camera)
    {
        Il2CppSystem.Collections.Generic.List<SceneRecorder.SceneCapture> captures = camera.cap;
        return captures != null ? captures.Count : 0;
    }

    private static string DescribeSpread(List<SceneRecorder.SceneCapture> captures)
    {
        if (captures.Count == 0)
        {
            return string.Empty;
        }

        float first = captures[0].GetDecimalClock();
        float last = captures[captures.Count - 1].GetDecimalClock();
        return $", clock {first:0.##} to {last:0.##}";
    }
}
