/*
 * Runs the design-dance panel: it slides the skill list and dance list in or out per dance step,
 * flies copies of items into slots or towards the store, and enables the complete and preview
 * buttons once every available slot is filled. It talks to the slot views only through GameData
 * signals: ProcessInitDanceListItemData flies a clone and then dispatches initDanceListItemSignal,
 * which the matching slot handles, followed by checkDesignDanceOverSignal to recount. It also runs
 * guide tips, a drag hint on the first skill and a hand pointer over a button that reappears after
 * unhandleTime seconds without input.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class DesignDanceManagerView : GameView
	{
		public GameObject danceListParent;
		public GameObject skillListParent;

		public GameObject designDancePreviewButtonGo;
		public GameObject designDanceCompleteButtonGo;

		/// <summary>
		/// Button currently pointed at by the hand tip with id 3; null means no button tip is
		/// showing.
		/// </summary>
		private GameObject m_CurrTipsButtonGo;

		/// <summary>
		/// The dance list uses these Y values directly; the skill list uses their negatives, so it
		/// slides in from below.
		/// </summary>
		public float showPosY = 306f;
		public float hidePosY = 450f;

		private bool isProcessingFlurry;

		[Inject]
		public ProcessDanceStepSignal danceStepSignal{
			get;
			set;
		}

		[Inject]
		public GameData gameData{
			get;
			set;
		}

		[Inject]
		public GameRecordStateModel recordStateModel{
			get;
			set;
		}

		[Inject]
		public GamePluginManager pluginManager{
			get;
			set;
		}

		private bool isSelfStep{ get; set; }

		private List<DanceSkillData> listDanceSkillDatas;

		protected override void OnRegister ()
		{
			base.OnRegister ();
			danceStepSignal.AddListener (ProcessDanceStepEvent);
			gameData.checkDesignDanceOverSignal.AddListener (CheckDesignDanceOverEvent);
			gameData.initDanceListItemDataSignal.AddListener (ProcessInitDanceListItemData);
			gameData.initOutOfDanceListItemDataSignal.AddListener (ProcessInitOutOfDanceListItemData);
			gameData.showDanceStepTipSignal.AddListener (onShowTipEvent);
			gameData.hideDanceStepTipSignal.AddListener (onHideTipEvent);
			gameData.feedTipHandFinishedSignal.AddListener (onTipFinishedEvent);
			TallenorSignals.tallenorUIButtonNameSignal.AddListener (ProcessNameButtonClick);
		}

		/// <summary>
		/// Both lists start at their hidden positions, the skill list at -hidePosY.
		/// </summary>
		private void Start ()
		{
			listDanceSkillDatas = new List<DanceSkillData> ();


			gameData.curDanceListIndex = 0;
			danceListParent.transform.localPosition = new Vector3 (danceListParent.transform.localPosition.x, hidePosY, 0);
			skillListParent.transform.localPosition = new Vector3 (skillListParent.transform.localPosition.x, -hidePosY, 0);

			//根据分辨率适配，显示宽度为正常宽度的0.8。
			CanvasScaler pCanvas = skillListParent.GetComponentInParent<CanvasScaler> ();
			// Scroll area width is the canvas width divided by 0.8, so a 1000 wide canvas gives
			// 1250.
			float overWidth = pCanvas.GetComponent<RectTransform> ().GetWidth () / 0.8f;
			ScrollRect pScrollRect = skillListParent.GetComponentInChildren<ScrollRect> ();
			pScrollRect.GetComponent<RectTransform> ().SetWidth (overWidth);
			GridLayoutGroup pGrid = skillListParent.GetComponentInChildren<GridLayoutGroup> ();
			// Grid width is cells plus gaps between them, e.g. 5 children of width 100 with
			// spacing 10 give 540; the grid is then shifted right by that width.
			overWidth = (pGrid.cellSize.x) * pGrid.transform.childCount + pGrid.spacing.x * (pGrid.transform.childCount - 1);
			pGrid.GetComponent<RectTransform> ().SetWidth (overWidth);
			pGrid.GetComponent<RectTransform> ().localPosition = Vector3.right * overWidth;
			pScrollRect.horizontalNormalizedPosition = 0f;

			// Both buttons start disabled; passing true for the complete button also clears any
			// hand tip, and step None hides both lists.
			EnableDesignDanceButton (designDanceCompleteButtonGo, false, true);
			EnableDesignDanceButton (designDancePreviewButtonGo, false, false);
			ProcessDanceStepEvent (DanceStep.None);
		}

		protected override void OnUnRegister ()
		{
			gameData.designDanceIsFull = false;
			gameData.initDanceListItemDataSignal.RemoveListener (ProcessInitDanceListItemData);
			gameData.initOutOfDanceListItemDataSignal.RemoveListener (ProcessInitOutOfDanceListItemData);
			danceStepSignal.RemoveListener (ProcessDanceStepEvent);
			gameData.checkDesignDanceOverSignal.RemoveListener (CheckDesignDanceOverEvent);
			gameData.showDanceStepTipSignal.RemoveListener (onShowTipEvent);
			gameData.hideDanceStepTipSignal.RemoveListener (onHideTipEvent);
			gameData.feedTipHandFinishedSignal.RemoveListener (onTipFinishedEvent);
			TallenorSignals.tallenorUIButtonNameSignal.RemoveListener (ProcessNameButtonClick);
			base.OnUnRegister ();
		}

		/// <summary>
		/// The skill list shows only in DesignDance, the dance list in DesignDance or PlayDance,
		/// each with a 0.2 second tween. Entering DesignDance clears the skill selection with -1,
		/// scrolls back to the start and starts the drag hint if the guide is unfinished. Any other
		/// step clears skill and button tips, and PlayDance also sets the skill index to -100.
		/// </summary>
		private void ProcessDanceStepEvent (DanceStep pStep)
		{
			isSelfStep = pStep == DanceStep.DesignDance;
			float tarPosY = isSelfStep ? showPosY : hidePosY;
			LeanTween.moveLocalY (skillListParent, -tarPosY, 0.2f);
			tarPosY = pStep == DanceStep.DesignDance || pStep == DanceStep.PlayDance ? showPosY : hidePosY;
			LeanTween.moveLocalY (danceListParent, tarPosY, 0.2f);
			if (isSelfStep) {			
				if (!isProcessingFlurry) {
					isProcessingFlurry = true;
				}
				gameData.curDanceSkillSelectSignal.Dispatch (-1);
				var pScrollRect = skillListParent.GetComponentInChildren<ScrollRect> ();
				pScrollRect.horizontalNormalizedPosition = 0f;
				if (!gameData.isGuideOver (recordStateModel.curGuideIndex)) {
					showTip = true;
					StartCoroutine (StartShowDragTip ());
				}
			} else {
				gameData.showSkillItemTipSignal.Dispatch (-1);
				HideDesignDanceButtonTip ();
				if (isProcessingFlurry) {
					isProcessingFlurry = false;
				}
				if (pStep == DanceStep.PlayDance) {
					gameData.curDanceSkillIndex = -100;
					gameData.curDanceSkillSelectSignal.Dispatch (gameData.curDanceSkillIndex);
				}
			}
		}

		public float unhandleTime = 5.0f;
		private bool isOutOfFlying;

		public GameObject tipShield;
		public GameObject effectParent;
		public GameObject particleEffect;

		/// <summary>
		/// Counts slots with a non-negative entry against the available slot count, e.g. 3 filled
		/// of 4 available leaves both flags false. Buttons are re-animated only when a flag
		/// changes, so repeated checks do not restart tweens or spawn more particles.
		/// </summary>
		void CheckDesignDanceOverEvent ()
		{
			var tempIsFull = gameData.designDanceIsFull;
			var tempCanPreview = gameData.designDanceCanPreview ;

			int fullCount = 0;
			for (int i = 0; i < gameData.designDanceDataArray.Length; i++) {
				if (gameData.designDanceDataArray [i] >= 0) {
					fullCount++;
				}
			}
			gameData.designDanceIsFull = fullCount >= gameData.listAvailableDanceItem.Count;
			gameData.designDanceCanPreview = fullCount >= gameData.listAvailableDanceItem.Count;
			if (tempIsFull != gameData.designDanceIsFull ) {
				if (!GameMainController.Instance.isGuideOver) {
					pluginManager.LogEvent ("FirstTimeFlow_7_Dance_V_Enabled");
				}
				EnableDesignDanceButton (designDanceCompleteButtonGo, gameData.designDanceIsFull, false);
			}
			if (tempCanPreview != gameData.designDanceCanPreview) {				
				EnableDesignDanceButton (designDancePreviewButtonGo, gameData.designDanceCanPreview, true);
			}
		}




		void PingpongDesignDanceButton (GameObject buttonGo)
		{
			LeanTween.scale (buttonGo, Vector3.one * 1.1f, 1f).setLoopPingPong ();
		}

		/// <summary>
		/// Running tweens are cancelled first. Disabled buttons lose raycasts and get child 1 back
		/// at full scale; enabled buttons hide child 1, spawn a particle effect at their position
		/// and bounce elastically before a looping 1.0 to 1.1 ping-pong scale. The button needs at
		/// least two children.
		/// </summary>
		void EnableDesignDanceButton (GameObject buttonGo, bool enabled, bool tipSelf)
		{
			LeanTween.cancel (buttonGo);
			if (!enabled) {
				buttonGo.transform.localScale = Vector3.one;
				buttonGo.GetComponent<Image> ().raycastTarget = false;
				buttonGo.transform.GetChild (1).localScale = Vector3.one;
				if (tipSelf) {
					HideDesignDanceButtonTip ();
				}
				return;
			}
			buttonGo.transform.localScale = Vector3.one;
			buttonGo.GetComponent<Image> ().raycastTarget = true;
			buttonGo.transform.GetChild (1).localScale = Vector3.zero;
			var targetEff = (GameObject)Instantiate (particleEffect);
			targetEff.layer = buttonGo.layer;
			targetEff.transform.localScale = Vector3.one;
			targetEff.transform.position = buttonGo.transform.position;
			LeanTween.scale (buttonGo, Vector3.one * 1f, 1f).setEase (LeanTweenType.easeOutElastic).onComplete = () => {
				PingpongDesignDanceButton (buttonGo);
			};
			if (tipSelf) {
				ShowDesignDanceButtonTip (buttonGo);
			}
		}

		/// <summary>
		/// Any existing tip is hidden first so only one button is pointed at; the hand tip uses id
		/// 3 with the button position given twice.
		/// </summary>
		public void ShowDesignDanceButtonTip (GameObject buttonGo)
		{
			if (buttonGo == null) {
				return;
			}
			HideDesignDanceButtonTip ();

			m_CurrTipsButtonGo = buttonGo;
			gameData.showFeedTipHandSignal.Dispatch (3, false, new Vector3[]{ buttonGo.transform.position, buttonGo.transform.position });
		}

		/// <summary>
		/// Does nothing when no tip is showing; otherwise it also resets handledTool and stops a
		/// pending re-show.
		/// </summary>
		private void HideDesignDanceButtonTip ()
		{
			if (m_CurrTipsButtonGo == null) {
				return;
			}
			m_CurrTipsButtonGo = null;
			gameData.hideFeedTipHandSignal.Dispatch (3);
			handledTool = false;
			if (showTipCoro != null) {
				StopCoroutine (showTipCoro);
			}
		}

		/// <summary>
		/// The source object is cloned under effectParent so the original stays in place while the
		/// copy flies to the slot.
		/// </summary>
		void ProcessInitDanceListItemData (DesignDanceEffectData pData)
		{
			if (pData.fromTrans == null || pData.toTrans == null) {
				return;
			}
			var temp = (GameObject)Instantiate (pData.fromTrans.gameObject);
			temp.transform.SetParent (effectParent.transform);
			temp.transform.localScale = Vector3.one;
			temp.transform.position = pData.fromTrans.position;
			pData.fromTrans = temp.transform;
			StartCoroutine (ProcessEffectFinished (pData));
		}

		/// <summary>
		/// After the 0.3 second flight the slot is filled through initDanceListItemSignal, the
		/// clone is destroyed, and completion is rechecked.
		/// </summary>
		IEnumerator ProcessEffectFinished (DesignDanceEffectData pTargetData)
		{
			LeanTween.move (pTargetData.fromTrans.gameObject, pTargetData.toTrans.position, 0.3f);
			yield return new WaitForSeconds (0.3f);
			gameData.initDanceListItemSignal.Dispatch (pTargetData.targetIndex, pTargetData.targetImage, pTargetData.targetAnimIndex, pTargetData.isAdvanced);
			Destroy (pTargetData.fromTrans.gameObject);
			pTargetData = null;
			gameData.checkDesignDanceOverSignal.Dispatch ();
		}

		/// <summary>
		/// isOutOfFlying lets only one out-of-list flight run at a time; requests arriving during
		/// one are dropped.
		/// </summary>
		void ProcessInitOutOfDanceListItemData (DesignDanceEffectData pData)
		{
			if (pData.fromTrans == null || pData.toTrans == null || isOutOfFlying) {
				return;
			}
			isOutOfFlying = true;
			var temp = (GameObject)Instantiate (pData.fromTrans.gameObject);
			temp.transform.SetParent (effectParent.transform);
			temp.transform.localScale = Vector3.one;
			temp.transform.position = pData.fromTrans.position;
			pData.fromTrans = temp.transform;
			StartCoroutine (ProcessOutofDanceListItemFinished (pData));
		}

		/// <summary>
		/// Timeline: 0.3 seconds moving and shrinking to 0.75, the child Animation plays at 0.45
		/// seconds, the store popup opens at 0.7 seconds, and the clone shrinks to zero, after
		/// which the flag clears at 1.0 seconds.
		/// </summary>
		IEnumerator ProcessOutofDanceListItemFinished (DesignDanceEffectData pData)
		{
			var initPos = pData.fromTrans.localPosition;
			LeanTween.move (pData.fromTrans.gameObject, pData.toTrans.position, 0.3f);
			LeanTween.scale (pData.fromTrans.gameObject, Vector3.one * 0.75f, 0.3f);
			yield return new WaitForSeconds (0.45f);
			if (pData.fromTrans.GetComponentInChildren<Animation> () != null) {
				pData.fromTrans.GetComponentInChildren<Animation> ().Play ();
			}
			yield return new WaitForSeconds (0.25f);
			gameData.LimitShowSceneProductId = GameProductId.DanceTime;
			gameData.isLimitShowScene = true;
			GameMainController.Instance.ShowPopup ("MiniStorePrefab",IModalMaskType.Masked);
			LeanTween.scale (pData.fromTrans.gameObject, Vector3.zero, 0.3f);
			yield return new WaitForSeconds (0.3f);
			isOutOfFlying = false;
		}

		/// <summary>
		/// IsTeachStep is set here and cleared elsewhere to end the hint. Grid raycasts are blocked
		/// while the hint on skill 0 shows, and are restored afterwards.
		/// </summary>
		IEnumerator StartShowDragTip ()
		{
			gameData.IsTeachStep = true;
			yield return new WaitForSeconds (0.3f);
			while (gameData.IsDelayShowHandTip) {
				yield return new WaitForEndOfFrame ();
			}
			var pGrid = skillListParent.GetComponentInChildren<GridLayoutGroup> ();
			pGrid.GetComponent<Image> ().raycastTarget = false;
			gameData.showSkillItemTipSignal.Dispatch (0);
			while (gameData.IsTeachStep) {
				yield return new WaitForEndOfFrame ();
			}
			gameData.showSkillItemTipSignal.Dispatch (-1);
			yield return new WaitForEndOfFrame ();
			gameData.IsTeachStep = false;
			pGrid.GetComponent<Image> ().raycastTarget = true;
		}

		bool showTip;
		Coroutine showTipCoro;
		private bool handledTool;

		/// <summary>
		/// Only for DesignDance, and only when ShowTeachStep is 0.
		/// </summary>
		void onShowTipEvent(DanceStep pStep)
		{
			if(pStep != DanceStep.DesignDance)
				return;

			if(recordStateModel.ShowTeachStep != 0)
				return;
			showTip = true;
			StartCoroutine(StartShowDragTip());
		}

		void onHideTipEvent(DanceStep pStep)
		{
			showTip = false;
		}

		/// <summary>
		/// When hand tip 3 finishes while a button tip is still active, the inactivity timer
		/// restarts.
		/// </summary>
		void onTipFinishedEvent(int pIndex)
		{
			if(pIndex != 3)
				return;
			if(m_CurrTipsButtonGo == null)
				return;

			if(showTipCoro != null)
			{
				StopCoroutine(showTipCoro);
			}
			showTipCoro = StartCoroutine(ShowTipAfterUnhandleTime());
		}

		/// <summary>
		/// After unhandleTime seconds (5 by default) with no other handling, the tip is shown again
		/// on the same button, which ends the loop.
		/// </summary>
		IEnumerator ShowTipAfterUnhandleTime ()
		{
			float pTimeCount = Time.time + unhandleTime;
			handledTool = false;
			bool pWork = false;
			while (!handledTool) {
				if (pTimeCount < Time.time && !pWork) {
					ShowDesignDanceButtonTip (m_CurrTipsButtonGo);
					handledTool = true;
					pWork = true;
				}
				yield return new WaitForEndOfFrame ();
			}
		}

		/// <summary>
		/// Clicking the preview or complete button by name removes the pointing tip.
		/// </summary>
		private void ProcessNameButtonClick (string pButtonName)
		{
			switch (pButtonName) {
			case "PlayDancePreivew":
			case "DanceComplete":
				HideDesignDanceButtonTip ();
				break;
			}
		}

		#region Nested Types
		/// <summary>
		/// Holds a skill's screen position, texture and animation index.
		/// </summary>
		class DanceSkillData
		{
			public Vector2 targetScreenPos;
			public Texture2D targetUITexture;
			public int targetAnimIndex;

			public DanceSkillData (Vector2 pPos, Texture2D pTexture, int pIndex)
			{
				targetScreenPos = pPos;
				targetUITexture = pTexture;
				targetAnimIndex = pIndex;
			}
		}

		#endregion

	}
}
