/*
 * Shows collected gold as a fill bar and a value/100 label. Each GoldFlyToScoreBarFinishSignal
 * runs setValue, which pulses the target icon and plays a sound. It then adds the amount, capped
 * at 100, and sets the fill target and the per-frame step. Update grows the fill toward that
 * target; when the fill reaches 1, it opens the finished-star modal and dispatches
 * GameGenerGiftSignal. Start and GoldScoreBarResetSignal both zero the bar through resetHandler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using TabTale;

public class GoldScoreBarView : TabTale.GameView
{
	public GameObject Progress;

	public Text TextScore;

	public GameObject TargetGold;

	private int MAX_VALUE = 100;

	private Image imgPro;

	private float crt_pro;

	private float value;

	private float add_off;

	public Sprite[] iconSprites;

	private Vector3 GoldScale = new Vector3(1f,1f,1f);

	private Vector3 GoldPos = new Vector3(-134f,5.3f,0f);

	[Inject]
	public GamePluginManager pluginManager{ get; set; }

	[Inject]
	public SoundManager soundManager{get;set;}

	[Inject]
	public IModalityManager modalityManager{ get; set; }

	[Inject]
	public GameData mGameData{ get; set; }

	protected override void Awake ()
	{
		base.Awake ();
		// Caches the Progress image before resetHandler writes to it from Start.
		if (imgPro == null)
		{
			imgPro = Progress.GetComponent<Image>();
		}
	}

	protected override void Start ()
	{
		base.Start ();
		SetIcon ();
		TargetGold.transform.localScale = GoldScale;
		TargetGold.transform.localPosition = GoldPos;
		resetHandler ();
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		TallenorSignals.GoldFlyToScoreBarFinishSignal.AddListener (setValue);
		TallenorSignals.GoldScoreBarResetSignal.AddListener (resetHandler);
	}

	private void SetIcon()
	{
		// Defaults to the first sprite for scenes without a case and for null entries.
		Sprite sp = iconSprites[0];
		switch(mGameData.CurSceneID)
		{
		case GameSceneID.Dress:
			if(iconSprites[0] != null)
			{
				sp = iconSprites[0];
			}
			break;
		case GameSceneID.HairSalon:
			if(iconSprites[1] != null)
			{
				sp = iconSprites[1];
			}
			break;
		case GameSceneID.Clinic:
			if(iconSprites[2] != null)
			{
				sp = iconSprites[2];
			}
			break;
		case GameSceneID.Spa:
			if(iconSprites[3] != null)
			{
				sp = iconSprites[3];
			}
			break;
		case GameSceneID.Gym:
			if(iconSprites[4] != null)
			{
				sp = iconSprites[4];
			}
			break;
		case GameSceneID.MakeUp:
			if(iconSprites[5] != null)
			{
				sp = iconSprites[5];
			}
			break;
		}
		TargetGold.GetComponent<Image> ().sprite = sp;
		TargetGold.GetComponent<Image> ().SetNativeSize();
	}

	private void setValue( int add)
	{
		TargetGold.transform.localScale = GoldScale;
		// Pulse: grows to 1.3× in 0.08 s, then shrinks back in 0.15 s.
		LeanTween.scale (TargetGold, GoldScale * 1.3f, 0.08f).setOnComplete (() => {
			LeanTween.scale (TargetGold, GoldScale, 0.15f);
		});
		ParticleSystem part = TargetGold.GetComponentInChildren<ParticleSystem> ();
		if (part != null) {
			// Toggles the icon's particles: stops them if they are playing, otherwise starts them.
			if (part.isPlaying) {
				part.Stop();
			}
			else {
				part.Play();
			}
		}
		soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
		if(value >= MAX_VALUE)
		{
			return;
		}
		value += add;
		// Clamp's minimum is value itself, so this only caps at 100: 90 + 25 gives 100.
		value = Mathf.Clamp (value,value,MAX_VALUE);
		if (!GameMainController.Instance.isGuideOver) {
			// While the guide is not over, progress is logged; a value out of 100 doubles as the
			// percentage.
			pluginManager.LogEvent ("FirstTimeFlow_4_DU_Progress", "Progress", value.ToString() + "%");
			if(value >= 100f)
			{
				pluginManager.LogEvent ("FirstTimeFlow_5_DU_Complete");
			}
		}
		// value is a float, so this divides exactly and gives a fraction from 0 to 1.
		crt_pro = value / MAX_VALUE;
		TextScore.text = value + "/" + MAX_VALUE;
		// Step per frame is a 25th of the remaining gap, at least 0.005; e.g. fill 0.2 toward
		// target 0.5 moves 0.012 a frame, about 25 frames.
		add_off = (crt_pro - imgPro.fillAmount) / 25;
		add_off = Mathf.Max (add_off,0.005f);
	}

	private void resetHandler()
	{
		imgPro.fillAmount = 0;
		value = 0f;
		TextScore.text = "0/" + MAX_VALUE;
		crt_pro = 0;
	}

	private void Update()
	{
		if (imgPro != null && imgPro.fillAmount < crt_pro) {
			imgPro.fillAmount += add_off;
			// Image clamps fillAmount at 1 and crt_pro never exceeds 1, so once the bar is full
			// the outer check fails and this fires once per fill until a reset.
			if(imgPro.fillAmount >= 1f)
			{
				modalityManager.Add(new AppModalHandle("UIPrefabs/FinishedStarPrefab",IModalMaskType.NonMasked),false,false);
				TallenorSignals.GameGenerGiftSignal.Dispatch();
			}
		}
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Progress = null;
        imgPro = null;
        TextScore = null;
    }

    protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
		TallenorSignals.GoldFlyToScoreBarFinishSignal.RemoveListener (setValue);
		TallenorSignals.GoldScoreBarResetSignal.RemoveListener (resetHandler);
	}
}
