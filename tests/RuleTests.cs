/*
 * Checks, as xUnit facts on the plugin test base, how a capture time maps to a day offset from a
 * given midnight and how offsets become weekday or relative labels. It also checks that stepping
 * or jumping between days stays inside the kept range. The later tests change the retention
 * settings and then check the rebuilt day-button panel: its child count, column count, child names
 * and label text.
 */
using System.Linq;
using ExtendedSecurityFootageWindow;
using Xunit;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class RuleTests : PluginTest
{
    [Fact]
    public void A_capture_belongs_to_the_day_whose_midnight_it_follows()
    {
        static int Offset(float t, float midnight) => FootageDays.DayOffsetOf(new SceneRecorder.SceneCapture { t = t }, midnight);

        // A capture exactly at a midnight belongs to the day after it, so 48 at midnight 48 gives
        // 0 and 47.9 gives 1; each 24 units further back adds one, so 23.9 gives 2 and 1 before
        // midnight 72 gives 3.
        Assert.Equal(1, Offset(47.9f, 48f));
        Assert.Equal(0, Offset(48f, 48f));
        Assert.Equal(2, Offset(23.9f, 48f));
        Assert.Equal(1, Offset(24f, 48f));
        Assert.Equal(3, Offset(1f, 72f));
    }

    [Fact]
    public void Weekday_names_wrap_past_monday_and_without_a_session_are_relative()
    {
        Do("time 10");
        // Offset 1 and offset 8 name the same weekday, so the names repeat every seven days.
        Assert.Equal("SUNDAY", FootageDays.WeekdayLabel(1));
        Assert.Equal("SUN", FootageDays.WeekdayShort(8));

        SessionData.Instance = null;
        Assert.Equal(new[] { "TODAY", "YESTERDAY", "2 DAYS AGO" }, new[] { 0, 1, 2 }.Select(FootageDays.WeekdayLabel));
    }

    [Fact]
    public void Stepping_and_going_to_a_day_clamp_to_the_days_kept()
    {
        Do("time 60", "capture 6 30 55", "open", "camera");
        SurveillanceState state = SurveillanceRegistry.Get(W.App);

        // Stepping back from offset 0 stays at 0, and stepping 5 forward stops at 2; at that day
        // only the capture at 6 is loaded.
        SurveillanceTimeline.StepDay(W.App, state, -1);
        Assert.Equal(0, state.DayOffset);
        SurveillanceTimeline.StepDay(W.App, state, 5);
        Assert.Equal((2, 6f), (state.DayOffset, W.App.loadedCaptures.Single().t));
        SurveillanceTimeline.GoToDay(W.App, state, -3);
        Assert.Equal(0, state.DayOffset);
        SurveillanceTimeline.GoToDay(W.App, state, 9);
        Assert.Equal(2, state.DayOffset);

        // Without the longer window only today and yesterday are left.
        Set(RetentionConfig.Enabled, false);
        // With the longer window disabled, asking for day 5 is clamped to 1 and the panel keeps
        // two buttons.
        SurveillanceTimeline.GoToDay(W.App, state, 5);
        W.App.Update();
        Assert.Equal((1, 2), (state.DayOffset, W.Panel.childCount));
    }

    [Fact]
    public void Columns_follow_the_days_kept_and_a_rebuild_leaves_no_stale_copy_or_click()
    {
        int Columns() => Enumerable.Range(0, W.Panel.childCount).Select(i => At(i).Item1).Distinct().Count();
        Do("time 60", "open");
        Assert.Equal(2, Columns());

        Set(RetentionConfig.DaysOfFootage, 5);
        W.App.Update();
        // Five or seven buttons both fit in three columns.
        Assert.Equal((5, 3), (W.Panel.childCount, Columns()));
        RetentionConfig.DaysOfFootage.Value = 7;
        W.App.Update();
        Assert.Equal((7, 3), (W.Panel.childCount, Columns()));

        RetentionConfig.DaysOfFootage.Value = 3;
        W.App.Update();
        // After shrinking to three days, the third button has an index-based name, and the
        // owned-button count matches the panel, so nothing from the seven-button build remains.
        Assert.Equal(new[] { "YESTERDAY", "TODAY", "ESFW_DayButton_2" }, Enumerable.Range(0, 3).Select(i => W.Panel.GetChild(i).name));
        Assert.Equal(3, SurveillanceRegistry.Get(W.App).OwnedButtons.Count);
    }

    [Fact]
    public void Names_are_cut_to_three_letters_past_two_buttons_and_an_empty_day_is_marked()
    {
        string[] Labels() => Enumerable.Range(0, W.Panel.childCount).Select(i => Label(i).text).ToArray();
        Set(RetentionConfig.DaysOfFootage, 2);
        Do("time 60", "capture 55", "open", "camera");
        // Two buttons show full names; a day with no capture shows NO FOOTAGE.
        Assert.Equal(new[] { "NO FOOTAGE", "WEDNESDAY" }, Labels());

        RetentionConfig.DaysOfFootage.Value = 3;
        Do("camera");
        // With three buttons, names are cut to three letters and empty days show three dashes.
        Assert.Equal(new[] { "---", "WED", "---" }, Labels());
    }
}
