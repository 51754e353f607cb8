/*
 * Plays a frame animation on this object's Image from sprites loaded at Resources paths mPrefix
 * plus initIndex through maxIndex. The sprites are advanced at framesPerSecond in Update.
 * ResetList rebuilds the list and restarts at index 0 each time the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class GameSpriteChangeView : MonoBehaviour
{
    public int initIndex;
    public int maxIndex;
    public int framesPerSecond;
    Sprite mSprite;

    protected float mDelta = 0f;

    ArrayList mList = new ArrayList();
    //paths which loaded pictures.
    public string mPrefix = string.Empty;
    int mIndex = 4;

    public bool mSnap = true;

    void Start()
    {
        // OnEnable runs before Start, so on the first activation the list is built twice. The
        // Clear in ResetList prevents duplicate entries.
        ResetList();
    }

    void Update()
    {
        if (mList.Count > 1 && UnityEngine.Application.isPlaying && framesPerSecond > 0)
        {
            mDelta += UnityEngine.Time.deltaTime;
            float rate = 1f / framesPerSecond;

            if (rate < mDelta)
            {
                // One period is subtracted and the remainder is kept. At 10 fps the rate is 0.1 s:
                // seven frames of 0.016 s give 0.112, one step is taken, and 0.012 carries over.
                // Only one step is taken per Update.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                if (++mIndex >= mList.Count) mIndex = 0;

                GetComponent<UnityEngine.UI.Image>().sprite = (Sprite)mList[mIndex];

                if (mSnap) GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            }
        }
    }

    void OnEnable()
    {
        ResetList();
    }

    void ResetList()
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UnityEngine.UI.Image>().sprite;
        }

        mIndex = 0;
        mList.Clear();
      
        // The first sprite shown is mPrefix plus "1". When initIndex is 1, that is the same image
        // as mList[0].
        GetComponent<UnityEngine.UI.Image>().sprite = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(mPrefix + (mIndex + 1).ToString(), typeof(Sprite))) as Sprite;

        for (int i = initIndex; i <= maxIndex; i++)
        {
            mList.Add(UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(mPrefix + i.ToString(), typeof(Sprite))) as Sprite);
        }
    }
}
