using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using TabTale;

using UnityEngine.UI;

/// <summary>
/// Shows the sprite of the current pick and refreshes it whenever the pick changes.
/// </summary>
public class ShowPhotoView : GameView
{

	[Inject]
	public GameData mData { get; set; }

	[Inject]
	public SelectPhotoChangeSignal mSelectPhotoChangeSingnal{ get; set; }


	private Image mImage;

	// Override this method to execute code in the View Awake event.
	protected override void Awake()
	{
		base.Awake();
	}

	// Override this method to execute code in the View Start event.
	protected override void Start()
	{
		base.Start();

		mImage = GetComponent<Image> ();
		mImage.sprite = mData.getCurPhotoSprite ();
	}

	// Override this method to not have your View automatically registered to the Signal this method references.
	protected override void OnRegister()
	{
		base.OnRegister();
		mSelectPhotoChangeSingnal.AddListener (selectPhotoChange);
	}

	// Override this method to not have your View automatically unregistered from the Signal your References reference.
	protected override void OnUnRegister()
	{
		mSelectPhotoChangeSingnal.RemoveListener (selectPhotoChange);
		base.OnUnRegister();
	}

	void selectPhotoChange(PhotoIndex pSelectPhotoIndex)
	{
		// Reads the current photo from GameData, so the argument is not needed.
		mImage.sprite = mData.getCurPhotoSprite ();
	}
}
