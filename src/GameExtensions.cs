using System.Collections.Generic;

public static class GameExtensions
{
	// One item picked at random; the default value when there is none.
	public static T GetRandomItem<T>(this IList<T> pList)
	{
		return pList == null || pList.Count == 0 ? default(T) : pList[UnityEngine.Random.Range(0, pList.Count)];
	}

	public static bool IsNullOrEmpty(this string pText)
	{
		return string.IsNullOrEmpty(pText);
	}
}
