// Stand-in for the Google VR SDK for Unity (GvrSettings): no native gvr library here, so no context pointer.
using System;

public static class GvrSettings
{
    public static IntPtr GetValidGvrNativePtrOrLogError()
    {
        UnityEngine.Debug.LogError("GvrSettings: no native gvr context on this host.");
        return IntPtr.Zero;
    }
}
