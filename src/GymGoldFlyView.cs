/*
 * Plays the star reward effect. Each GymGenerateStarSignal spawns a star prefab at the hit
 * position and tweens it toward flyToTarget over 0.4 s. After 0.3 s a coroutine plays the arrival
 * sound, dispatches GoldFlyToScoreBarFinishSignal with the star count and destroys the star.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class GymGoldFlyView : GameView
{   
    [Inject]
    public SoundManager soundManager { get; set; }

    public Transform GoldParent;
    public GameObject flyToTarget;
    private string starPerfabName = "UIPrefabs/GYMGold";

	protected override void OnRegister() {
		base.OnRegister();
		TallenorSignals.GymGenerateStarSignal.AddListener(GenerateStar);
	}

	protected override void OnUnRegister() {
		TallenorSignals.GymGenerateStarSignal.RemoveListener(GenerateStar);
        base.OnUnRegister();
	}

    void GenerateStar(int value, Vector3 pos) {   // 生成一颗星 动画（飞出） + 动画数字飞入
        GameObject star = (GameObject)Instantiate(Resources.Load(starPerfabName, typeof(GameObject)));
        star.transform.SetParent(GoldParent);
        star.transform.position = pos;
        star.transform.localScale = Vector3.one;
		// Making the star the last sibling draws it above the other children of GoldParent.
		star.transform.SetAsLastSibling();
		LeanTween.move(star, flyToTarget.transform.position, 0.4f);
        StartCoroutine(DestoryStar(star, value));
	}

    IEnumerator DestoryStar(GameObject star, int value) {
        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
        TallenorSignals.GoldFlyToScoreBarFinishSignal.Dispatch(value);
        Destroy(star.gameObject);
    }
}
