/*
 * Plays a particle system, plus child audio unless music is muted, for workTime seconds when a
 * dance-item selection names exactly this object. When no recording is replaying, it logs the
 * selection and adds score. The effect can follow a named node on a character. With isFollowPos,
 * Update copies the node's position at ground height plus offset. Otherwise the object is placed
 * under the node, and moved back to its first parent when the effect stops and on unregister. The
 * node is looked up until one is found, either in the dress controller's cached character or on
 * enabled characters chosen by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityEngine.UI;
using TabTale;

public class PlayDanceParticleEffectView  :  GameView{
	[SerializeField]
	private DanceStep targetDanceStep = DanceStep.None;
	private bool isPlaying = false;
	private ParticleSystem particles;
	public float workTime = 5.0f;

	public bool isFollowPlayer = false;
	public GameObject followParent;
	/// <summary>
	/// The parent at registration, restored after placing this object under a follow node.
	/// </summary>
	private Transform recordParent;
	[SerializeField]
	private string targetFollowName = string.Empty;
	public bool isFollowPos = true;

	public Vector3 offSetPos = Vector3.zero;

	/// <summary>
	/// Points per selection: 40 the first time this name is in the list, 0 after that.
	/// </summary>
	private int addScorePlayed = 0;
	private int addScoreNotPlayed = 40;

	[SerializeField]
	private int targetRoleIndex = 0; // to find target role by index
	/// <summary>
	/// Once a follow node is found, later selections skip the lookup.
	/// </summary>
	private bool hasFollowTrans = false;

	[Inject]
	public GameData gameData { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }
	[Inject]
	public GamePlayerDressController dressController { get; set; }

	protected override void OnRegister(){
		base.OnRegister ();

		gameData.stopPlayDanceEffectSignal.AddListener (onStopEffectEvent);
		gameData.curDanceItemSelectSignal.AddListener (ProcessDanceItemSelectEvent);

		particles = GetComponentInChildren<ParticleSystem> ();

		recordParent = transform.parent;

		gameData.pauseGameSignal.AddListener (PauseGameSignalEvent);

		InitFollowParent ();
    }




	protected override void OnUnRegister ()
    {
        CancelInvoke ();
		transform.SetParent (recordParent);

		gameData.curDanceItemSelectSignal.RemoveListener (ProcessDanceItemSelectEvent);
		gameData.pauseGameSignal.RemoveListener (PauseGameSignalEvent);
		gameData.stopPlayDanceEffectSignal.RemoveListener (onStopEffectEvent);
		base.OnUnRegister ();
	}

	private void Update(){
		if (isPlaying && isFollowPlayer && followParent != null) {
			if (isFollowPos) {
				Vector3 pFollowPos = followParent.transform.position;
				// Tracks only the horizontal position: y is set to 0 before the offset, so
				// offSetPos.y sets the height.
				pFollowPos.y = 0;
				pFollowPos += offSetPos;

				transform.position = pFollowPos;
			}
		}
	}

	void ProcessDanceItemSelectEvent (DanceStep pStep , string pName){
        if (!gameData.canPlayDanceEffect)
            return;
		if (pStep != targetDanceStep || string.IsNullOrEmpty (pName) || transform.name != pName) {
			return;
		}
		// isPlaying belongs to this instance, so a repeat selection while playing is ignored but
		// other effects still start.
		if (isPlaying)
			return;

		if (!gameData.isPlayingRecord) {
			//记录当前时间
			string pEffectName = gameData.curTimeIndex + "," + pName;
			gameData.curRecordVideoData.danceEffectData.Add (pEffectName);
		

			// The name is added on every selection, repeats included, so the list can hold
			// duplicates. hasAdd only picks 40 or 0.
			bool hasAdd = gameData.listRecordDanceEffect.Contains (transform.name);
			gameData.listRecordDanceEffect.Add (transform.name);
			int pAddScore = hasAdd ? addScorePlayed : addScoreNotPlayed;
			gameData.EffectsScore += pAddScore;

			// The analytics event fires only when the teaching step is exactly 1, just before it
			// goes up.
			if (recordStateModel.ShowTeachStep == 1) {
				pluginManager.ShowSceneProcessFlurry ("Use_Special_Effect", true);
			}
			recordStateModel.ShowTeachStep++;
		}


		if (isFollowPlayer) {
			transform.localPosition = Vector3.down*10;
		}
        InitFollowParent ();
        StartPlayEffect ();
        // Ends after workTime seconds. OnUnRegister cancels this if it is still pending.
        Invoke ("StopPlayEffect", workTime);

	}

    void StartPlayEffect(){
		isPlaying = true;
		// Play(true) also starts child particle systems.
		particles.Play (true);

		if (soundManager.IsLayerMuted (SoundLayer.Music))
			return;
		AudioSource pAudio = transform.GetComponentInChildren<AudioSource> ();

		if (pAudio == null)
			return;

		pAudio.Play ();
	}
    void StopPlayEffect(){
		isPlaying = false;
		particles.Stop (true);

		// Only the reparenting mode is undone here. The position mode just stops updating once
		// isPlaying is false.
		if (isFollowPlayer && !isFollowPos) {
			transform.SetParent (recordParent);
		}
	}

	void InitFollowParent(){
		if (isFollowPlayer && !string.IsNullOrEmpty(targetFollowName) && !hasFollowTrans) {
			// Names containing "character", in any case, search the dress controller's cached
			// transform. Other names search the scene's characters.
			if (transform.name.ToLower().Contains ("character")) {
				//查找平时舞蹈时候的缓存
				if (dressController.mCharacterTransPlayParticles != null) {
					Transform pTemp = dressController.mCharacterTransPlayParticles.FindNode (targetFollowName, true);
					if (pTemp != null) {
						hasFollowTrans = true;
						followParent = pTemp.gameObject;
					}
				}

			} else {
				//查找正常角色身上
				List<GameCharacterController> players = FindObjectsOfType<GameCharacterController> ().ToList ();
				// Removes disabled controllers in place. The i-- checks again the item that moved
				// into slot i, e.g. [A off, B] removes A, then checks B at index 0.
				for (int i = 0; i < players.Count; i++) {
					if (!players[i].enabled) {
						players.RemoveAt (i);
						i--;
					}
				}

				// targetRoleIndex counts only enabled characters, in the order FindObjectsOfType
				// returns them.
				if (players.Count > targetRoleIndex) {
                    Transform pTemp = players[targetRoleIndex].transform.FindNode (targetFollowName, true);
					if (pTemp != null) {
						hasFollowTrans = true;
						followParent = pTemp.gameObject;
					}
				}
			}
			
		}

		// In reparenting mode the object goes under the node at offSetPos. This runs on every
		// selection, including when the node was found earlier.
		if (!isFollowPos && followParent != null) {
			transform.SetParent (followParent.transform);
			transform.localPosition = offSetPos;
		}
	}

	void PauseGameSignalEvent(bool pIsPause){

		if (soundManager.IsLayerMuted (SoundLayer.Music))
			return;
		AudioSource pAudioSource = transform.GetComponentInChildren<AudioSource> ();
		if (pAudioSource == null)
			return;

		if (pIsPause) {
			pAudioSource.Pause ();
		} else {
			pAudioSource.UnPause ();
		}
	}

	void onStopEffectEvent(){
		// Stops the effect at once. A pending StopPlayEffect call is not cancelled and still runs
		// later.
		StopPlayEffect ();

		AudioSource pAudioSource = transform.GetComponentInChildren<AudioSource> ();
		if (pAudioSource == null) {
			return;
		}
		pAudioSource.Stop ();
	}
}
