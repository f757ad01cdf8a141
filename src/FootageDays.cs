using System;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Works out which day a camera capture belongs to, counted back from today.
    /// </summary>
    internal static class FootageDays
    {
        /// <summary>
        /// One day on the game's decimal clock.
        /// </summary>
        private const float HoursPerDay = 24f;

        /// <summary>
        /// Only this many leading characters are kept for the short weekday name; names at or under
        /// this length are returned whole.
        /// </summary>
        private const int ShortNameLength = 3;

        /// <summary>
        /// gameTime - decimalClock: the game time at this day's midnight.
        /// </summary>
        internal static bool TryGetMidnightToday(out float midnight)
        {
            // Zeroed first so callers reading the out value after a false return still see a
            // defined number.
            midnight = 0f;
            SessionData session = SessionData.Instance;
            if (session == null) return false;
            // The clock is hours since midnight, so subtracting it from game time gives today's
            // midnight, e.g. gameTime 130.5 with clock 10.5 gives 120.
            midnight = session.gameTime - session.decimalClock;
            return true;
        }

        /// <summary>
        /// Whole game-time days between this capture and midnight, rounded UP.
        ///
        /// Rounding up so that 23:00 last night is 1 and never 0.
        /// </summary>
        internal static int DayOffsetOf(SceneRecorder.SceneCapture capture, float midnightToday)
        {
            // A missing capture sorts as infinitely old, so no day filter will ever pick it.
            if (capture == null) return int.MaxValue;
            float hoursBefore = midnightToday - capture.t;
            // Captures at or after midnight, including any stamped slightly ahead, all count as
            // today.
            if (hoursBefore <= 0f) return 0;
            // Example: 23:00 last night is 1 hour before midnight, ceil(1/24) = 1; 00:00 yesterday
            // is ceil(24/24) = 1; 25 hours before is ceil(25/24) = 2.
            return (int)Math.Ceiling(hoursBefore / HoursPerDay);
        }

        /// <summary>
        /// The weekday name for a day offset, counted back from the session's
        /// current day.
        /// </summary>
        internal static string WeekdayLabel(int dayOffset)
        {
            SessionData session = SessionData.Instance;
            // Without a session there is no current day to count from, so the relative label is
            // used instead.
            if (session == null) return LabelFor(dayOffset);
            try
            {
                int day = (int)session.day;
                // Adding the length before the second modulo keeps the index non-negative when the
                // offset exceeds the day number, e.g. day 2, offset 5: (-3 % 7 + 7) % 7 = 4.
                int index = (((day - dayOffset) % WeekdayNames.Length)
                             + WeekdayNames.Length) % WeekdayNames.Length;
                return WeekdayNames[index];
            }
            catch (Exception e)
            {
                // Any failure reading the session day falls back to the relative label rather than
                // breaking the timeline.
                Plugin.Logger.LogWarning(
                    $"[{Plugin.PLUGIN_GUID}] Could not name the weekday {dayOffset} day(s) back: {e.Message}");
                return LabelFor(dayOffset);
            }
        }

        /// <summary>
        /// Three letters of the weekday name (FRI).
        /// </summary>
        internal static string WeekdayShort(int dayOffset)
        {
            string full = WeekdayLabel(dayOffset);
            if (full.Length <= ShortNameLength) return full;
            return full.Substring(0, ShortNameLength);
        }

        internal static string LabelFor(int dayOffset)
        {
            switch (dayOffset)
            {
                case 0: return "TODAY";
                case 1: return "YESTERDAY";
                default: return dayOffset + " DAYS AGO";
            }
        }

        /// <summary>
        /// The oldest day offset the timeline may show.
        /// </summary>
        internal static int MaxDayOffset
        {
            // With N retained days the offsets run 0..N-1; when retention is off only today and
            // yesterday (offset 1) remain.
            get => RetentionConfig.Enabled.Value ? RetentionConfig.Days - 1 : 1;
        }

        /// <summary>
        /// Logs how gameTime, decimalClock and the newest capture's time relate.
        /// </summary>
        internal static void LogUnitEvidence(SceneRecorder.SceneCapture newest)
        {
            SessionData session = SessionData.Instance;
            if (session == null || newest == null) return;
            float gameTime = session.gameTime;
            float decimalClock = session.decimalClock;
            float captureT = newest.t;
            float captureClock = newest.GetDecimalClock();
            // Adding a full day before the modulo keeps the result in 0..24 when the capture's
            // clock is later than now because midnight passed in between.
            float hoursSinceCapture = (decimalClock - captureClock + HoursPerDay) % HoursPerDay;
            float elapsedSinceCapture = gameTime - captureT;
            // Below 0.01 on either side the ratio would divide by near zero, so no ratio is
            // printed.
            string impliedUnitsPerHour = hoursSinceCapture > 0.01f && elapsedSinceCapture > 0.01f
                ? (elapsedSinceCapture / hoursSinceCapture).ToString("0.###")
                : "n/a (capture is from this instant)";
            Plugin.Logger.LogInfo(
                $"[{Plugin.PLUGIN_GUID}] Time units: gameTime={gameTime:0.###} " +
                $"decimalClock={decimalClock:0.###} | newest capture t={captureT:0.###} " +
                $"clock={captureClock:0.###} | gameTime-t={gameTime - captureT:0.###} " +
                $"impliedUnitsPerHour={impliedUnitsPerHour} (expected 1)");
        }

        private static readonly string[] WeekdayNames =
        {
            "MONDAY", "TUESDAY", "WEDNESDAY", "THURSDAY",
            "FRIDAY", "SATURDAY", "SUNDAY"
        };
    }
}
