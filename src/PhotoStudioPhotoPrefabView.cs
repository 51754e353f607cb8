/*
 * Shows a snapshot of the main camera in a popup sized to the screen's aspect ratio, and writes
 * the same image as a PNG to the plugin manager's screenshot path. Start captures and saves the
 * image, subscribes to button clicks and plays a scale-in tween. A save click dispatches the saved
 * path to the album signal, and prefabViewDisAppear scales the popup out and then closes the
 * modal. On unregister the click listener is removed and unused assets are unloaded.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections;
using strange.extensions.context.api;
using System.Collections.Generic;

public class PhotoStudioPhotoPrefabView : GameView
{

	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal {get;set;}
	
	[Inject]
	public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal {get;set;}

	[Inject]
	public GamePluginManager gamePluginManager { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	public Image mCloseBtnImage;

	public Image mPhotoImageBG;

	public RawImage mPhotoImage;

	protected override void Awake ()
	{
		base.Awake ();
		// Width that matches the screen's aspect ratio at the background's current height; e.g. a
		// 1024x768 screen with a 600-high background gives 800.
		float imageWidth = Screen.width * (mPhotoImageBG.rectTransform.GetHeight() / Screen.height);
		mPhotoImageBG.rectTransform.SetWidth(imageWidth);
		float defaultImageWidth1 = Screen.width * (mPhotoImage.rectTransform.GetHeight() / Screen.height);
		// Gives the photo the same aspect-ratio width, plus 34 scaled by the ratio of that width
		// to the photo's current width.
		mPhotoImage.rectTransform.SetWidth(defaultImageWidth1+34f*(defaultImageWidth1/mPhotoImage.rectTransform.GetWidth()));
		// Sets the close button's x to half the background width minus 16 and keeps its y.
		mCloseBtnImage.rectTransform.localPosition = new Vector3(imageWidth/2 - 16f,mCloseBtnImage.rectTransform.localPosition.y,0);
	}

	protected override void Start ()
	{
		base.Start ();
		Texture2D tempTexture = CaptureScreen(Camera.main, (int)(Screen.width * 0.5f),(int)(Screen.height * 0.5f));
		mPhotoImage.texture = tempTexture;

		var saveBytes = tempTexture.EncodeToPNG();
		System.IO.File.WriteAllBytes(gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"), saveBytes);

		commonIdButtonSignal.AddListener (ProcessButtonClicks);
		prefabViewAppear ();
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
	}

	protected override void OnUnRegister ()
	{
		commonIdButtonSignal.RemoveListener (ProcessButtonClicks);
        Resources.UnloadUnusedAssets();
		base.OnUnRegister ();
	}
	
	//设置出现动画
	private void prefabViewAppear ()
	{
		UnityEngine.Debug.LogWarning ("Photo_ScreenShot_Appear "+Time.unscaledTime);
		transform.localScale = Vector3.zero;
		LeanTween.scale (gameObject, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
	}
	
	//设置销毁动画
	public void prefabViewDisAppear ()
	{
		StartCoroutine (showDisAppear ());
	}

	private IEnumerator showDisAppear ()
	{
		LeanTween.scale (gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true);
		yield return new WaitForSeconds (0.5f);
		gameObject.GetComponent<AppModalView>().Close();
	}

	private Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
	{
		// ReadPixels copies from RenderTexture.active, so the camera renders into this target and
		// the target is made active before reading. Both are reset afterwards so normal rendering
		// resumes.
		RenderTexture tempTexture = new RenderTexture(pWidth, pHeight, 24);
		tempTexture.isCubemap = false;
		tempTexture.generateMips = false;
		tempTexture.useMipMap = false;
		pCamera.targetTexture = tempTexture;
		
		pCamera.Render();
		
		RenderTexture.active = tempTexture;
		Texture2D tempTexture2d = new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);
		tempTexture2d.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
		tempTexture2d.Apply();
		pCamera.targetTexture = null;
		RenderTexture.active = null;
		tempTexture.Release();
		UnityEngine.Object.Destroy(tempTexture);
		
		return tempTexture2d;
	}

	//处理按钮点击
	private void ProcessButtonClicks (GameButtonID pTargetId)
	{
		switch (pTargetId) {
		case GameButtonID.Photo_SavePhoto:
			// processSaveImage guards against repeated saves: while it is set, further save clicks
			// do nothing.
			if (!gamePluginManager.processSaveImage)
			{				
				gamePluginManager.processSaveImage = true;
				soundManager.PlaySound(new List<string>{"1.01"},SoundLayer.Main);
				photoAlbumSaveImageSignal.Dispatch(gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"));
			}			
			break;
		}
	}
}
