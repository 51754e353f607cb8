/*
 * Tints every skinned mesh under a crew character, can restore saved colors, and plays a wave
 * animation when its ground is selected. init caches each renderer with its _Color and _RimColor
 * values, and the color methods do nothing until init has run. A SelectCrewSignal dispatch
 * carrying this GroundIndex starts waving. After that, Update fires a new randomly blended wave
 * each time an idle state has lasted a random 5 to 15 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale;

public class SelectCrewSignal : Signal<int>{}
public class SelectCrewColorSignal : Signal<CharacterColorControl>{}

public class CharacterColorControl : GameView {
	
	Dictionary<SkinnedMeshRenderer,List<Color>> rendersColor;
	List<SkinnedMeshRenderer> renders;

	private float recordposz = -3.58f;

	private bool haveInit = false;

	public int GroundIndex;

	public int ColorIndex;

	public int directionIndex;

	[Inject] public SelectCrewSignal mSelectCrewSignal { get; set;}
	[Inject] public SelectCrewColorSignal mSelectCrewColorSignal { get; set;}
	[Inject] public GameData gameData{get;set;}

	/// <summary>
	/// May be called before Start, and Start skips it once haveInit is set. For each renderer the
	/// list holds _Color first and _RimColor second, each only if the material has that property.
	/// </summary>
	public void init(){
		renders = new List<SkinnedMeshRenderer> ();
		rendersColor = new Dictionary<SkinnedMeshRenderer, List<Color>> ();
		SkinnedMeshRenderer[] tmpRenders = gameObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
		foreach(var render in tmpRenders){
			renders.Add(render);
			List<Color> colors = new List<Color>();
			if(render.material.HasProperty("_Color")){
				colors.Add(render.material.GetColor("_Color"));
			}
			if(render.material.HasProperty("_RimColor")){
				colors.Add(render.material.GetColor("_RimColor"));
			}
			rendersColor.Add(render,colors);
		}
		if(crewAnim == null)
			crewAnim = this.GetComponent<Animator>();
		recordPos = this.transform.position;
		haveInit = true;
		randomTime = Random.Range(5,15.0f);
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		mSelectCrewSignal.AddListener (SelectCrew);
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
		mSelectCrewSignal.RemoveListener (SelectCrew);
	}

	protected override void Start ()
	{
		base.Start ();
		if (haveInit)
						return;
		init ();
	}


	public void SetCharacterColor(Color color){
		if (!haveInit)
						return;
		foreach(var render in renders){
			if(render.material.HasProperty("_Color")){
				render.material.SetColor("_Color",color);
			}
		}

	}

	public void SetCharacterRimColor(Color color){
		if (!haveInit)
						return;
		foreach(var render in renders){
			if(render.material.HasProperty("_RimColor")){
				render.material.SetColor("_RimColor",color);
			}
		}
	}

	public void ResetColor(){
		if (!haveInit)
						return;
		foreach(var render in rendersColor.Keys){
			var colors = rendersColor[render];
			for(int i=0;i<colors.Count;i++){
				// Position 1 is written as the rim color and position 0 as the main color,
				// matching the order in which init and RecordColors add them.
				string colorName = i == 1 ? "_RimColor" : "_Color";
				render.material.SetColor(colorName,colors[i]);
			}
		}
	}

	public bool canWave = false;
	private Animator crewAnim;
	/// <summary>
	/// Replaces the saved colors with the current material colors, so later ResetColor calls return
	/// to this state rather than the one captured by init.
	/// </summary>
	public void RecordColors(){
		rendersColor.Clear ();
		foreach(var render in renders){
			List<Color> colors = new List<Color>();
			if(render.material.HasProperty("_Color")){
				colors.Add(render.material.GetColor("_Color"));
			}
			if(render.material.HasProperty("_RimColor")){
				colors.Add(render.material.GetColor("_RimColor"));
			}
			rendersColor.Add(render,colors);
		}
	}
	
	private Vector3 recordPos;
	/// <summary>
	/// Every instance receives each dispatch. Only the one whose GroundIndex matches waves; the
	/// others stop and clear any pending Wave trigger.
	/// </summary>
	private void SelectCrew(int ground){
		if (this.GroundIndex == ground) {
			RandomWave();
			canWave = true;
			crewAnim.SetTrigger("Wave");
		}else {
			canWave = false;
			crewAnim.ResetTrigger("Wave");
		}
	}

	private float currentTime = 0;
	private float randomTime = 0;
	private void RandomWave(){
		// Integer Range excludes the upper bound, so Blend is 0 or 1. The idle timer restarts with
		// a fresh 5 to 15 second wait.
		int rando = Random.Range(0,2);
		crewAnim.SetFloat ("Blend", rando);
		crewAnim.SetTrigger ("Wave");
		currentTime = 0;
		randomTime = Random.Range(5,15.0f);
	}

	void Update(){
		if (!canWave || crewAnim == null)
						return;
		// Time accumulates only while layer 0 is in one of the two idle states, so playing the
		// wave itself does not count toward the wait.
		if (crewAnim.GetCurrentAnimatorStateInfo (0).IsName ("RightIdle") || crewAnim.GetCurrentAnimatorStateInfo (0).IsName ("LeftIdle")) {
						if (currentTime < randomTime) {
								currentTime += Time.deltaTime;
						} else {
								RandomWave ();
						}
				}
	} 

}
