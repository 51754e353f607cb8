/*
 * Plays a sprite flip-book on this object's Image. ResetList loads frames named mPrefix plus a
 * number from Resources, on Start and on every enable. Update advances one frame every
 * 1/framesPerSecond seconds. Each frame step also starts a coroutine that plays ani once, time
 * seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameMapSpriteChangeView : MonoBehaviour 
{
	
	public int initIndex;
	public int maxIndex;
	public int framesPerSecond;
	public Animation ani;

	public string mPrefix = string.Empty;
	protected float mDelta = 0f;

	private Sprite mSprite;
	public bool mSnap = true;


	List<object> mList = new List<object>();
	private int mIndex = 4;
	public float time;

	private bool isStart;
	void Start()
	{
		ResetList();
	}
	
	void Update ()
	{
		if (mList.Count > 1 && Application.isPlaying && framesPerSecond > 0)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / framesPerSecond;


			if (rate < mDelta)
			{
				StartCoroutine("PlayAnimation");
				// The surplus over one frame carries over. At 10 frames per second rate is 0.1, so
				// an mDelta of 0.13 steps one frame and keeps 0.03.
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				if (++mIndex >= mList.Count)
				{
					mIndex = 0;
				}

				GetComponent<Image>().sprite = (Sprite)mList[mIndex];
				if (mSnap) GetComponent<Image>().SetNativeSize();
			}
		}
	}

	IEnumerator PlayAnimation()
	{
		yield return new WaitForSeconds(time);
		if(!isStart)
		{
			isStart = true;
			ani.Play();
		}
	}

	void OnEnable()
	{
		ResetList();
	}

	void ResetList()
	{
		if (mSprite == null){
			mSprite = GetComponent<Image>().sprite;
		}
		
		mIndex = 0;
		mList.Clear();
		
		GetComponent<Image>().sprite = Instantiate(Resources.Load(mPrefix + (mIndex+1).ToString(),typeof(Sprite))) as Sprite;
		for (int i = initIndex; i<=maxIndex; i++)
		{
			mList.Add(Instantiate(Resources.Load(mPrefix + (i).ToString(),typeof(Sprite))) as Sprite);
		}
	}
}
