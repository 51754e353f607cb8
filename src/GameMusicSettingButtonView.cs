/*
 * Toggles background music through a button image. On registration isOn is read from
 * GamePluginManager.MusicIsOn, overriding the inspector value, and applied at once. Each click
 * flips it, stores it back and applies it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

public class GameMusicSettingButtonView : TabTale.GameView,IPointerClickHandler
{
	public Sprite switchSprite;
	public bool isOn = true;

	private Sprite recordSprite;
	private Image targetImage;

	[Inject]
	public TabTale.SoundManager soundManager{get;set;}

	[Inject]
	public GamePluginManager pluginMgr{get;set;}
	
	protected override void OnRegister ()
	{
		base.OnRegister ();
		targetImage = transform.GetComponent<Image>();
		// The sprite present at registration stands for the on state, and switchSprite shows off.
		recordSprite = targetImage.sprite;
		isOn = pluginMgr.MusicIsOn;
		SetImageStatus();
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
	}
	
	public void OnPointerClick (PointerEventData eventData)
	{
		OnClick();
	}

	public void OnClick()
	{
		isOn = !isOn;
		pluginMgr.MusicIsOn = isOn;
		SetImageStatus();
	}

	private void SetImageStatus()
	{
		targetImage.sprite = isOn?recordSprite:switchSprite;
		targetImage.SetNativeSize();
		// On unmutes all layers and loops the cover music on the Music layer. Off stops the Main
		// layer and mutes every layer.
		if (isOn)
		{
			soundManager.UnMuteAllLayers(true);
			soundManager.PlaySound(CustomSoundMapping.Map.CoverBgMusic, SoundLayer.Music, true);
		}
		else
		{
			soundManager.StopSoundLayer(SoundLayer.Main);
			soundManager.MuteAllLayers();
		}
	}
}
