// Stand-in for the Android runtime-permissions wrapper plugin, written for this project from its
// callers: the player at the device's prompt allows what is asked, unless a test's own call adds
// the permission to Refused; a request is answered at once. Permissions belong to the installed
// app, so a new data folder (a fresh install) starts with none granted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionsWrapper
{
    static AndroidPermissionsWrapper instance;
    string install;

    public static AndroidPermissionsWrapper Instance
    {
        get
        {
            if (instance == null || instance.install != Application.persistentDataPath)
                instance = new AndroidPermissionsWrapper { install = Application.persistentDataPath };
            return instance;
        }
    }

    public readonly List<string> Granted = new List<string>();
    public readonly List<string> Requested = new List<string>();
    // What the player refuses at the prompt.
    public readonly List<string> Refused = new List<string>();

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
        bool[] grants = Array.ConvertAll(permissions, p => !Refused.Contains(p));
        for (int i = 0; i < permissions.Length; i++)
            if (grants[i] && !Granted.Contains(permissions[i])) Granted.Add(permissions[i]);
        if (OnRequestPermissionsResultEvent != null)
            OnRequestPermissionsResultEvent(permissions, grants);
    }
}
