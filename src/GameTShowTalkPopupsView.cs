using UnityEngine;
using TabTale;
using UnityEngine.UI;

/// <summary>
/// Animates a popup in. It scales and/or moves a child named PopupContent, or the whole object if
/// that child is missing. Awake sets the starting scale before the first frame. Start then tweens
/// to endScale and endMove according to isScale and isMove, and both can run together.
/// </summary>
public class GameTShowTalkPopupsView : GameView {
	public bool isScale;//等比
	public bool isMove;//平移
	private Transform mainContest;
	public Vector3 startScale = Vector3.zero;//开始的等比
	public Vector3 endScale = Vector3.one;//结束的等比
	public float scaleTime = 1f ;//等比时间
	public LeanTweenType scaleType = LeanTweenType.once;//等比类型
	public Vector3 startMove = Vector3.zero;//开始的位移
	public Vector3 endMove = Vector3.zero;//结束的位移
	public float moveTime = 1f; //平移时间
	public LeanTweenType moveType = LeanTweenType.easeOutBack;//平移类型
	
	protected override void Awake()
	{
		base.Awake ();
		// Only a direct child with this exact name is found; otherwise every tween acts on the
		// root object.
		mainContest = transform.FindChild ("PopupContent");
		if (mainContest == null) {
			// Starting at startScale, zero by default, keeps the popup invisible until the scale
			// tween runs; with isScale off it starts at endScale instead.
			gameObject.transform.localScale = isScale ? startScale : endScale;				
		} else {
			// The same starting scale rule is applied here to the content child rather than the
			// root.
			mainContest.localScale = isScale ? startScale : endScale;
		}
	}
	protected override void Start () {
		base.Start ();
		// Both tweens ignore the time scale, so they still play while Time.timeScale is 0.
		if (isScale) {
			scale ();				
		}
		if (isMove) {
			move ();				
		}
	}

	#region Signals

	protected override void OnRegister()
	{
		base.OnRegister ();
	}
	protected override void OnUnRegister()
	{
		base.OnUnRegister ();
	}
	#endregion

	private void move() {
		if (mainContest == null) {
			// The position jumps to startMove only here in Start, so until then the content sits
			// where the scene placed it. When isMove is off, the position is never touched.
			gameObject.transform.localPosition = startMove;
			LeanTween.moveLocal(gameObject, endMove, moveTime).setIgnoreTimeScale(true).setEase(moveType);				
		} else {
			mainContest.localPosition = startMove;
			LeanTween.moveLocal(mainContest.gameObject, endMove, moveTime).setIgnoreTimeScale(true).setEase(moveType);
		}

	}
	private void scale() {
		if (mainContest == null) {
			LeanTween.scale(gameObject, endScale, scaleTime).setIgnoreTimeScale(true).setEase(scaleType);				
		} else {
			LeanTween.scale(mainContest.gameObject, endScale, scaleTime).setIgnoreTimeScale(true).setEase(scaleType);
		}

	}
}
