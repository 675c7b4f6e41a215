/*
 * Event data carrying a display name and an optional name that defaults to null; both are set once
 * in the constructor because the setters are private.
 */
using System;

public sealed class ResourceEventArgs : EventArgs
{
    private string name;
    private string displayName;

    public ResourceEventArgs(string displayName, string name = null)
    {
        SetDisplayName(displayName);
        SetName(name);
    }

    public string GetName()
    {
        return name;
    }

    private void SetName(string value)
    {
        name = value;
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    private void SetDisplayName(string value)
    {
        displayName = value;
    }
}
