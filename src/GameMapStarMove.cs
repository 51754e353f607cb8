/*
 * Flies a star to targetPos on Start and then celebrates there. After 0.1 s it plays a sound and
 * joins the target's parent, or the target itself if it has none. It tweens to the target's local
 * position and to unit scale in 0.6 s. It then spawns the shine particles as its child, hides its
 * Image, and pulses the target to 1.2 times its scale and back over 0.4 s. Finally it dispatches
 * MapStarFlyFinishSignal and destroys itself together with the particles.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;

public class GameMapStarMove : GameView 
{
	public Transform targetPos;
	public GameSceneID sceneId;

	private string pId;
	private bool mIsUnlocked;
	// effects
	private string prticlePresfabsName = "Particle System - Star Shine"; 
	
	[Inject]
	public MapStarFlyFinishSignal starFinish { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
	[Inject]
	public GameData gameData { get; set; }
	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }
	[Inject]
	public GamePluginManager pluginManager{get;set;}

	void Start()
	{
		StartCoroutine(FlyStar());
	}

	IEnumerator FlyStar()
	{
		yield return new WaitForSeconds(0.1f);
		soundManager.PlaySound(CustomSoundMapping.Map.ClickStarFlyToMapButton, TabTale.SoundLayer.Main, false);
		if(targetPos.parent != null){
			gameObject.transform.parent = targetPos.parent;
		}
		else{
			gameObject.transform.parent = targetPos;
		}
		
		LeanTween.moveLocal(gameObject,targetPos.localPosition,0.6f);
		LeanTween.scale(gameObject,Vector3.one,0.6f);
		yield return new WaitForSeconds(0.6f);
		GameObject effect =Resources.Load<GameObject>(prticlePresfabsName);
		effect = Instantiate<GameObject> (effect);
		effect.transform.SetParent(transform);
		ParticleSystem particle=effect.GetComponent<ParticleSystem>();
		// The particle takes the star's layer so the same cameras render it.
		effect.layer = gameObject.layer;
		particle.Play();
		gameObject.GetComponent<Image>().enabled = false;
		soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, TabTale.SoundLayer.Main, false);
		GameObject targetscale = targetPos.gameObject;
		Vector3 scale = targetscale.transform.localScale;
		LeanTween.scale(targetscale,scale * 1.2f,0.2f);
		yield return new WaitForSeconds(0.2f);
		LeanTween.scale(targetscale,scale,0.2f);

		yield return new WaitForSeconds(0.2f);

		starFinish.Dispatch();
		Destroy(gameObject);
	}
}
