/*
 * Drives one panel in a horizontally sliding strip of background images. When the init signal
 * names this panel's type, the panel moves on screen at y 0 (others are parked at y 1000). It then
 * subscribes to drag moves, sizes itself to the canvas and loads the image at selfBgIndex from
 * gameData's photo list. During a drag the panel follows the deltas directly. On release it either
 * snaps back or shifts one full width, and Update eases it toward that target. A panel pushed past
 * one width plus a threshold jumps three widths to the other side and loads the image three
 * indices away, keeping position and index in step.
 */
using System.Collections;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class GamePhotoBgImageView : GameView
{
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public TallenorAssetData tallenorAssetData { get; set; }

    /// <summary>
    /// Index into gameData.listPhotoImageData. Its starting value also sets the panel's slot at
    /// (selfBgIndex − 1) widths from centre, so index 1 starts centred.
    /// </summary>
    public int selfBgIndex;
    private PhotoBgType selfBgType;
    /// <summary>
    /// Position Update eases toward while isAdapting is set.
    /// </summary>
    private Vector3 targetMovePos;
    /// <summary>
    /// The resting slot. A released drag snaps back to it or moves it by one width.
    /// </summary>
    private Vector3 recordPos;
    private RawImage selfImage;

    private float imageWidth = 1366;
    private float imageHeight = 768;
    /// <summary>
    /// Set only once sizing has run with a matching aspect ratio; until then each init retries.
    /// </summary>
    private bool initImageScale;

    private bool isSelfType;

    protected override void OnRegister()
    {
        base.OnRegister();
        selfImage = GetComponent<RawImage>();
        selfImage.color = Color.white;
        TallenorSignals.PhotoInitBgImageByTypeSignal.AddListener(InitBgImageEvent);
    }

    protected override void OnUnRegister()
    {
        TallenorSignals.PhotoStudioBgImageMoveSignal.RemoveListener(OnPosMoveEvent);
        if (selfImage != null)
        {
            if (selfImage.texture != null)
            {
                // Releases the displayed texture before dropping the references.
                Resources.UnloadAsset(selfImage.texture);
            }
            selfImage.texture = null;
            selfImage = null;
        }
        TallenorSignals.PhotoInitBgImageByTypeSignal.RemoveListener(InitBgImageEvent);
        base.OnUnRegister();
    }

    private void InitBgImageEvent(PhotoBgType pType, bool pNeedOrder)
    {
        isSelfType = pType == selfBgType;

        var tPos = transform.localPosition;
        // Only the panel of the chosen type stays on screen; the others move 1000 units up and
        // stop listening for drag moves.
        tPos.y = isSelfType ? 0 : 1000;
        transform.localPosition = tPos;
        if (isSelfType)
        {
            TallenorSignals.PhotoStudioBgImageMoveSignal.AddListener(OnPosMoveEvent);

            InitImageScale();
            if (pNeedOrder)
            {
                // The index is rebuilt from the side of centre this panel is on. The int cast of x
                // is clamped to −1, 0 or 1 and added to the centre index, wrapping at either end.
                // Example: with 5 images and centre index 4, a panel at positive x gets 5, which
                // wraps to 0.
                int moveDir = Mathf.Clamp((int)transform.localPosition.x, -1, 1);
                selfBgIndex = gameData.PhotoStudioCenterImageIndex + moveDir;
                if (selfBgIndex < 0)
                {
                    selfBgIndex = gameData.listPhotoImageData.Count - 1;
                }
                else if (selfBgIndex == gameData.listPhotoImageData.Count)
                {
                    selfBgIndex = 0;
                }
            }
            ChangeImageBgByIndex();
        }
        else
        {
            TallenorSignals.PhotoStudioBgImageMoveSignal.RemoveListener(OnPosMoveEvent);
        }
    }

    private void InitImageScale()
    {
        if (initImageScale)
        {
            return;
        }
        // The canvas rect sets the width. If its aspect differs from the screen's by more than
        // 0.001, this returns without setting the flag, so a later init tries again.
        CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
        imageWidth = canvasScaler.gameObject.GetComponent<RectTransform>().GetWidth();
        float imageHeight2 = canvasScaler.gameObject.GetComponent<RectTransform>().GetHeight();
        this.imageHeight = gameObject.GetComponent<RectTransform>().GetHeight();

        float defaultRadio = imageHeight2 / imageWidth;
        float screenRadio = Screen.height / (float)Screen.width;
        if (Mathf.Abs(defaultRadio - screenRadio) > 0.001f)
        {
            return;
        }
        this.initImageScale = true;
        // Offsets make the panel canvas-sized around its anchors, then it is placed (selfBgIndex −
        // 1) widths across. Example: width 1366 and index 2 gives x 1366.
        this.GetComponent<RectTransform>().offsetMin = new Vector2(-imageWidth / 2, -imageHeight2 / 2);
        this.GetComponent<RectTransform>().offsetMax = new Vector2(imageWidth / 2, imageHeight2 / 2);
        Vector3 posInit = new Vector3(imageWidth * (selfBgIndex - 1), transform.localPosition.y, 0);
        transform.localPosition = posInit;
        Vector3 tPos = transform.localPosition;
        // The y is reapplied because the position was just rebuilt with the old y.
        tPos.y = isSelfType ? 0 : 1000;
        transform.localPosition = tPos;
        recordPos = transform.localPosition;
        targetMovePos = transform.localPosition;

        // The panel resting at x 0 publishes its index as the centre index that other panels order
        // from.
        if (transform.localPosition.x == 0)
        {
            this.gameData.PhotoStudioCenterImageIndex = selfBgIndex;
        }
    }

    private void InitShowTexUv()
    {
        if (selfImage.texture == null)
        {
            return;
        }
        Debug.LogError("----- InitShowTexUv " + selfImage.texture.name + "  " + selfImage.texture.width + "   " + selfImage.texture.height);

        // Crops the texture to fill the panel without stretching. Example: for a 1366×768 panel
        // and a 1000×1000 texture, the texture is the taller one; scaled to the panel width it is
        // 1366 tall, so the uv height is 768/1366 ≈ 0.562, centred at y ≈ 0.219.
        bool tIsHeightLength = (float)selfImage.texture.height / (float)selfImage.texture.width > imageHeight / imageWidth;
        Rect tRect = new Rect(0, 0, 1, 1);
        if (tIsHeightLength)
        {
            float tWidthBefore = imageWidth / selfImage.texture.width * selfImage.texture.height;
            tRect.height = imageHeight / tWidthBefore;
            tRect.y = Mathf.Abs(1 - tRect.height) / 2;
        }
        else
        {
            float tHeiBefore = imageHeight / selfImage.texture.height * selfImage.texture.width;
            tRect.width = imageWidth / tHeiBefore;
            tRect.x = Mathf.Abs(1 - tRect.width) / 2;
        }
        selfImage.uvRect = tRect;
    }

    void ChangeImageBgByIndex()
    {
        // isChangeTex is −1, 0 or 1, as set by CorrectPos; the index steps three the opposite way
        // and then wraps. Example: with 5 images, index 4 and isChangeTex −1, the index becomes 7,
        // which wraps to 2.
        selfBgIndex -= isChangeTex * 3;
        if (selfBgIndex < 0)
        {
            selfBgIndex += gameData.listPhotoImageData.Count;
        }
        else if (selfBgIndex >= gameData.listPhotoImageData.Count)
        {
            selfBgIndex -= gameData.listPhotoImageData.Count;
        }
        tallenorAssetData = gameData.listPhotoImageData[selfBgIndex];
        ChangeBgImage();
    }

    /// <summary>
    /// True while Update eases the panel after a release.
    /// </summary>
    bool isAdapting;
    int isChangeTex = 0;
    bool hasCorrectPos;
    /// <summary>
    /// Lets only the first end event of a drag act; the next move event clears it.
    /// </summary>
    bool isProcessEnd;
    int moveDir = 0;//right:1, left:-1, default:0
    private void Update()
    {
        if (isAdapting)
        {
            // Arrival is judged on absolute x within one unit. On arrival the panel snaps to the
            // target and that becomes the new rest slot.
            if (Mathf.Abs(Mathf.Abs(transform.localPosition.x) - Mathf.Abs(targetMovePos.x)) < 1)
            {
                isAdapting = false;
                transform.localPosition = targetMovePos;
                recordPos = transform.localPosition;
                if (targetMovePos.x == 0)
                {
                    this.gameData.PhotoStudioCenterImageIndex = selfBgIndex;
                }
            }
            else
            {
                // While easing, a panel that overshoots one width plus 30% of the screen width in
                // its direction of travel is wrapped, as during a drag.
                if (moveDir > 0)
                {
                    if (transform.localPosition.x > imageWidth + Screen.width * 0.3f)
                    {
                        CorrectPos(false);
                    }
                }
                if (moveDir < 0)
                {
                    if (transform.localPosition.x < -imageWidth - Screen.width * 0.3f)
                    {
                        CorrectPos(true);
                    }
                }
                // Lerping by deltaTime × 10 closes that fraction of the remaining gap each frame,
                // about a sixth at 60 fps, so the motion slows near the target.
                this.transform.localPosition = Vector3.Lerp(transform.localPosition, targetMovePos, Time.deltaTime * 10);
            }
        }
    }

    private void OnPosMoveEvent(Vector3 pDeltaPos, bool isEnd)
    {
        if (isEnd)
        {
            Resources.UnloadUnusedAssets();
            if (isProcessEnd)
            {
                return;
            }
            isProcessEnd = true;
            isAdapting = true;
            // A release beyond 30% of the screen width moves the slot one width in the drag's
            // direction; shorter drags snap back. Example: on a 1920-wide screen the threshold is
            // 576, so a delta x of −700 targets one width left.
            if (Mathf.Abs(pDeltaPos.x) > Screen.width * 0.3f)
            {
                int bMove = pDeltaPos.x > 0 ? 1 : -1;
                moveDir = bMove;
                targetMovePos = recordPos;
                targetMovePos.x += imageWidth * bMove;
                recordPos = targetMovePos;
            }
            else
            {
                targetMovePos = recordPos;
            }
        }
        else
        {
            isProcessEnd = false;
            // Deltas are applied straight to the position. Easing is switched off so Update
            // doesn't pull against the drag.
            this.targetMovePos = transform.localPosition;
            targetMovePos.x += pDeltaPos.x * 1.0f;
            this.transform.localPosition = targetMovePos;
            if (pDeltaPos.x > 0)
            {
                if (transform.localPosition.x > imageWidth + Screen.width * 0.3f)
                {
                    CorrectPos(false);
                }
            }
            if (pDeltaPos.x < 0)
            {
                if (transform.localPosition.x < -imageWidth - Screen.width * 0.3f)
                {
                    CorrectPos(true);
                }
            }
            isAdapting = false;
        }
    }

    void CorrectPos(bool pIsMoveLeft)
    {
        // Moving left past the threshold shifts the position, target and rest slot three widths
        // right and raises the index by three; moving right does the reverse. moveDir is cleared
        // so easing won't wrap again in the same move.
        int tBeMove = pIsMoveLeft ? 1 : -1;
        moveDir = 0;
        transform.localPosition += imageWidth * 3 * Vector3.right * tBeMove;
        targetMovePos += imageWidth * 3 * Vector3.right * tBeMove;
        recordPos += imageWidth * 3 * Vector3.right * tBeMove;

        isChangeTex = -tBeMove;
        ChangeBgUIImage();
    }

    private void ChangeBgUIImage()
    {
        // Nothing is reloaded unless CorrectPos set a direction; the flag is reset after the
        // reload.
        if (isChangeTex == 0)
        {
            return;
        }
        ChangeImageBgByIndex();
        isChangeTex = 0;
    }

    private void ChangeBgImage()
    {
        Texture2D plocalTexture = null;
        Debug.LogWarning(transform.name + " " + tallenorAssetData.targetCategoryType);
        // Texture entries load their first image path from Resources synchronously. Album entries
        // read a local file through WWW in a coroutine. Any other category leaves the current
        // texture.
        if (tallenorAssetData.targetCategoryType == AssetCategoryType.Photo_BgTxture)
        {
            plocalTexture = Resources.Load(tallenorAssetData.AssetsHolder.imageHolderList[0].imagePath, typeof(Texture2D)) as Texture2D;
            if (plocalTexture != null && selfImage != null)
            {
                selfImage.texture = plocalTexture;
                InitShowTexUv();
            }
        }
        else if (tallenorAssetData.targetCategoryType == AssetCategoryType.Photo_AlbumImage)
        {
            StartCoroutine(ProcessDownloadImageByAlbum());
        }
    }

    IEnumerator ProcessDownloadImageByAlbum()
    {
        Texture2D pTexture = null;
        string pHeadString = Application.platform == RuntimePlatform.Android ? "file://" : "file://";

        string pIconPath = pHeadString + tallenorAssetData.targetIconPaths[0];
        WWW www = new WWW(pIconPath);
        yield return www;
        // On error the previous texture stays shown.
        if (www.error != null)
        {
            Debug.LogWarning("www error : " + www.error);
        }
        else
        {
            pTexture = www.texture;
        }
        // selfImage can be null if the view unregistered while the load was pending.
        if (pTexture != null && selfImage != null)
        {
            selfImage.texture = pTexture;
            InitShowTexUv();
        }
        www.Dispose();
    }
}
