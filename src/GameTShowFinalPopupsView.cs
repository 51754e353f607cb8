/*
 * Final score popup for the show. When registered, it creates the main character through the dress
 * controller. Start begins a coroutine that waits 0.2 seconds. CheckProperty checks the dress tags
 * for one category against two property strings, adds to the dress-up score text and labels and
 * marks a result object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class GameTShowFinalPopupsView : GameView {


	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set;}

	[Inject]
	public GamePlayerDressController playCon { get; set;}

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GamePluginManager pluginManager{ get; set;}

	[Inject]
	public GamePlayerDressController dressController{ get; set;}

    private GameCharacterController characterController;
	public Text mDressUpScore;
	public Text mSPAScore;
	public Text mMakeupScore;
	public Text mTShowScore;
	public Text mTotalScore;
	public GameObject mCloseBtnObj;
	public GameObject mOKBtnObj;
	public GameObject[] mStars;
	public GameObject shang_Obj;
	public GameObject xia_Obj;
	public GameObject xie_Obj;
	public GameObject dress_Obj;
	public GameObject mPopup;
	public GameObject mTalk;
	public GameObject mPeopleTalk;
	public GameObject[] totalTitle;
	public Sprite mErrorSign;

	protected override void Start () 
	{
		base.Start ();

        
            StartCoroutine(showFinalPopup());

        
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        // The true argument is passed to CreateMainCharacter, and the returned controller is kept
        // in characterController.
        characterController = dressController.CreateMainCharacter(true);
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    IEnumerator showFinalPopup()
    {

        yield return new WaitForSeconds(0.2f);

    }
    IEnumerator CheckProperty(GameObject pGo, AssetCategoryType pType)
	{
		var scoreText = mDressUpScore;
		string tCurMasterProperty = string.Empty;
		string tCurDeputyProperty = string.Empty;
		// An empty tag list skips every step, including the wait, so pGo stays as it was.
		var tCurLiseProperty = playCon.mCharacterController.GetDressTagsByCategory (pType);
		int tCount = 0;
		if (tCurLiseProperty.Count != 0) {
			if (tCurLiseProperty.Contains (tCurMasterProperty)) {
				pGo.SetActive (true);
				var tPropertyText = pGo.GetComponentInChildren<Text> ();
				// The score text must hold an integer. Each match adds 800, so a category matching
				// both properties adds 1600.
				scoreText.text = (int.Parse (scoreText.text) + 800).ToString ();
				tPropertyText.text = gameData.CurMasterProperty;
				tCount++;
			}

			if (tCurLiseProperty.Contains (tCurDeputyProperty)) {
				pGo.SetActive (true);
				var tPropertyText = pGo.GetComponentInChildren<Text> ();
				scoreText.text = (int.Parse (scoreText.text) + 800).ToString ();
				if (tCount == 0) {
					tPropertyText.text = gameData.CurDeputyProperty;
				} else {
					// When both match, the label reads the master property, then " & ", then the
					// deputy property.
					tPropertyText.text += " & " + gameData.CurDeputyProperty;
				}

				tCount++;
			}

			// With no match, the object still shows the master property, but its duihao child's
			// image is switched to mErrorSign.
			if (tCount <= 0) {
				pGo.SetActive (true);
				var tPropertyText = pGo.GetComponentInChildren<Text> ();
				tPropertyText.text = gameData.CurMasterProperty;
				var tSignTrans = pGo.transform.Find ("duihao");
				tSignTrans.GetComponent<Image> ().sprite = mErrorSign;
			}


			yield return new WaitForSeconds (0.5f);
		}
	}

}
