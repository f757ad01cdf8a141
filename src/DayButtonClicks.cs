using System;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// The app's own day actions TODAY (-1) and YESTERDAY (+1), stepping the
    /// timeline by one day.
    /// </summary>
    internal static class DayButtonClicks
    {
        /// <summary>
        /// Handles one click of a day action, and reports whether vanilla
        /// handling should still run (true) or is replaced (false).
        /// </summary>
        internal static bool Handle(SurveillanceApp app, int stepDays)
        {
            // Returning true lets the game's own button handling run unchanged.
            if (!TimelineConfig.DaySelector.Value) return true;
            try
            {
                SurveillanceState state = SurveillanceRegistry.GetOrCreate(app);
                // Without state there is no timeline to step, so vanilla handling runs.
                if (state == null) return true;

                // The app's own two buttons are not the ones on screen while
                // the timeline drives ours, so those clicks are swallowed.
                if (state.DayButtons.Count > 0) return false;

                SurveillanceTimeline.StepDay(app, state, stepDays);
                SurveillanceTimeline.UpdateChrome(app, state);
                return false;
            }
            catch (Exception ex)
            {
                Plugin.Logger.LogError($"[{Plugin.PLUGIN_GUID}] Handling a day button failed: {ex}");
                // Vanilla handling stays suppressed after a failure, so the game's day logic does
                // not run against the mod's timeline.
                return false;
            }
        }
    }
}
