/*
 * Spawns batches of collectible gold coins when GenerateStarSingal fires, splits the signalled
 * value across the coins and releases them one at a time. OnRegister subscribes and sizes the
 * stars array to match starRange. Each signal starts GenerateArrayStar, which either hands an
 * evenly divisible value to GenerateStar or splits it itself. Every coin is then instantiated,
 * parented by SetStarParent, placed at a random x inside its own starRange slot and given its
 * share.
 */
using System;
using UnityEngine;
using strange.extensions.context.api;
using System.Collections;
using Random = UnityEngine.Random;

/// <summary>
/// Serializable key/value pair; the fields have no setters, so their values come only from Unity
/// serialization.
/// </summary>
[Serializable]
public class SerializableMapping<T, V>
{
	[SerializeField]
	private T key;

	[SerializeField]
	private V value;

	public SerializableMapping()
	{
	}

	public T Key {
		get {
			return key;
		}
	}

	public V Value {
		get {
			return value;
		}
	}
}

public class GameGenerateStarView:TabTale.GameView
{

    public string ParentGameObjectName = "Anchor_Bottom";

    public Vector2[] starRange;

    public float y;

	[SerializeField]
	private Transform m_ParentTransform;

	private GameObject[] stars;

	private int allValue;

	private string starPerfabName = "Prefabs/Gold";

    [Inject]
    public GameData mGameData { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister ();
		TallenorSignals.GenerateStarSingal.AddListener (startGenerateStar);
		// One slot per starRange entry; a batch indexes both arrays by coin, so count must not
		// exceed starRange.Length.
		stars = new GameObject[starRange.Length];
	}

	protected override void OnUnRegister()
	{
		TallenorSignals.GenerateStarSingal.RemoveListener (startGenerateStar);
		base.OnUnRegister ();
	}

	private void startGenerateStar(int count,int value)
	{
		StartCoroutine (GenerateArrayStar (count,value));
	}

	IEnumerator GenerateStar(int count,int value)
	{
		float randomX = 0f;
		for(int i = 0; i < count; i++)
		{
			GameObject star = Instantiate (Resources.Load(starPerfabName, typeof(GameObject))) as GameObject;
			SetStarParent (star);
			// Coins from the third onward (i = 2, 3, …) are flagged isLeft and mirrored 180° on Y,
			// both the root and its Gold child.
			if(i > 1)
			{
				star.transform.Find("Gold").GetComponent<GameGoldMoveView>().isLeft = true;
				star.transform.localEulerAngles = new Vector3(0f,180f,0f);
				star.transform.Find("Gold").localEulerAngles = new Vector3(0f,180f,0f);
			}
			star.transform.Find("Gold").GetComponent<GameGoldMoveView>().value = value;
			randomX = Random.Range (starRange [i].x, starRange [i].y);
			star.transform.localPosition = new Vector3 (randomX, y, 0f);
			star.transform.localScale = UnityEngine.Vector3.one;
			star.transform.SetAsLastSibling();
			// Random pause of 0.4 to 0.61 s before the next coin appears.
			var time = UnityEngine.Random.Range(0.4f,0.61f);
			stars[i] = star;
			yield return new WaitForSeconds (time);
		}
	}

	IEnumerator GenerateArrayStar(int count,int value)
	{
		// Running total across all batches; once it reaches 100, later signals spawn nothing.
		if (allValue >= 100) {
			yield break;
		}
		allValue += value;
		int[] valueArr = new int[count];
		// Even split, e.g. count 3 and value 9 give three coins worth 3 each; count 1 always lands
		// here.
		if (value % count == 0) {
			StartCoroutine (GenerateStar (count, value / count));
			yield break;
		}
		// Uneven split: the first count-1 coins share value evenly and the last gets the
		// remainder, e.g. count 3 and value 7 give 3, 3, 1.
		for (int val = 0; val < count-1; val++) {
			valueArr [val] = value / (count -1);
		}
		valueArr [count - 1] = value % (count - 1);

		float randomX = 0f;
		for(int i = 0; i < count; i++)
		{
			GameObject star = Instantiate (Resources.Load(starPerfabName, typeof(GameObject))) as GameObject;
			SetStarParent (star);
			if(i > 1)
			{
				star.transform.Find("Gold").GetComponent<GameGoldMoveView>().isLeft = true;
				star.transform.localEulerAngles = new Vector3(0f,180f,0f);
				star.transform.Find("Gold").localEulerAngles = new Vector3(0f,180f,0f);
			}
			star.transform.Find("Gold").GetComponent<GameGoldMoveView>().value = valueArr[i];
			randomX = Random.Range (starRange [i].x, starRange [i].y);
			star.transform.localPosition = new Vector3 (randomX, y, 0f);
			star.transform.localScale = UnityEngine.Vector3.one;
			star.transform.SetAsLastSibling();
			var time = UnityEngine.Random.Range(0.4f,0.61f);
			stars[i] = star;
			yield return new WaitForSeconds (time);
		}
	}

	private void SetStarParent(GameObject pStar)
	{
		// Uses the inspector-assigned parent when one is set, otherwise looks up
		// ParentGameObjectName in the scene on each call.
		if(m_ParentTransform == null)
		{
            pStar.transform.SetParent(GameObject.Find(ParentGameObjectName).transform);
		}
		else
		{
			pStar.transform.SetParent(m_ParentTransform);
		}
    }
}
