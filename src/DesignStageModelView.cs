/*
 * Keeps one stage model under this object for a category and swaps it when an item of that
 * category is selected. OnRegister adopts the first child if no model is assigned, routes a
 * "music" model's AudioSource to the mixer's Music group in a stopped state, removes VenueMaskMove
 * objects, records the model name in listDesignStageData, and starts listening for item selection.
 * ProcessItemSelectEvent destroys the old model, after one second for most models and immediately
 * for light and music models, then instantiates "Show/" plus the item name in its place. The
 * category stays in the shared listModelInFading for that second.
 */
using UnityEngine;
using UnityEngine.Audio;
using strange.extensions.signal.impl;
using TabTale;

/// <summary>
/// Design stage model view.
/// </summary>
public class DesignStageModelView : GameView
{
	/// <summary>
	/// The target dance step.
	/// </summary>
	[SerializeField]
	private DanceStep targetDanceStep;

	/// <summary>
	/// The target model object.
	/// </summary>
	public GameObject targetModelObj = null;

	/// <summary>
	/// The name of the category.
	/// </summary> 
	[SerializeField]
	private string selfCategoryName = string.Empty;

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public TabTale.SoundManager soundManager { get; set; }

	[Inject]
	public TabTale.MusicManager musicManager { get; set; }


	protected override void OnRegister()
	{
		base.OnRegister();

		if(targetModelObj == null && transform.GetChild(0) != null)
		{
			targetModelObj = transform.GetChild(0).gameObject;
		}

        // The check is case-sensitive. Output goes to the first mixer group matching "Music" in
        // the TTMasterMixer resource, with playback stopped.
        if (targetModelObj.name.Contains("music"))
        {
            AudioSource music = targetModelObj.GetComponent<AudioSource>();
            AudioMixer mixer = Resources.Load<AudioMixer>("TTMasterMixer");
            music.outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];
            music.playOnAwake = false;
            music.Stop();
        }

        // Destroys each whole game object that carries a VenueMaskMove, not just the component.
        var maskMove = targetModelObj.GetComponentsInChildren<VenueMaskMove>();
        for (int i = 0; i < maskMove.Length; ++i)
            Destroy(maskMove[i].gameObject);

		gameData.listDesignStageData.Add (targetModelObj.name);

		gameData.curDanceItemSelectSignal.AddListener(ProcessItemSelectEvent);
	}

	protected override void OnUnRegister()
	{
		gameData.curDanceItemSelectSignal.RemoveListener(ProcessItemSelectEvent);
		targetModelObj = null;

		base.OnUnRegister();
	}
    
	/// <summary>
	/// Processes the item select event.
	/// </summary>
	/// <param name="pStep">P step.</param>
	/// <param name="pName">P name.</param>
	private void ProcessItemSelectEvent(DanceStep pStep,string pName)
	{		
		// With an empty selfCategoryName, any non-empty name matches, because Contains("") is
		// true.
		if (pStep != targetDanceStep || string.IsNullOrEmpty(pName) || !pName.Contains(selfCategoryName)) return;

        // Reselecting the current item does nothing.
        if (targetModelObj.name != pName)
        {
            GameObject temp = targetModelObj;
            
            // Models other than lights and music linger for one second so their fade can play.
            if (!temp.name.Contains("Light") && !temp.name.Contains("music"))
            {
                Destroy(temp,1);
                if (!gameData.listModelInFading.Contains(selfCategoryName))
                {
                    gameData.listModelInFading.Add(selfCategoryName);
                    // The one-second Invoke matches the Destroy delay. The name is added only if
                    // absent, so rapid switches never queue duplicate entries or calls.
                    Invoke("ProcessFadingFinished", 1);
                }
            }
            else
            {
                Destroy(temp);
            }

            GameObject pPrefab = Resources.Load<GameObject>("Show/" + pName);
            targetModelObj = Instantiate(pPrefab) as GameObject;
            targetModelObj.transform.SetParent(transform);
            // The prefab's world position is used as the new instance's local position.
            targetModelObj.transform.localPosition = pPrefab.transform.position;
            targetModelObj.transform.localScale = pPrefab.transform.localScale;
            targetModelObj.transform.name = pName;

            // Destroy takes effect later, so temp is still usable here: the old model is told to
            // fade out while the new one fades in.
            if(temp != null)
            {
                if (temp.GetComponentInChildren<ShowModelFadeView>() != null)
                    temp.GetComponentInChildren<ShowModelFadeView>().Close();
                if(targetModelObj.GetComponentInChildren<ShowModelFadeView>() != null)
                    targetModelObj.GetComponentInChildren<ShowModelFadeView>().Open();
            }

            // Each category is recorded at most once as changed.
            if (!gameData.listRecordDesignStage.Contains(selfCategoryName))
            {
                gameData.listRecordDesignStage.Add(selfCategoryName);
            }

            if (targetModelObj.name.Contains("music"))
            {
                // For a music model, its name is stored, its output is routed to the Music group,
                // it is stopped if the Music layer is muted, and the music UI is reset.
                gameData.currMusicModelName = pName;

                if (targetModelObj.GetComponent<AudioSource>() != null)
                {
                    AudioSource music = targetModelObj.GetComponent<AudioSource>();

                    AudioMixer mixer = Resources.Load<AudioMixer>("TTMasterMixer");
                    music.outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];

                    if (soundManager.IsLayerMuted(TabTale.SoundLayer.Music))
                    {
                        music.playOnAwake = false;
                        music.Stop();
                    }

                    TallenorSignals.tallenorUIButtonNameSignal.Dispatch("MusicReset");
                }

                // Choosing a real song, one whose name lacks "unSelect", clears any picked song
                // and stops the music manager.
                if (!targetModelObj.name.Contains("unSelect"))
                {
                    gameData.havePickedSong = false;
                    gameData.pickedSongInfo = null;
                    musicManager.MusicStop();
                }
            }
           
            // Frees assets that are no longer referenced after the swap.
            Resources.UnloadUnusedAssets();
		}
	}

    /// <summary>
    /// Processes the fading finished.
    /// </summary>
    private void ProcessFadingFinished()
    {
        // Called one second after the swap to drop the category from the fading list.
        if(gameData.listModelInFading.Contains(selfCategoryName))
        {
            gameData.listModelInFading.Remove(selfCategoryName);
        }
    }
}
