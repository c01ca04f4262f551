// Replacement for the touch-input library (CFInput): buttons and keys come from the engine's input of the
// frame; the on-screen sticks and zones are kept by name with their enabled and shown state.
using System.Collections.Generic;
using UnityEngine;

public static class CFInput
{
    public static readonly TouchController ctrl = new TouchController();

    public static bool GetButtonDown(string name) { return Engine.input == name; }

    public static bool GetButton(string name) { return Engine.input == name; }

    public static bool GetKeyDown(KeyCode key) { return Engine.input == key.ToString(); }
}

public class TouchController
{
    private readonly Dictionary<string, TouchStick> sticks = new Dictionary<string, TouchStick>();
    private readonly Dictionary<string, TouchZone> zones = new Dictionary<string, TouchZone>();

    public TouchStick GetStick(string name)
    {
        if (!sticks.ContainsKey(name)) sticks[name] = new TouchStick();
        return sticks[name];
    }

    public TouchZone GetZone(string name)
    {
        if (!zones.ContainsKey(name)) zones[name] = new TouchZone();
        return zones[name];
    }
}

public class TouchZone
{
    public bool shown = true;

    public void Show() { shown = true; }
    public void Hide() { shown = false; }
}

public class TouchStick : TouchZone
{
    private bool enabled;

    public bool Enabled() { return enabled; }
    public void Enable() { enabled = true; }
    public void Disable() { enabled = false; }
}
