/*
 * Positions and animates one crew group in a carousel of groups identified by CrewIndex, driven by
 * GameData signals. Showing a crew brings in its neighbours on both sides, with wraparound.
 * Dragging shifts every group by step slots of screenWidth/ratio, and the selected group grows to
 * full scale and moves further along z while the others shrink to 0.85. Confirming a choice flies
 * the chosen group along a curved spline and moves the rest far along x. Show and drag handlers
 * rebroadcast the current index through SelectCrewSignal for the crew characters.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using strange.extensions.signal.impl;

public class CrewGroupSelectControl : GameView {

	[Inject] public GameData gameData{get;set;}
	[Inject] public SelectCrewSignal mSelectCrewSignal { get; set;}

	public float screenWidth;
	public int CrewIndex;

	private float animtime = 0.5f;
	private float posz = -3.58f;
	private float posy = 0.15f;
	
	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.mShowOtherCrewSignal.AddListener (OnShowOtherCrew);
		gameData.mSelectCrewSignal.AddListener (OnSelectCrew);
		gameData.mSureSelectCrewSignal.AddListener (SureSelectCrew);
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
		gameData.mShowOtherCrewSignal.RemoveListener (OnShowOtherCrew);
		gameData.mSelectCrewSignal.RemoveListener (OnSelectCrew);
		gameData.mSureSelectCrewSignal.RemoveListener (SureSelectCrew);
	}

	private void OnShowOtherCrew(int index){
		// Indices wrap around: with 4 groups and index 0, leftIndex is 3 and rightIndex is 1. The
		// left neighbour starts at +screenWidth and slides to one slot; the right neighbour
		// mirrors this on the negative side.
		int leftIndex = index - 1 < 0 ? gameData.crewGroupsList.Count - 1 : index - 1;
		if (CrewIndex == leftIndex) {
				gameObject.SetActive(true);
				gameObject.transform.position = new Vector3(screenWidth,posy,posz);
				LeanTween.moveX(gameObject,screenWidth/ratio,0.3f);
				transform.localScale = Vector3.one * 0.85f;
		}
		int rightIndex = index + 1 > gameData.crewGroupsList.Count - 1 ? 0: index + 1;
		if (CrewIndex == rightIndex) {
				gameObject.SetActive(true);
				gameObject.transform.position = new Vector3(-screenWidth,posy,posz);
				LeanTween.moveX(gameObject,-screenWidth/ratio,0.3f);
				transform.localScale = Vector3.one * 0.85f;
		}
		mSelectCrewSignal.Dispatch(index);
	}

	public void OnClick(){
		if (groundStateControl == null)
			return;
		groundStateControl.OnPointerClick (null);
	}


	private void OnSelectCrew(int index,mDragMoveType type,int step = 1){
		if (type == mDragMoveType.Right) {
			for (int i=0;i<step;i++){
				// Groups entering from the negative side are placed before the shared tween. With
				// step 1, only index+1 is placed, two slots out at -2·screenWidth/ratio, and after
				// moving one slot it rests at -screenWidth/ratio.
				int showNextIndex = index + i + 2 - step;
				int rightIndex = showNextIndex > gameData.crewGroupsList.Count - 1 ? 0: showNextIndex;
			if (CrewIndex == rightIndex) {
					gameObject.SetActive(true);
					gameObject.transform.position = new Vector3(-(2+i)*screenWidth/ratio,posy,posz);
			}
			}
			// Every group tweens by step slots, whether or not it was just placed, so the whole
			// row shifts together.
			LeanTween.moveX(gameObject,transform.position.x + step *(screenWidth/ratio),animtime).setEase(LeanTweenType.easeInOutQuad);
		}else if (type == mDragMoveType.Left) {
			for (int i=0;i<step;i++){
				int showPreIndex = index - 1 - i;
				// Example with 5 groups, index 0 and step 2: i=0 gives -1, which wraps to 4, and
				// i=1 gives -2, which wraps to 3. These are placed 2 and 3 slots right before
				// every group moves two slots left.
				int leftIndex = showPreIndex < 0 ? gameData.crewGroupsList.Count + showPreIndex : showPreIndex;
			if (CrewIndex == leftIndex) {
					gameObject.SetActive(true);
					gameObject.transform.position = new Vector3((2+i)*screenWidth/ratio,posy,posz);
			}
			}
			LeanTween.moveX(gameObject,transform.position.x - step*(screenWidth/ratio),animtime).setEase(LeanTweenType.easeInOutQuad);
		}
		if (CrewIndex == index) {
				// The 0.85 scale threshold shows whether a group is currently shrunk, so a grow or
				// shrink tween starts only when its state changes.
				if (transform.localScale.x <= 0.85f) {
						LeanTween.scale (gameObject, Vector3.one, animtime);
						LeanTween.moveZ (gameObject, posz + 0.2f,animtime);
				}
		} else {
						if (transform.localScale.x > 0.85f) {
								LeanTween.scale (gameObject, Vector3.one * 0.85f, animtime);
								LeanTween.moveZ (gameObject, posz,animtime);
						}
				}
		mSelectCrewSignal.Dispatch (index);
	}

	private void SureSelectCrew(int index,Vector3 pos){
		if (CrewIndex == index) {
				// Builds a seven-point spline from the current position to pos. The start and end
				// points are doubled so the curve begins at sp and finishes at ep.
				Vector3 sp = transform.position;
				Vector3 ep = pos;
				Vector3 dir = ep - sp;
				Vector3 normal = dir;
				Vector3 flat = Vector3.zero;
				// OrthoNormalize normalises normal and turns the zero flat into a unit vector
				// perpendicular to it. Zeroing y keeps the sideways bow horizontal, peaking 0.3
				// units off the straight line at the midpoint.
				Vector3.OrthoNormalize(ref normal, ref flat);
				List<Vector3> points = new List<Vector3>();
				flat.y = 0;
				points.Add(sp);
				points.Add(sp);
				points.Add(sp + dir/4-flat*0.2f);
				points.Add(sp + dir/2-flat*0.3f);
				points.Add(sp + 3*dir/4-flat*0.2f);
				
				points.Add(ep);
				points.Add(ep);
				
				LeanTween.moveSpline(this.gameObject,points.ToArray(),animtime).setDelay(0.2f);
			    LeanTween.rotate(this.gameObject,new Vector3(0,10,0),animtime).setDelay(0.2f);
			    Transform group0Warm = transform.FindNode("warm",true);
			    if (group0Warm != null) {
				    group0Warm.gameObject.SetActive(false);
			    }
		} else{
			// Groups that were not chosen are moved far along x rather than deactivated.
			gameObject.transform.position = new Vector3(10000,posy,posz);
		}
	}

	/// <summary>
	/// Slot spacing is screenWidth divided by ratio; for example, a screenWidth of 9.3 gives 3
	/// units per slot.
	/// </summary>
	public float ratio = 3.1f;
	
	public CrewGroundControl groundStateControl;


	private float repairPosX;
}
