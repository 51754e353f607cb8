/*
 * Runs the copy as a coroutine on the plugin manager and keeps the command retained until it ends.
 * The permission callback sets a local flag, which is read after the request yields. The file goes
 * to persistentDataPath/Album under its own name and overwrites any copy with that name.
 * processSaveImage is cleared whether or not the file was saved.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using strange.extensions.command.impl;

// Copies the photo into the album folder once storage permission is granted.
public class PhotoAlbumSaveImageCommand : Command
{
	[Inject]
	public string imagePath { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	public override void Execute()
	{
		// Kept alive until SaveImage releases it.
		Retain();
		pluginManager.StartCoroutine(SaveImage());
	}

	IEnumerator SaveImage()
	{
		bool granted = false;
		yield return pluginManager.StartCoroutine(pluginManager.RequestPremission(GamePluginManager.PERMISSION_WRITE_EXTERNAL_STORAGE,
			GameLocalization.Get("txt_permission_rationale_save_photo"), (bool passed) => { granted = passed; }));

		if (granted && File.Exists(imagePath))
		{
			string albumPath = Path.Combine(Application.persistentDataPath, "Album");
			// CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(albumPath);
			File.Copy(imagePath, Path.Combine(albumPath, Path.GetFileName(imagePath)), true);
			Debug.Log("PhotoAlbumSaveImage: saved " + imagePath);
		}
		else
		{
			Debug.LogWarning("PhotoAlbumSaveImage: not saved " + imagePath);
		}
		pluginManager.processSaveImage = false;
		Release();
	}
}
