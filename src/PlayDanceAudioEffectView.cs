/*
 * Plays the child AudioSource when a dance-item selection signal names exactly this object, after
 * a chain of checks: play allowed, effects allowed, music not muted, matching step, a live audio
 * source and an active ancestor. When no recording is replaying, each play is logged to the
 * current recording, and first use of the name adds score. A static flag shared by every instance
 * blocks any new clip until the current clip's length has passed, and a delayed StopEffect clears
 * it. Other signals pause, resume or stop the child audio and switch needPlay.
 */
using System;
using UnityEngine;

using UnityEngine.UI;
using TabTale;

public class PlayDanceAudioEffectView  :  GameView{
	[SerializeField]
	private DanceStep targetDanceStep = DanceStep.None;
	private AudioSource audioSource;
	private string selfCategoryName = string.Empty;
    /// <summary>
    /// Static, so shared by all instances: while one clip plays, no other instance of this view
    /// starts one. Both register and unregister reset it.
    /// </summary>
    private static bool isPlaying = false;

    public bool needPlay;

    [Inject]
    public GameData gameData { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	protected override void OnRegister(){
		base.OnRegister ();
        // needPlay starts false in the Show scene, but SetNeedPlayState can change it later.
        if (gameData.CurSceneID == GameSceneID.Show) { // 排除展示
            needPlay = false;
        } else {
            needPlay = true;
        }

		gameData.stopPlayDanceEffectSignal.AddListener (onStopEffectEvent);
		gameData.curDanceItemSelectSignal.AddListener (ProcessDanceItemSelectEvent);
		gameData.pauseGameSignal.AddListener (PauseGameSignalEvent);
        gameData.playEffectAudioSignal.AddListener (SetNeedPlayState);

        // The category is the name up to its last underscore, e.g. "Hat_2" gives "Hat". The name
        // must contain an underscore, or Substring gets -1 and throws.
        int pIndex = transform.name.LastIndexOf ("_");
		selfCategoryName = transform.name.Substring (0, pIndex);
		audioSource = GetComponentInChildren<AudioSource> ();
        isPlaying = false;

    }

    protected override void OnUnRegister ()
    {
        isPlaying = false;
        // Drops a pending StopEffect so it cannot run after the listeners are removed.
        CancelInvoke ();

        gameData.stopPlayDanceEffectSignal.RemoveListener (onStopEffectEvent);
        gameData.curDanceItemSelectSignal.RemoveListener (ProcessDanceItemSelectEvent);
        gameData.pauseGameSignal.RemoveListener (PauseGameSignalEvent);
        gameData.playEffectAudioSignal.RemoveListener (SetNeedPlayState);
        base.OnUnRegister ();
    }


    void ProcessDanceItemSelectEvent (DanceStep pStep , string pName){
        if(!needPlay)
            return;
        if (!gameData.canPlayDanceEffect)
            return;
		if (soundManager.IsLayerMuted (SoundLayer.Music))
			return;
		// After this category check, the selected name must also equal this object's name exactly.
		if (pStep != targetDanceStep || string.IsNullOrEmpty (pName) || !pName.Contains (selfCategoryName))
			return;
        if (pName != transform.name) {
            return;
        }
        if (audioSource == null)
            return;
		// Plays only while the great-grandparent object is active, so this object needs three
		// ancestors.
		if (!transform.parent.parent.parent.gameObject.activeSelf)
			return;
        if (isPlaying)
            return;
        isPlaying = true;

		// Each play appends "timeIndex,name" to the recording, e.g. "12,Hat_2". Only the first use
		// of a name adds 40 points and advances the teaching step.
		if (!gameData.isPlayingRecord) {
			string pEffectName = gameData.curTimeIndex + "," + pName;
			gameData.curRecordVideoData.danceEffectData.Add (pEffectName);

			if (!gameData.listRecordDanceEffect.Contains (transform.name)) {
				gameData.listRecordDanceEffect.Add (transform.name);
                gameData.EffectsScore += 40;
				recordStateModel.ShowTeachStep ++;
			}
		}


        audioSource.Play ();
        // The shared flag clears after the clip's length, so the clip must be set.
        Invoke ("StopEffect", audioSource.clip.length);
    }

    private void StopEffect(){
        isPlaying = false;
    }

 
	void PauseGameSignalEvent(bool pIsPause){

		if (soundManager.IsLayerMuted (SoundLayer.Music))
			return;
		// Looks up the child AudioSource again instead of using the cached one. Does nothing while
		// the music layer is muted.
		AudioSource pAudioSource = transform.GetComponentInChildren<AudioSource> ();
		if (pAudioSource == null)
			return;

		if (pIsPause) {
			pAudioSource.Pause ();
		} else {
			pAudioSource.UnPause ();
		}
	}

    private void onStopEffectEvent()
    {
        AudioSource pAudioSource = transform.GetComponentInChildren<AudioSource> ();
        if (pAudioSource == null)
        {
            return;
        }
        pAudioSource.Stop();
    }


    void SetNeedPlayState(bool isPlay){
        Debug.LogError ("SetNeedPlayState:"+isPlay);
        needPlay = isPlay;
    }
}
