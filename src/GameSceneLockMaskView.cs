using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

/// <summary>
/// The mask over a paid scene entered unpaid. It takes every touch on the scene and leads to the
/// mini store, by itself the given seconds after it is asked to, and on every tap.
/// </summary>
public class GameSceneLockMaskView : GameView, IPointerClickHandler
{
	[Inject]
	public GameMainController mainController { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
		TallenorSignals.sceneLockAutoToMiniStore.AddListener(AutoToMiniStore);
	}

	protected override void OnUnRegister()
	{
		TallenorSignals.sceneLockAutoToMiniStore.RemoveListener(AutoToMiniStore);
		base.OnUnRegister();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		mainController.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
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
