using UnityEngine;

// Fades a stage model's renderers in when it is placed and out when it is swapped away.
public class ShowModelFadeView : MonoBehaviour
{
	public float fadeTime = 1f;

	public void Open()
	{
		Fade(0, 1);
	}

	public void Close()
	{
		Fade(1, 0);
	}

	void Fade(float pFrom, float pTo)
	{
		SetAlpha(pFrom);
		LeanTween.value(gameObject, pFrom, pTo, fadeTime).setOnUpdate(SetAlpha);
	}

	void SetAlpha(float pAlpha)
	{
		foreach (Renderer render in GetComponentsInChildren<Renderer>())
		{
			foreach (Material mat in render.materials)
			{
				Color color = mat.color;
				color.a = pAlpha;
				mat.color = color;
			}
		}
	}
}
