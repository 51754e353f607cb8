/*
 * Shows a live camera feed as a photo background, from the front or back camera as chosen by
 * selfBgType. On register it finds a device of that facing. When the init signal names its type,
 * it restarts a WebCamTexture on that device and displays it; when the image background type is
 * chosen, it stops and destroys the feed. Update sizes the panel to the canvas once the aspects
 * match, crops the feed's uv once its size stops changing, and mirrors the panel per orientation
 * using factors from the plugin manager. The texture is static, so all instances share one feed.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class GamePhotoRealBgImageView : GameView
{
    public PhotoBgType selfBgType;

	private RawImage selfImage;
    /// <summary>
    /// Shared across instances. Stopping it in one view stops the other's, and PrepareWebCamTexture
    /// won't create a second feed while one exists.
    /// </summary>
    private static WebCamTexture webCamTexture;

    private float imageWidth = 1366;
	private float imageHeight = 768;
    private bool initImageScale;

    /// <summary>
    /// Stays empty when no device matches, and then no feed is ever created.
    /// </summary>
    private string webCamDeviceName = String.Empty;
    private bool isSelfType;
    private bool webCamScaled;
    private bool isAdapting;
    /// <summary>
    /// Last feed size seen. The crop is recomputed only once two consecutive frames report the same
    /// size.
    /// </summary>
    private Vector2 tempWebCamSize = Vector2.zero;
    /// <summary>
    /// Orientation the scale was last set for. It starts at the enum's default value.
    /// </summary>
    private ScreenOrientation selfOrientation;
    [Inject]
    public GamePluginManager pluginManager { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();
        selfImage = GetComponent<RawImage>();
        selfImage.color = Color.white;
        TallenorSignals.PhotoInitBgImageByTypeSignal.AddListener(InitBgImageEvent);
        CheckWebCamDeviceAvailable();
    }

    protected override void OnUnRegister()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            Destroy(webCamTexture);
            webCamTexture = null;
        }
        TallenorSignals.PhotoInitBgImageByTypeSignal.RemoveListener(InitBgImageEvent);
        base.OnUnRegister();
    }

    private void CheckWebCamDeviceAvailable()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
        foreach (WebCamDevice tDevice in devices)
        {
            // If several devices match the wanted facing, the last one listed wins.
            if (this.selfBgType == PhotoBgType.RealBg_FrontCamera && tDevice.isFrontFacing)
            {
                this.webCamDeviceName = tDevice.name;
            }
            else if (this.selfBgType == PhotoBgType.RealBg_BackCamera && !tDevice.isFrontFacing)
            {
                this.webCamDeviceName = tDevice.name;
            }
        }
    }

    private void PrepareWebCamTexture()
    {
        if (String.IsNullOrEmpty(webCamDeviceName))
        {
            return;
        }
        if (webCamTexture != null)
        {
            return;
        }
        // Screens wider than 1024 request half their size. Example: 2048×1536 requests 1024×768 at
        // 12 fps, while a 1024-wide screen requests its full size.
        int requestWidth = Screen.width > 1024 ? (int)(Screen.width * 0.5f) : Screen.width;
        int requestHeight = Screen.width > 1024 ? (int)(Screen.height * 0.5f) : Screen.height;
        int requestFPS = 12;
        tempWebCamSize = Vector2.zero;

        // Resetting these makes Update wait for the new feed's size to settle before cropping.
        webCamScaled = false;
        webCamTexture = new WebCamTexture(webCamDeviceName, requestWidth, requestHeight, requestFPS);
    }

    private void InitBgImageEvent(PhotoBgType pType, bool pNeedOrder)
    {
        isSelfType = pType == selfBgType;

        var tPos = transform.localPosition;
        tPos.y = isSelfType ? 0 : 1000;
        transform.localPosition = tPos;
        if (!isSelfType)
        {
            // Another camera type doesn't release the feed here, because that view's own init
            // tears down and recreates the shared texture.
            if (pType == PhotoBgType.ImageBg)
            {
                //Release Webcame
                if (webCamTexture != null)
                {
                    webCamTexture.Stop();
                    Destroy(webCamTexture);
                    webCamTexture = null;
                }
            }
            isAdapting = false;
        }
        else
        {
            isAdapting = true;

            // Any existing feed, possibly on the other camera, is torn down first so a new one is
            // created for this device.
            if (webCamTexture != null)
            {
                webCamTexture.Stop();
                Destroy(webCamTexture);
                webCamTexture = null;
            }

            PrepareWebCamTexture();

            if (webCamTexture != null)
            {
                selfImage.texture = webCamTexture;
                webCamTexture.Play();
            }
        }
    }

    private void InitImageScale()
    {
        if (initImageScale)
        {
            return;
        }

        CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
        imageWidth = canvasScaler.gameObject.GetComponent<RectTransform>().GetWidth();
        imageHeight = canvasScaler.gameObject.GetComponent<RectTransform>().GetHeight();

        float defaultRadio = imageHeight / imageWidth;
        float screenRadio = Screen.height / (float)Screen.width;
        if (Mathf.Abs(defaultRadio - screenRadio) > 0.001f)
        {
            return;
        }
        this.initImageScale = true;
        // The panel extends 2 units past the canvas on each side.
        this.GetComponent<RectTransform>().offsetMin = new Vector2(-imageWidth / 2 - 2, -imageHeight / 2 - 2);
        this.GetComponent<RectTransform>().offsetMax = new Vector2(imageWidth / 2 + 2, imageHeight / 2 + 2);

        var tPos = transform.localPosition;
        tPos.y = isSelfType ? 0 : 1000;
        transform.localPosition = tPos;
    }

    void Update()
    {
        // Runs every frame until the canvas aspect matches the screen's within 0.001.
        InitImageScale();

        if (!isAdapting)
        {
            return;
        }

        if (webCamTexture != null)
        {
            // A feed can report a different size after Play. Each change resets the flag, so
            // cropping waits for a stable size.
            if (tempWebCamSize.x != webCamTexture.width || tempWebCamSize.y != webCamTexture.height)
            {
                tempWebCamSize.x = (float)webCamTexture.width;
                tempWebCamSize.y = (float)webCamTexture.height;
                webCamScaled = false;
            }
            else
            {
                if (!webCamScaled)
                {
                    Rect tRect = new Rect(0, 0, 1, 1);
                    // Example: a 640×480 feed on a 1366×768 panel is the taller one. Scaled to the
                    // panel width it is 1024.5 tall, so the uv height is ≈ 0.750, centred at y
                    // 0.125.
                    bool tIsHeightLength = (float)webCamTexture.height / (float)webCamTexture.width > imageHeight / imageWidth;
                    if (tIsHeightLength)
                    {
                        float tWidthBefore = imageWidth / webCamTexture.width * webCamTexture.height;
                        tRect.height = imageHeight / tWidthBefore;
                        tRect.y = Mathf.Abs(1 - tRect.height) / 2;
                    }
                    else
                    {
                        float tHeiBefore = imageHeight / webCamTexture.height * webCamTexture.width;
                        tRect.width = imageWidth / tHeiBefore;
                        tRect.x = Mathf.Abs(1 - tRect.width) / 2;
                    }
                    this.selfImage.uvRect = tRect;

                    webCamScaled = true;
                }
            }
        }

        // The orientation checks run only when the screen orientation has changed since the scale
        // was last set.
        if (selfOrientation == Screen.orientation)
        {
            return;
        }

        // Each check returns at once unless it matches this view's camera. For any other type the
        // orientation is never recorded, so both calls repeat each frame.
        CheckFrontCamOritentation();
        CheckoutBackCamOrientation();
    }

    void CheckFrontCamOritentation()
    {
        if (selfBgType != PhotoBgType.RealBg_FrontCamera)
        {
            return;
        }
        selfOrientation = Screen.orientation;
        Vector3 scale = transform.localScale;
        switch (selfOrientation)
        {
            // Landscape left uses the plugin factors as given and landscape right negates both
            // axes, a half-turn relative to left. Other orientations keep the current scale.
            case ScreenOrientation.LandscapeLeft:
                scale.x = 1 * pluginManager.FrontCamScaleXReverse;
                scale.y = 1 * pluginManager.FrontCamScaleYReverse;
                break;
            case ScreenOrientation.LandscapeRight:
                scale.x = -1 * pluginManager.FrontCamScaleXReverse;
                scale.y = -1 * pluginManager.FrontCamScaleYReverse;
                break;
        }
        transform.localScale = scale;
    }

    void CheckoutBackCamOrientation()
    {
        if (selfBgType != PhotoBgType.RealBg_BackCamera)
        {
            return;
        }
        selfOrientation = Screen.orientation;
        Vector3 scale = transform.localScale;
        switch (selfOrientation)
        {
            // The back camera inverts y in landscape left; landscape right negates both axes of
            // that.
            case ScreenOrientation.LandscapeLeft:
                scale.x = 1 * pluginManager.BackCamScaleXReverse;
                scale.y = -1 * pluginManager.BackCamScaleYReverse;
                break;
            case ScreenOrientation.LandscapeRight:
                scale.x = -1 * pluginManager.BackCamScaleXReverse;
                scale.y = 1 * pluginManager.BackCamScaleYReverse;
                break;
        }
        transform.localScale = scale;
    }
}
