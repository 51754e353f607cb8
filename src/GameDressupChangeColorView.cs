/*
 * A colour swatch button plus the two signals it uses, one carrying the chosen colour and one
 * carrying a ChangeColorType command. Every swatch listens for commands. Appear and Disappear
 * tween its parent's scale, UnSelect clears the highlight and BeDefault highlights only the White
 * swatch. A click first broadcasts UnSelect so the other swatches clear their highlight, then
 * highlights itself and sends its colour.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine.EventSystems;
using TabTale;

public class ChangeColorSignal : Signal<Color>
{
	public ChangeColorSignal()
	{
	}
}

public class ChangeColorButtonSignal : Signal<ChangeColorType>
{
	public ChangeColorButtonSignal()
	{
	}
}

public class GameDressupChangeColorView : GameView, IPointerClickHandler
{
	public ChangeColorType targetColorType;

	public bool isSelect;

	public GameObject selectEffectObj;
	
	public Color targetChangeColor = Color.white;

	public Transform parentTrans;

	[Inject]
	public ChangeColorSignal changeColorSignal
	{
		get;
		set;
	}

	[Inject]
	public ChangeColorButtonSignal changeColorButtonSignal
	{
		get;
		set;
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		this.selectEffectObj.SetActive (this.isSelect);
		if (this.parentTrans == null)
		{
			this.parentTrans = this.transform.parent;
		}
		// The parent starts at zero scale, so swatches stay hidden until an Appear command grows
		// them.
		this.parentTrans.localScale = Vector3.zero;
		this.changeColorButtonSignal.AddListener(this.OnChangeStatusEvent);
	}

	protected override void OnUnRegister()
	{
		this.changeColorButtonSignal.RemoveListener(this.OnChangeStatusEvent);
		base.OnUnRegister();
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		// Dispatching before setting isSelect makes this swatch clear itself too, and then
		// re-select itself on the next line.
		this.changeColorButtonSignal.Dispatch(ChangeColorType.UnSelect);
		this.isSelect = true;
		this.selectEffectObj.SetActive (this.isSelect);
		if (this.isSelect)
		{
			this.changeColorSignal.Dispatch(this.targetChangeColor);
		}
	}

	private void OnChangeStatusEvent(ChangeColorType pStatus)
	{
		switch(pStatus)
		{
		case ChangeColorType.Appear:
			// Both tweens take 0.2 seconds; easeOutBack overshoots slightly when appearing, and
			// easeInBack pulls back before shrinking.
			LeanTween.scale(this.parentTrans.gameObject,Vector3.one,0.2f).setEase(LeanTweenType.easeOutBack);
			break;
		case ChangeColorType.Disappear:
			LeanTween.scale(this.parentTrans.gameObject,Vector3.zero,0.2f).setEase(LeanTweenType.easeInBack);
			break;
		case ChangeColorType.UnSelect:
			// pStatus is always UnSelect here, so every swatch whose targetColorType is not
			// UnSelect drops its highlight.
			if(pStatus != this.targetColorType)
			{
				this.isSelect = false;
				this.selectEffectObj.SetActive (this.isSelect);
			}
			break;
		case ChangeColorType.BeDefault:
			this.isSelect = (this.targetColorType == ChangeColorType.White);
			this.selectEffectObj.SetActive (this.isSelect);
			break;
		}
	}
}
