// Stand-in for the Android runtime-permissions wrapper plugin, written for this project from its
// callers: nothing is granted unless a test adds it to Granted; a request is answered at once.
using System;
using System.Collections.Generic;

public class AndroidPermissionsWrapper
{
    static AndroidPermissionsWrapper instance;

    public static AndroidPermissionsWrapper Instance
    {
        get { return instance ?? (instance = new AndroidPermissionsWrapper()); }
    }

    public readonly List<string> Granted = new List<string>();
    public readonly List<string> Requested = new List<string>();

    public event Action<string[], bool[]> OnRequestPermissionsResultEvent;

    public bool CheckSelfPermission(string permission)
    {
        return Granted.Contains(permission);
    }

    // As on Android: true once a request for it has been refused.
    public bool ShouldShowRequestPermissionRationale(string permission)
    {
        return Requested.Contains(permission) && !Granted.Contains(permission);
    }

    public void RequestPermissions(string[] permissions)
    {
        Requested.AddRange(permissions);
        bool[] grants = Array.ConvertAll(permissions, p => Granted.Contains(p));
        if (OnRequestPermissionsResultEvent != null)
            OnRequestPermissionsResultEvent(permissions, grants);
    }
}
