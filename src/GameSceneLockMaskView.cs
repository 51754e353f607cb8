using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

/// <summary>
/// The mask over a paid scene entered unpaid. It takes every touch on the scene and leads to the
/// mini store, by itself the given seconds after it is asked to, and on every tap. The back key
/// does not close it: it leaves the scene as the scene's own back key does.
/// </summary>
public class GameSceneLockMaskView : GameView, IPointerClickHandler, IBackButtonListener
{
	[Inject]
	public GameMainController mainController { get; set; }

	[Inject]
	public IBackButtonService backButtonService { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
		TallenorSignals.sceneLockAutoToMiniStore.AddListener(AutoToMiniStore);
	}

	// Once the modality manager has added the mask, so the back key comes here before the mask's
	// own close.
	protected override void Start()
	{
		base.Start();
		backButtonService.AddListener(this);
	}

	protected override void OnUnRegister()
	{
		backButtonService.RemoveListener(this);
		TallenorSignals.sceneLockAutoToMiniStore.RemoveListener(AutoToMiniStore);
		base.OnUnRegister();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		mainController.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
	}

	public bool HandleBackButtonPress()
	{
		return FindObjectOfType<GameSceneManagerBase>().HandleBackButtonPress();
	}

	private void AutoToMiniStore(int pDelay)
	{
		StartCoroutine(OpenMiniStore(pDelay));
	}

	private IEnumerator OpenMiniStore(float pDelay)
	{
		yield return new WaitForSeconds(pDelay);
		OnPointerClick(null);
	}
}
