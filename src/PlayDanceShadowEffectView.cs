/*
 * Shows a shadow, hidden by zero scale, when a dance-item selection names exactly this object and
 * a follow node is known. Selecting another item of the same category hides it. Update keeps it on
 * the followed node's ground position plus offset. When no recording is replaying, a selection is
 * logged, and first use of the name adds score and advances the teaching step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityEngine.UI;
using TabTale;

public class PlayDanceShadowEffectView  :  GameView{
	[SerializeField]
	private DanceStep targetDanceStep = DanceStep.None;

	public bool isFollowPlayer = false;
	public GameObject followParent;


	[SerializeField]
	private float workTime = 8.0f;
	public Vector3 offSetPos = Vector3.zero;

	[SerializeField]
	private int targetRoleIndex = 0; // to find target role by index
	[SerializeField]
	private string targetFollowName = string.Empty;
	private string selfCategoryName = string.Empty;


	[Inject]
	public GameData gameData { get; set; }
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }
	[Inject]
	public GamePluginManager pluginManager { get; set; }

	protected override void OnRegister(){
		base.OnRegister ();
		gameData.curDanceItemSelectSignal.AddListener (ProcessDanceItemSelectEvent);
		// Hidden until a matching selection has a follow node.
		transform.localScale = Vector3.zero;

		// The name must contain an underscore. Its prefix is the category, e.g. "Shadow_1" gives
		// "Shadow".
		int pIndex = transform.name.LastIndexOf ("_");
		selfCategoryName = transform.name.Substring (0, pIndex);
	}

	protected override void OnUnRegister ()
    {
		CancelInvoke ();
		gameData.curDanceItemSelectSignal.RemoveListener (ProcessDanceItemSelectEvent);
		// Clearing followParent stops Update tracking. Zero scale hides the shadow again.
		followParent = null;
		transform.localScale = Vector3.zero;
		base.OnUnRegister ();
	}

	private void Update(){
		if (isFollowPlayer && followParent != null) {
			Vector3 pFollowPos = followParent.transform.position;
			pFollowPos.y = 0;
			pFollowPos += offSetPos;

			transform.position = pFollowPos;
		}
	}

	void ProcessDanceItemSelectEvent (DanceStep pStep , string pName){
        if (!gameData.canPlayDanceEffect)
            return;
		if (pStep != targetDanceStep || string.IsNullOrEmpty (pName) || !pName.Contains (selfCategoryName)) {
			return;
		}
		// Another item in the same category hides this one. It is logged here only if the selected
		// name contains this object's name, e.g. "Shadow_1_b" for "Shadow_1".
		if (pName != transform.name) {
			//还想要隐藏其他的
			transform.localScale = Vector3.zero;

			if (!gameData.isPlayingRecord && pName.Contains(transform.name)) {
				//记录当前的名字
				string pEffectName = gameData.curTimeIndex + "," + pName;
				gameData.curRecordVideoData.danceEffectData.Add (pEffectName);
			}

			return;
		}

		// First use adds 40 points and advances the teaching step. The timeline entry is added on
		// every selection.
		if (!gameData.isPlayingRecord) {
			if (!gameData.listRecordDanceEffect.Contains (transform.name)) {
				gameData.EffectsScore += 40;
				gameData.listRecordDanceEffect.Add (transform.name);
				recordStateModel.ShowTeachStep ++;
			}

			//记录当前时间
			string pEffectName = gameData.curTimeIndex + "," + pName;
			gameData.curRecordVideoData.danceEffectData.Add (pEffectName);
		}

		InitFollowParent ();
	}


	void InitFollowParent(){
		// The search repeats on each selection. If nothing is found, the earlier followParent is
		// kept.
		if (isFollowPlayer && !string.IsNullOrEmpty(targetFollowName) ) {
			List<GameCharacterController> players = FindObjectsOfType<GameCharacterController> ().ToList ();
			//可能会出现一次性很多个找不到的状态
			for (int i = 0; i < players.Count; i++) {
				if (!players[i].enabled) {
					players.RemoveAt (i);
					i--;
				}
			}

			if(players.Count>targetRoleIndex){
				Transform pTemp = players [targetRoleIndex].transform.FindNode (targetFollowName, true);
				if (pTemp != null) {
					followParent = pTemp.gameObject;
				}
			}


		}

		// Shown whenever any follow node is set, whether from this search, an earlier one or the
		// inspector.
		if (followParent != null) {
			transform.localScale = Vector3.one;
		}
	}

	void StopEffect(){
		transform.localScale = Vector3.zero;
	}
}
