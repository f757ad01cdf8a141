/*
 * Drives the plugin only through the host Window's game calls and checks what a player or the log
 * would see: the settings file, the retention values, the day buttons, their labels and styles,
 * the timeline marks, the title and what closing the window leaves. Each test gets a fresh Window
 * and session from PluginTest, whose Dispose puts back every setting changed with Set. Day
 * arithmetic in the tests takes game time as hours since Monday midnight, so "time 60" is
 * Wednesday 12:00 and a capture at 30 is Tuesday 06:00.
 */
using System;
using System.IO;
using System.Linq;
using ExtendedSecurityFootageWindow;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of shared/jobs.md, through the patched game calls.</summary>
public class JobTests : PluginTest
{
    [Fact]
    public void Load_binds_the_settings_file_and_applies_the_patches()
    {
        // Load wrote every bound setting with its default, except VerboseLogging, which
        // PluginTest's static constructor put in the file before the plugin loaded.
        string file = File.ReadAllText(ConfigPath);
        foreach (string line in new[] { "[Retention]", "Enabled = true", "DaysOfFootage = 3", "MaxCapturesPerCamera = 0",
                     "[Timeline]", "DaySelector = true", "ShowDayInTitle = true", "PlaceEntriesManually = false", "[Debug]",
                     "## How many days of footage a camera keeps, counting today." })
            Assert.Contains(line, file);
        // Edited in the file before the start, so read from it.
        Assert.Contains("VerboseLogging = true", file);
        Assert.True(DebugConfig.VerboseLogging.Value);
        Assert.Contains("Loaded. enabled=True days=3 maxCaptures=0 daySelector=True", Log.ToString());

        // With the day selector on and three days kept, opening the window adds one button to the
        // host's two.
        W.App.OnSetup();
        Assert.Equal(3, W.Panel.childCount);
    }

    [Fact]
    public void Retention_scales_by_days_kept_rechecks_every_5_seconds_and_gives_up_after_20_reverts()
    {
        GameplayControls controls = GameplayControls.Instance;
        // The retention check runs on the citizen's Update, so a tick advances the unscaled clock
        // and then gives the plugin that chance; Revert writes back the values the host's Window
        // starts with.
        void Tick(float seconds) { Time.unscaledTime += seconds; W.Citizen.Update(); }
        void Revert() { controls.cameraCaptureMaxTime = 24f; controls.cameraCaptureMemory = 48; }

        Tick(5f);
        // Three days kept scale both values: 24 hours × 3 = 72, and 48 captures × 3 = 144, since
        // MaxCapturesPerCamera 0 leaves the count scaled.
        Assert.Equal((72f, 144), (controls.cameraCaptureMaxTime, controls.cameraCaptureMemory));
        Revert();
        // One second after a revert is not yet a recheck, so the game's 24 stays until five
        // seconds have passed.
        Tick(1f);
        Assert.Equal(24f, controls.cameraCaptureMaxTime);
        Tick(5f);
        Assert.Equal(72f, controls.cameraCaptureMaxTime);

        // Turning retention off puts the game's own 24 hours and 48 captures back at the next
        // check.
        Set(RetentionConfig.Enabled, false);
        Tick(5f);
        Assert.Equal((24f, 48), (controls.cameraCaptureMaxTime, controls.cameraCaptureMemory));
        RetentionConfig.Enabled.Value = true;
        // A nonzero MaxCapturesPerCamera replaces the scaled count: 500 rather than 144, while the
        // hours stay at 72.
        Set(RetentionConfig.MaxCapturesPerCamera, 500);
        Tick(5f);
        Assert.Equal((72f, 500), (controls.cameraCaptureMaxTime, controls.cameraCaptureMemory));
        Tick(5f);
        // Reverts the game makes now and then, each write kept until the next check, never run out.
        for (int i = 0; i < 25; i++) { Revert(); Tick(5f); Tick(5f); }
        Assert.Equal(500, controls.cameraCaptureMemory);

        int writes = 0;
        string log = LogOf(() =>
        {
            for (int i = 0; i < 25; i++)
            {
                Revert();
                Tick(5f);
                if (controls.cameraCaptureMemory == 500) writes++;
            }
        });
        // With a revert before every check, only the first 20 are written again; the next five are
        // not, and the giving up is logged.
        Assert.Equal(20, writes);
        Assert.Contains("Gave up writing the retention window after 20 attempts", log);
    }

