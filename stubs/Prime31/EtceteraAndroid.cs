// Stand-in for Prime31's Etcetera Android plugin (album picker, web view, texture loading),
// written for this project from its callers: it records what it was asked; the album picker
// answers "cancelled" on the next frame unless a test sets albumPickPath.
using System;
using System.IO;
using UnityEngine;

public static class EtceteraAndroid
{
    // The file the player picks from the album; null: the player cancels.
    public static string albumPickPath;
    public static string lastPictureName;
    public static string lastWebViewUrl;

    public static void promptForPictureFromAlbum(string name)
    {
        lastPictureName = name;
        GameObject go = new GameObject("~EtceteraAlbumChooser");
        go.AddComponent<EtceteraAlbumAnswer>().path = albumPickPath;
    }

    public static void showWebView(string url)
    {
        lastWebViewUrl = url;
        Debug.Log("EtceteraAndroid.showWebView " + url);
    }

    public static Texture2D textureFromFileAtPath(string path)
    {
        if (!File.Exists(path))
            return null;
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        return tex;
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> albumChooserSucceededEvent;
    public static event Action albumChooserCancelledEvent;

    internal static void AlbumChooserAnswered(string path)
    {
        if (path == null)
        {
            if (albumChooserCancelledEvent != null)
                albumChooserCancelledEvent();
        }
        else if (albumChooserSucceededEvent != null)
            albumChooserSucceededEvent(path);
    }
}

// Answers the album chooser on its first Update, then goes away.
public class EtceteraAlbumAnswer : MonoBehaviour
{
    internal string path;

    void Update()
    {
        Destroy(gameObject);
        EtceteraAndroidManager.AlbumChooserAnswered(path);
    }
}
