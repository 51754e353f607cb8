/*
 * Lets the player pick an image and reports its path through ResultPickImageByAlbumSignal. Execute
 * retains the command and runs ProcessPickImageByAlbum on the main controller. On Android it asks
 * for storage-read permission, opens the album chooser and waits until a chooser handler sets
 * mProcessResult. Elsewhere it waits a second and uses a bundled texture path. Either way the path
 * is stored in TallenorAssetData as a Photo_AlbumImage, and OnPickImageFinished dispatches it and
 * releases the command.
 */
using System.Collections;
using System.IO;
using UnityEngine;

using strange.extensions.command.impl;
using TabTale;


public class RequestPickImageByAlbumCommand : Command
{
    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public ResultPickImageByAlbumSignal resultPickImageSignal { get; set; }

    [Inject]
    public TallenorAssetData tallenorAssetData { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    /// <summary>
    /// Stays empty when permission is refused, the pick is cancelled or the image cannot be read.
    /// </summary>
    private string targetImagePath = string.Empty;
    private ProcessResult mProcessResult = ProcessResult.None;

    public override void Execute()
    {
        this.Retain();

        mainController.StartCoroutine(ProcessPickImageByAlbum());
    }

    private IEnumerator ProcessPickImageByAlbum()
    {
        mProcessResult = ProcessResult.None;
        if (Application.platform == RuntimePlatform.Android)
        {
            bool granted = false; 
            // granted is filled by the callback while the nested coroutine runs, before this one
            // resumes.
            yield return pluginManager.StartCoroutine(pluginManager.RequestPremission("android.permission.READ_EXTERNAL_STORAGE", GameLocalization.Get("txt_permission_rationale_pick_from_gallery"), 
                (bool passed) => { granted = passed; }));

            if (granted)
            {
                EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumImagePicked;
                EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumImagePickCancelled;
                string pictureName = "xxx.jpg";
                EtceteraAndroid.promptForPictureFromAlbum(pictureName);

                if (Application.platform == RuntimePlatform.Android)
                {
                    // Polled once per frame until one of the chooser handlers sets a result.
                    while (mProcessResult == ProcessResult.None)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    yield return new WaitForSeconds(1);

                    string path = Application.dataPath + "/TallenorCommon/CommonTools/Textures/texture_loading_indicator.png";
                    PhotoAlbumImagePicked(path);
                }

                // Unsubscribing here keeps later chooser events from reaching this command after
                // it is released.
                EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumImagePicked;
                EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumImagePickCancelled;
            }
        }
        else
        {
            yield return new WaitForSeconds(1);

            targetImagePath = Application.dataPath + "/TallenorCommon/CommonTools/Textures/texture_loading_indicator.png";
        }

        tallenorAssetData.targetCategoryType = AssetCategoryType.Photo_AlbumImage;
        tallenorAssetData.targetIconPaths = new string[] { targetImagePath };

        OnPickImageFinished();
    }

    private void OnPickImageFinished()
    {
        resultPickImageSignal.Dispatch(tallenorAssetData);
        Release();
    }

    private void PhotoAlbumImagePicked(string pPath)
    {
        targetImagePath = pPath;
        // The result is marked succeeded first and changed to failed below if the file gives no
        // texture; the polling loop reads it only on the next frame.
        mProcessResult = ProcessResult.ProcessSucceed;


        Texture2D pTexture = EtceteraAndroid.textureFromFileAtPath(targetImagePath);
        if (pTexture == null)
        {
            targetImagePath = string.Empty;
            mProcessResult = ProcessResult.ProcessFailed;
            return;
        }
        // Copies the image into persistent storage under a numbered name: index 2 writes
        // albumtexture_2.png, and the next pick uses 3.
        targetImagePath = Application.persistentDataPath + "/albumtexture_" + pluginManager.curAlbumImageIndex + ".png";
        pluginManager.curAlbumImageIndex++;
        byte[] bytes = pTexture.EncodeToPNG();
        File.WriteAllBytes(targetImagePath, bytes);
        Debug.LogWarning("textureFromFileAtPath " + (pTexture == null) + " " + targetImagePath + " " + File.Exists(targetImagePath));

        // Any existing object named Cube is replaced by a fresh one from Resources that shows the
        // picked texture.
        GameObject cube = GameObject.Find("Cube");
        if (cube != null)
            GameObject.Destroy(cube);

        cube = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Cube"));
        cube.name = "Cube";
        cube.GetComponent<Renderer>().material.mainTexture = pTexture;
    }

    private void PhotoAlbumImagePickCancelled()
    {
        targetImagePath = string.Empty;
        mProcessResult = ProcessResult.ProcessCancelled;
    }

    private enum ProcessResult
    {
        None,
        ProcessSucceed,
        ProcessFailed,
        ProcessCancelled
    }
}