    [Fact]
    public void Setup_packs_one_button_per_day_into_the_two_buttons_space()
    {
        Do("time 60", "open");

        Assert.Equal(3, W.Panel.childCount);
        Assert.Equal("ESFW_DayButton_2", W.Panel.GetChild(2).name);
        // Two columns of 0.095 and a gap of 0.01 in the 0.2 wide space: oldest top left, today last.
        Assert.Equal((0.05, 0.3), At(2));
        // The second column starts at 0.05 + 0.095 + 0.01 = 0.155; the rows keep the tops of the
        // app's two buttons, 0.3 and 0.245.
        Assert.Equal((0.155, 0.3), At(0));
        Assert.Equal((0.05, 0.245), At(1));
        var size = ((RectTransform)W.Panel.GetChild(1)).sizeDelta;
        Assert.Equal((0.095, 0.045), (Math.Round(size.x, 4), Math.Round(size.y, 4)));
        // Each label shrinks to fit, never above the 18 the host gave it, and stays on one line.
        Assert.All(Enumerable.Range(0, 3).Select(Label), label =>
            Assert.True(label.enableAutoSizing && label.fontSizeMax == 18f && !label.enableWordWrapping));
    }

    [Fact]
    public void Camera_counts_captures_per_day_and_keeps_an_older_day_chosen()
    {
        string[] Labels() => Enumerable.Range(0, 3).Select(i => Label(i).text).ToArray();
        Do("time 60", "capture 30", "open", "camera");
        // Child 0 is yesterday (Tuesday, with the capture at 30), child 1 today and child 2 two
        // days ago; a day without captures reads "---".
        Assert.Equal(new[] { "TUE", "---", "---" }, Labels());
        // Today's first capture, recorded while the window is open, names today on the next frame.
        Do("capture 55");
        W.App.Update();
        Assert.Equal(new[] { "TUE", "WED", "---" }, Labels());

        // Choosing yesterday and then another camera keeps yesterday: only its Tuesday capture at
        // 35 is loaded and button 0 stays marked.
        Do("click 0");
        var other = new Interactable();
        other.cap.Add(new SceneRecorder.SceneCapture { t = 35f });
        W.App.SetCamera(other);

        Assert.Equal(35f, W.App.loadedCaptures.Single().t);
        Assert.Equal(FontStyles.Bold | FontStyles.Underline, Label(0).fontStyle);
    }

    [Fact]
    public void Clicking_a_day_fills_the_timeline_with_that_day()
    {
        Set(TimelineConfig.PlaceEntriesManually, true);
        // Clicking child 2 at Wednesday noon picks Monday, so only the capture at 6 is loaded,
        // marked and shown.
        Do("time 60", "capture 6 30 40 55", "open", "camera", "click 2");

        Assert.Equal(6f, W.App.loadedCaptures.Single().t);
        CruncherTimelineEntry mark = W.App.spawnedTimelineEntries.Single();
        Assert.Equal(6f, mark.capture.t);
        Assert.Equal((24f, true, 6f), (W.App.timelineCovers, W.App.dispayYesterday, W.App.shownCapture.t));
        Assert.Equal(FontStyles.Bold | FontStyles.Underline, Label(2).fontStyle);
        Assert.Equal(FontStyles.Normal, Label(1).fontStyle);
        var rect = mark.gameObject.GetComponent<RectTransform>();
        // Placed by hand, the mark sits at 6 / 24 = 0.25 of the timeline's width and spans its
        // full height.
        Assert.Equal((0.25f, 0.25f, 1f), (rect.anchorMin.x, rect.anchorMax.x, rect.anchorMax.y));
    }

