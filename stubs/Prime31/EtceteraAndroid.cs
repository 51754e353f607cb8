// Stand-in for Prime31's Etcetera Android plugin (album picker, web view, texture loading),
// written for this project from its callers: it records what it was asked. The device's album is
// the folder Album under the app's data, where the game saves its photos; on the next frame the
// album picker hands back the newest picture there, or answers "cancelled" when there is none.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroid
{
    public static string lastPictureName;
    public static string lastWebViewUrl;

    public static void promptForPictureFromAlbum(string name)
    {
        lastPictureName = name;
        string album = Path.Combine(Application.persistentDataPath, "Album");
        GameObject go = new GameObject("~EtceteraAlbumChooser");
        go.AddComponent<EtceteraAlbumAnswer>().path = !Directory.Exists(album) ? null
            : Directory.GetFiles(album).OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f, StringComparer.Ordinal).LastOrDefault();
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
