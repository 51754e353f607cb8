/*
 * Captures what the attached camera sees into GameData's photo slots. TakePhotos renders the
 * camera offscreen through CaptureScreen and writes the result as a PNG to the slot's path. It
 * then dispatches PhotoSpriteChangeSingnal with the slot and its sprite.
 */
using System.Collections;
using UnityEngine;
using TabTale;

public class CoverShootCameraPhotoView : GameView
{
	[Inject]
	public GameMainController gameMainController {get; set;}

	[Inject]
	public GamePluginManager gamePluginManager {get; set;}

	[Inject]
	public GameData gameData {get; set;}

	[Inject]
	public PhotoSpriteChangeSingnal photoSpriteChangeSingnal {get; set;}


	protected override void Awake()
	{
		base.Awake();	
	}
	
	protected override void Start()
	{
		base.Start();	
	}

	
	protected override void OnRegister()
	{
		base.OnRegister();
	}
	
	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}

	/// <summary>
	/// The shoot: a second apart, a photo of the posing character into each of GameData's photo
	/// slots, each shown as it is taken.
	/// </summary>
	public IEnumerator TakePhotos()
	{
		foreach (PhotoIndex tIndex in new PhotoIndex[] { PhotoIndex.Photo0_ID, PhotoIndex.Photo1_ID, PhotoIndex.Photo2_ID })
		{
			yield return new WaitForSeconds(1.0f);
			// Needs a Camera on this same object; the file is written before the dispatch, so the
			// sprite is fetched after the new image is on disk.
			System.IO.File.WriteAllBytes(gameData.PhotoPath(tIndex), CaptureScreen(GetComponent<Camera>(), Screen.width, Screen.height).EncodeToPNG());
			photoSpriteChangeSingnal.Dispatch(tIndex, gameData.getPhotoSprite(tIndex));
		}
	}

	private Texture2D CaptureScreen( Camera pCamera, int pWidth, int pHeight)
	{   
		// The camera renders once into a temporary screen-sized render texture with a 24-bit depth
		// buffer. Making it active lets ReadPixels copy it, and clearing targetTexture and active
		// afterwards sends the camera back to the screen.
		Texture2D pTexture2D = new Texture2D (pWidth, pHeight, TextureFormat.RGB24, false);
		
		RenderTexture pRenderTexture = new RenderTexture (pWidth, pHeight, 24);
		pCamera.targetTexture = pRenderTexture;
		pCamera.Render();
		
		RenderTexture.active = pRenderTexture;
		pTexture2D.ReadPixels (new Rect (0, 0, pWidth, pHeight), 0, 0);	
		
		pCamera.targetTexture = null;
		RenderTexture.active = null;
		pRenderTexture.Release();
		Object.Destroy(pRenderTexture);

		return pTexture2D;
	}

}
