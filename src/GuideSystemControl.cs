/*
 * Runs the step-by-step tutorial overlay. ShowGuide reads the GuideInfo for
 * recordStateModel.curGuideIndex, places and mirrors a pointing hand, optionally shows a dialog
 * before revealing the hand, and toggles a mask with its click target. Pressing the button named
 * guidebut hides the hand and dialog and invokes OnTargetBtnTouch. The finish signal is dispatched
 * when the last index is shown.
 */
using UnityEngine;
using TabTale; 

public class GuideInfo{ 
	public Vector3 GuidePositon;
	public bool needShowMask;
	public bool needShowDialog;
	public string diaologTextKey;
	/// <summary>
	/// Multiplies the hand's x position and x scale: 1 keeps the recorded pose and -1 mirrors it.
	/// </summary>
	public int guideDir;
} 

public class GuideSystemControl : GameView {

	[SerializeField] private GameObject mask;

	[SerializeField] private MainSceneGuideDialogControl guideDialog;

	[SerializeField] private GameObject GuideHand;
	
	[SerializeField] private RectTransform guideTouchTarget;

	private GameObject halo;

	private Transform GuideImage;


	private Vector3 recordPos;
	private Vector3 recordScale;

	public System.Action OnTargetBtnTouch;
	
	[Inject] public GameRecordStateModel recordStateModel {get;set;}
	[Inject] public GameLoadLevelSignal loadLevelSignal {get;set;}
	[Inject] public GameCommonNameButtonSignal nameButtonSignal {get;set;}
	[Inject] public GameData gameData { get; set;}
	[Inject] public GamePluginManager pluginManager { get; set;}

	private GameObject clickTarget;

	
	
	protected override void OnRegister ()
	{
		base.OnRegister ();
		nameButtonSignal.AddListener(OnButtonClick);
		GuideHand.SetActive(false);
		// Child references are looked up once here. The recorded hand pose is the unmirrored base
		// that ShowGuide flips, and the halo pulses between 0.8 and 1.1 scale indefinitely.
		halo = GuideHand.transform.FindChild("halo").gameObject;
		GuideImage = GuideHand.transform.FindChild("hand");	
		clickTarget = GuideHand.transform.FindChild("clicktarget").gameObject;
		if (GuideImage != null) {
			recordPos = GuideImage.localPosition;
			recordScale = GuideImage.localScale;
		}
		halo.transform.localScale = Vector3.one * 0.8f;
		LeanTween.scale(halo,Vector3.one * 1.1f,0.5f).setLoopPingPong();
	}
	
	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
		nameButtonSignal.RemoveListener(OnButtonClick);
	}
	
	private void OnButtonClick(string btnname){
		switch (btnname) {
		case "guidebut":
			HideGuideUi();
			if(OnTargetBtnTouch != null){
				OnTargetBtnTouch.Invoke();
			}
			break;
		default:
			break;
		}
	}

	public GameObject MaskUI{
		get{ return mask;}
	}
	
	public void ShowGuide(){
		Debug.LogWarning ("-----------" + recordStateModel.curGuideIndex);

		GuideInfo guideInfo =  gameData.GetGuideInfoByIndex(recordStateModel.curGuideIndex);

		// This is dispatched before the null check, so reaching the last index fires the finish
		// signal even when no GuideInfo exists for it.
		if (recordStateModel.curGuideIndex == gameData.GuideNum - 1) {
				gameData.mGuideFinishSignal.Dispatch();
		}
		if (guideInfo == null) {
			return;		
		}
		// Steps 2, 5 and 6 ignore GuidePositon and place the hand in world space through the
		// Camera_UI2 camera. Step 5 goes at the right edge at mid-height; steps 2 and 6 go near
		// the top-right corner, inset 0.77 units.
		if (recordStateModel.curGuideIndex != 2 && recordStateModel.curGuideIndex != 5 && recordStateModel.curGuideIndex != 6) {
				GuideHand.transform.localPosition = guideInfo.GuidePositon;
		} else {
				GameObject uiObj = GameObject.Find ("Camera_UI2");
				Camera uiCamera = uiObj.GetComponent<Camera> ();
				if (recordStateModel.curGuideIndex != 5) {
						Vector3 pos = uiCamera.ScreenToWorldPoint (new Vector2 (Screen.width, Screen.height)) + new Vector3 (-0.77f, -0.77f, 0);
						GuideHand.transform.position = pos;
    						} else {
								Vector3 pos = uiCamera.ScreenToWorldPoint (new Vector2 (Screen.width, Screen.height / 2)) + new Vector3 (-0.77f, 0, 0);
								GuideHand.transform.position = pos;
						}
				}
		// Mirroring is based on the pose recorded in OnRegister, not the current one, so repeated
		// calls do not compound the flip.
		GuideImage.localPosition = new Vector3 (recordPos.x * guideInfo.guideDir, recordPos.y, recordPos.z);
		GuideImage.localScale = new Vector3 (recordScale.x * guideInfo.guideDir, recordScale.y, recordScale.z);
		// Step 5 never reveals the hand or dialog here; only its position and the mask are set.
		if (recordStateModel.curGuideIndex != 5) {
				if (guideInfo.needShowDialog) {
						// The hand appears only after the dialog animation ends, and the dialog
						// clears this callback after calling it.
						guideDialog.OnShowDialogOver = () => {
								SetGuideHandAble (true);
						};
						guideDialog.ShowDialog (guideInfo.diaologTextKey);
				} else {
						SetGuideHandAble (true);
				}
		}
		if (guideInfo.needShowMask) {
				mask.SetActive (true);
				clickTarget.SetActive(true);
		} else {
				mask.SetActive (false);
				clickTarget.SetActive(false);
		}
	}

	public void SetGuideHandAble(bool enable){
				GuideHand.SetActive (enable);
	 		// Step 2 keeps the hand hidden even when asked to show it.
	 		if (enable && recordStateModel.curGuideIndex == 2) {
				GuideHand.SetActive(false);
		}
	}

	public void HideGuideUi(){
		SetGuideHandAble(false);
		guideDialog.HideDialog ();
	}
	
}
