/*
 * Waits delayTime seconds after registration, then slides targetDestoryObj to toPos, destroys it
 * and dispatches the dance category signal with targetDanceStep and "none". While the pointer is
 * over this view the countdown is held, and leaving restarts it from the full delay.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

public class AutoDestoryUIView : GameView, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	public float delayTime = 2f;
	public UnityEngine.GameObject targetDestoryObj;
	public UnityEngine.Vector3 toPos = UnityEngine.Vector3.zero;
	private float recordTime;
	/// <summary>
	/// Set once the countdown fires so the tween and signal happen only once; also set while
	/// hovered to pause the countdown.
	/// </summary>
	private bool worked;
	public bool afterMove;
	public DanceStep targetDanceStep;

	[Inject]
	public GameData gameData { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
		this.recordTime = UnityEngine.Time.time + this.delayTime;
	}

	protected override void OnUnRegister()
	{
		this.targetDestoryObj = null;
		base.OnUnRegister();
	}

	private void Update()
	{
		if (this.worked)
			return;
		if (this.recordTime < UnityEngine.Time.time)
		{
			this.worked = true;
			LeanTween.moveLocal(this.targetDestoryObj, this.toPos, this.afterMove ? 0.2f : 0.1f).setDestroyOnComplete(true);
			this.gameData.curDanceCategorySelectSignal.Dispatch(this.targetDanceStep, "none");
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		this.worked = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		this.recordTime = UnityEngine.Time.time + this.delayTime;
		this.worked = false;
	}
}