    [Fact]
    public void The_apps_own_day_calls_are_swallowed_stepped_or_left_to_the_game()
    {
        // With the day selector, the app's own yesterday call changes nothing and the title keeps
        // today.
        Do("time 60", "capture 30 55", "open", "camera", "yesterday");
        Assert.False(W.App.dispayYesterday);
        Assert.Equal("Camera 1 - WED", W.App.titleText.text);

        // No column without the app's own two buttons: the calls step a day.
        var bare = new Window { App = { todayButton = null, yesterdayButton = null } };
        bare.Run("time 60"); bare.Run("capture 30 55"); bare.Run("camera"); bare.Run("yesterday");
        Assert.Equal(30f, bare.App.loadedCaptures.Single().t);
        Assert.True(bare.App.dispayYesterday);

        // With the day selector off, the game's own call runs as is, only its two buttons stay and
        // the title gets no day.
        Set(TimelineConfig.DaySelector, false);
        var vanilla = new Window();
        vanilla.Run("open"); vanilla.Run("yesterday");
        Assert.True(vanilla.App.dispayYesterday);
        Assert.Equal(2, vanilla.Panel.childCount);
        Assert.Equal("Camera 1", vanilla.App.titleText.text);
    }

    [Fact]
    public void The_title_names_the_day_on_the_games_latest_title()
    {
        // Opening at Wednesday noon names today in the title.
        Do("time 60", "capture 6 55", "open");
        Assert.Equal("Camera 1 - WED", W.App.titleText.text);

        // After the game sets a new title, later updates add the chosen day to it once; clicking
        // child 2 turns it to Monday.
        W.App.titleText.text = "Camera 2";
        W.App.Update();
        W.App.Update();
        Do("click 2");
        W.App.Update();
        Assert.Equal("Camera 2 - MON", W.App.titleText.text);
    }

    [Fact]
    public void Update_rebuilds_the_chosen_day_after_midnight_or_a_game_rebuild_but_not_for_an_equal_count()
    {
        // Monday was chosen at Wednesday noon; at 84, Thursday 12:00, "two days ago" is Tuesday,
        // so the next Update rebuilds around the capture at 30.
        Do("time 60", "capture 6 30 55", "open", "camera", "click 2", "time 84");
        W.App.Update();
        Assert.Equal(30f, W.App.spawnedTimelineEntries.Single().capture.t);

        // An extra mark from the game changes the count, and the rebuild brings back the single
        // Tuesday mark.
        W.App.spawnedTimelineEntries.Add(new GameObject("Game's mark").AddComponent<CruncherTimelineEntry>());
        W.App.Update();
        Assert.Equal(30f, W.App.spawnedTimelineEntries.Single().capture.t);

        // Swapping a mark keeps the count the same, so there is no rebuild and the game's mark,
        // with no capture, stays.
        W.App.spawnedTimelineEntries[0] = new GameObject("Game's mark").AddComponent<CruncherTimelineEntry>();
        W.App.Update();
        Assert.Null(W.App.spawnedTimelineEntries.Single().capture);
    }

    [Fact]
    public void Closing_the_window_forgets_its_state_and_clicks()
    {
        // After closing, neither a click nor an Update touches the window: nothing is loaded, the
        // title keeps the game's text and the app is no longer registered.
        Do("time 60", "capture 6 55", "open", "camera", "close");
        W.App.titleText.text = "Camera 2";
        Do("click 2");
        W.App.Update();

        Assert.Empty(W.App.loadedCaptures);
        Assert.Equal("Camera 2", W.App.titleText.text);
        Assert.Null(SurveillanceRegistry.Get(W.App));
    }

    [Fact]
    public void Verbose_logging_logs_each_rebuild_with_its_marks_and_clock_spread()
    {
        Set(DebugConfig.VerboseLogging, true);
        Do("time 60", "capture 6 20 55", "open", "camera");

        // Captures 6 and 20 both fall on Monday, two days before Wednesday noon, so the rebuild
        // reports two marks and a clock from 6 to 20.
        Assert.Contains("Timeline rebuilt for 2 DAYS AGO: 2 mark(s) from 2 capture(s), clock 6 to 20", LogOf(() => Do("click 2")));
    }
}
