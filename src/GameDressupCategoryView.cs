/*
 * A category tab button that shows a normal or a selected sprite. On register it records the
 * sprites it starts with and subscribes to an init signal, which supplies its category data, and
 * to the shared category-select signal. A click makes this category current on the dress
 * controller and broadcasts its data. Every tab then compares category names and switches to its
 * selected or normal sprites. Clicks and click sounds are ignored while
 * gameData.processNewCategoryItem is set or the tab is already selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TabTale;
using strange.extensions.signal.impl;

public class GameDressupCategoryView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	private Sprite recordSprite;

	public Sprite selectSprite;

	private Image targetImage;

	private bool isSelect;

	public Image contentImage;
	public Sprite contentSelectSprite;
	private Sprite contentSprite;

	public GameDressupCategoryView()
	{
	}

	[Inject]
	public InitUICategoryButtonSignal initCategoryButtonSignal
	{
		get;
		set;
	}

	[Inject]
	public TallenorUICategoryData selfCategoryData
	{
		get;
		set;
	}

	[Inject]
	public GamePlayerDressController dressController
	{
		get;
		set;
	}

	[Inject]
	public SoundManager soundManager
	{
		get;
		set;
	}

	[Inject]
	public GameData gameData
	{
		get;
		set;
	}

	protected override void OnRegister()
	{
		base.OnRegister();
		this.targetImage = base.transform.GetComponent<Image>();
		// The starting sprite is kept as the unselected look, restored whenever another category
		// is chosen.
		this.recordSprite = this.targetImage.sprite;

		if(this.contentImage != null) 
		{
			// Captured only when a content image is assigned, so the swap in
			// CategoryButtonSelectEvent is guarded the same way.
			this.contentSprite = this.contentImage.sprite;
		}
		
		this.initCategoryButtonSignal.AddListener(this.InitCategoryButton);
		TallenorSignals.uiCategorySelectSignal.AddListener(this.CategoryButtonSelectEvent);
	}

	protected override void OnUnRegister()
	{
		TallenorSignals.uiCategorySelectSignal.RemoveListener(this.CategoryButtonSelectEvent);
		base.OnUnRegister();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (this.gameData.processNewCategoryItem || this.isSelect)
		{
			return;
		}
		this.soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		OnClick ();
	}

	public void OnClick()
	{
		if (this.gameData.processNewCategoryItem || this.isSelect)
		{
			return;
		}
		// The current category is set before the broadcast, so item buttons reacting to the change
		// see the new category.
		this.dressController.currentCategory = this.selfCategoryData.categoryName;
		TallenorSignals.uiCategorySelectSignal.Dispatch(this.selfCategoryData);
	}

	private void InitCategoryButton(TallenorUICategoryData pTargetData)
	{
		this.selfCategoryData = pTargetData;
		// Unsubscribing after the first call keeps the first data received, so later init
		// dispatches do not rebind this tab.
		this.initCategoryButtonSignal.RemoveListener(this.InitCategoryButton);
	}

	private void CategoryButtonSelectEvent(TallenorUICategoryData pTargetData)
	{
		bool flag = pTargetData.categoryName == this.selfCategoryData.categoryName;
		// Returning early when the state is unchanged avoids reassigning sprites, for example when
		// an unselected tab hears about another unselected category.
		if (flag == this.isSelect)
		{
			return;
		}
		this.isSelect = flag;
		this.targetImage.sprite = ((!flag) ? this.recordSprite : this.selectSprite);

		if(this.contentImage != null) 
		{
			this.contentImage.sprite = ((!flag) ? this.contentSprite : this.contentSelectSprite);
		}
	}
}
