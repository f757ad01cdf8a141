/*
 * Holds the game's camera capture retention at a configured number of days by scaling the
 * GameplayControls fields cameraCaptureMaxTime and cameraCaptureMemory. Tick runs every frame but
 * calls Apply only once every five real seconds. Apply snapshots the vanilla values the first time
 * the controls exist, works out the wanted values from that snapshot, and rewrites any field that
 * differs. All of this state is static, so it lasts until the process ends.
 */
using System;
using UnityEngine;
using Time = UnityEngine.Time;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Keeps GameplayControls' camera retention fields at the configured
    /// value, against the game writing its own value straight back.
    /// </summary>
    internal static class FootageRetention
    {
        /// <summary>
        /// Real seconds between checks.
        /// </summary>
        private const float TickSeconds = 5f;

        /// <summary>
        /// Caps how many times in a row the fields are rewritten, with no check finding them kept in
        /// between, before the retention upkeep stops for the session.
        /// </summary>
        private const int MaxWriteAttempts = 20;

        /// <summary>
        /// Starts at zero, so the first Tick runs Apply straight away.
        /// </summary>
        private static float _nextTick;

        /// <summary>
        /// The vanilla values are read only once, so every later target scales from this first
        /// snapshot.
        /// </summary>
        private static bool _vanillaKnown;
        private static float _vanillaMaxTime;
        private static int _vanillaMemory;

        /// <summary>
        /// Used only so a change is logged once, not on every matching check.
        /// </summary>
        private static float _appliedMaxTime;
        private static int _appliedMemory;
        private static bool _applied;

        /// <summary>
        /// Counts rewrites since a check last found both fields held. Reaching MaxWriteAttempts
        /// sets _gaveUp, which stops Tick for good.
        /// </summary>
        private static int _writeAttempts;
        private static bool _gaveUp;

        /// <summary>
        /// Called once per frame from a CitizenBehaviour.Update postfix.
        /// </summary>
        internal static void Tick()
        {
            if (_gaveUp) return;

            // Unscaled time keeps the spacing in real seconds even when the game's time scale is
            // slowed or paused.
            float now = Time.unscaledTime;
            if (now < _nextTick) return;
            _nextTick = now + TickSeconds;

            try { Apply(); }
            catch (Exception ex)
            {
                Plugin.Logger.LogError($"[{Plugin.PLUGIN_GUID}] Applying the footage retention window failed: {ex}");
                // After any exception, no later tick runs.
                _gaveUp = true;
            }
        }

        private static void Apply()
        {
            GameplayControls controls = GameplayControls.Instance;
            if (controls == null) return;

            if (!_vanillaKnown)
            {
                _vanillaMaxTime = controls.cameraCaptureMaxTime;
                _vanillaMemory = controls.cameraCaptureMemory;
                _vanillaKnown = true;
                Plugin.Logger.LogInfo(
                    $"[{Plugin.PLUGIN_GUID}] Vanilla camera retention: " +
                    $"cameraCaptureMaxTime={_vanillaMaxTime} " +
                    $"cameraCaptureMemory={_vanillaMemory}");
            }

            // Example: if the vanilla values were 24 and 50 and Days were 3, the targets would be
            // 72 and 150. When retention is disabled the targets equal vanilla, but a positive
            // MaxCapturesPerCamera still replaces the memory target.
            int days = RetentionConfig.Enabled.Value ? RetentionConfig.Days : 1;
            float wantedMaxTime = _vanillaMaxTime * days;
            int wantedMemory = RetentionConfig.MaxCapturesPerCamera.Value > 0
                ? RetentionConfig.MaxCapturesPerCamera.Value
                : _vanillaMemory * days;

            float currentMaxTime = controls.cameraCaptureMaxTime;
            int currentMemory = controls.cameraCaptureMemory;

            // Approximately tolerates float rounding, so a tiny difference is not treated as a
            // change.
            bool timeSet = Mathf.Approximately(currentMaxTime, wantedMaxTime);
            bool memorySet = currentMemory == wantedMemory;

            if (timeSet && memorySet)
            {
                // The values held since the last write, so the attempt counter starts again.
                _writeAttempts = 0;
                // Logs only when the applied values change, not on every matching check.
                if (!_applied || _appliedMaxTime != wantedMaxTime || _appliedMemory != wantedMemory)
                {
                    _applied = true;
                    _appliedMaxTime = wantedMaxTime;
                    _appliedMemory = wantedMemory;
                    Plugin.Logger.LogInfo(
                        $"[{Plugin.PLUGIN_GUID}] Camera retention now {days} day(s): " +
                        $"cameraCaptureMaxTime={wantedMaxTime} (vanilla {_vanillaMaxTime}) " +
                        $"cameraCaptureMemory={wantedMemory} (vanilla {_vanillaMemory})");
                }
                return;
            }

            if (_writeAttempts >= MaxWriteAttempts)
            {
                _gaveUp = true;
                Plugin.Logger.LogError(
                    $"[{Plugin.PLUGIN_GUID}] Gave up writing the retention window after {_writeAttempts} attempts. " +
                    $"The game keeps putting it back: maxTime={currentMaxTime} (wanted {wantedMaxTime}) " +
                    $"memory={currentMemory} (wanted {wantedMemory}). " +
                    $"Footage keeps its vanilla length; the app's day selector will find " +
                    $"nothing older than the game kept.");
                return;
            }

            _writeAttempts++;
            // Only a field that differs is written.
            if (!timeSet) controls.cameraCaptureMaxTime = wantedMaxTime;
            if (!memorySet) controls.cameraCaptureMemory = wantedMemory;

            // The read-back catches a write that does not hold. A failed read-back clears
            // _applied, so the next matching check logs again.
            float readbackTime = controls.cameraCaptureMaxTime;
            int readbackMemory = controls.cameraCaptureMemory;
            if (!Mathf.Approximately(readbackTime, wantedMaxTime) || readbackMemory != wantedMemory)
            {
                Plugin.Logger.LogWarning(
                    $"[{Plugin.PLUGIN_GUID}] Retention write {_writeAttempts} did not " +
                    $"take: maxTime={readbackTime} (wanted {wantedMaxTime}) " +
                    $"memory={readbackMemory} (wanted {wantedMemory}). Retrying.");
                _applied = false;
            }
        }
    }
}
