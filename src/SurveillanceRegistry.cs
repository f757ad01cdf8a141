using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExtendedSecurityFootageWindow;

/// <summary>
/// One <see cref="SurveillanceState"/> per open surveillance window, keyed by the window's
/// native pointer, and cleared when a window is destroyed.
/// </summary>
internal static class SurveillanceRegistry
{
    /// <summary>
    /// Keyed by pointer rather than by proxy object, since separate Il2Cpp wrappers for one native
    /// window share the pointer.
    /// </summary>
    private static readonly Dictionary<nint, SurveillanceState> ByApp = new();

    // The action behind each owned button, keyed by the button's native pointer.
    private static readonly Dictionary<nint, Action> ButtonActions = new();

    /// <summary>
    /// Returns null for a null app, so callers must check before writing to the state.
    /// </summary>
    internal static SurveillanceState GetOrCreate(SurveillanceApp app)
    {
        if (app == null)
        {
            return null;
        }

        // The state is created lazily on first use and lives until Remove is called for this
        // window.
        nint key = app.Pointer;
        if (ByApp.TryGetValue(key, out SurveillanceState state))
        {
            return state;
        }

        state = new SurveillanceState();
        ByApp[key] = state;
        return state;
    }

    /// <summary>
    /// Unlike GetOrCreate, this never adds an entry, so it is the one to use from paths that must
    /// not create state.
    /// </summary>
    internal static SurveillanceState Get(SurveillanceApp app)
    {
        return app != null && ByApp.TryGetValue(app.Pointer, out SurveillanceState state) ? state : null;
    }

    internal static void RegisterButton(SurveillanceState state, ComputerOSUIComponent component, Action action)
    {
        if (state == null || component == null || action == null)
        {
            return;
        }

        nint key = component.Pointer;
        // Overwrites any earlier action for the same pointer, yet the pointer is still appended to
        // OwnedButtons, so it can appear there twice; removing it twice in ForgetButtons is
        // harmless.
        ButtonActions[key] = action;
        state.OwnedButtons.Add(key);
    }

    /// <summary>
    /// Forgets our own registered buttons.
    /// </summary>
    internal static void ForgetButtons(SurveillanceState state)
    {
        if (state == null)
        {
            return;
        }

        for (int i = 0; i < state.OwnedButtons.Count; i++)
        {
            ButtonActions.Remove(state.OwnedButtons[i]);
        }

        state.OwnedButtons.Clear();
    }

    internal static Action ActionForButton(ComputerOSUIComponent component)
    {
        // The count check avoids the pointer lookup entirely while no button has been registered.
        if (component == null || ButtonActions.Count == 0)
        {
            return null;
        }

        return ButtonActions.TryGetValue(component.Pointer, out Action action) ? action : null;
    }

    internal static void Remove(SurveillanceApp app)
    {
        if (app == null)
        {
            return;
        }

        nint key = app.Pointer;
        if (!ByApp.TryGetValue(key, out SurveillanceState state))
        {
            return;
        }

        // Forgetting the buttons along with the window keeps a stale action from living on
        // against a window that is going.
        ByApp.Remove(key);
        // Runs after the entry is removed, and only when the window had state, so a window that
        // never got state leaves the actions dictionary untouched.
        ForgetButtons(state);
    }
}
