using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

// Carries the face mesh that the spa tools treat.
public class GameSpaSetupSignal : Signal<Transform>
{
}

// Starts a spa on a face: binds the kits, lays the blemishes on and finds the pimples.
public class GameSpaSetupCommand : Command
{
	[Inject]
	public Transform faceTrans { get; set; }

	[Inject]
	public GameMakeupController makeupController { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	public override void Execute()
	{
		makeupController.SpaTargetTrans = faceTrans;
		// The second role has her own blemish textures, as her spa tools have their own masks.
		bool bella = gameData.curRole == GameCharacterTypes.Bella;
		gameData.listPimeplePos = LayBlemish(MakeupStepType.Pimple, bella ? "Spa/pimple_003" : "Spa/pimple_001");
		gameData.listPimepleSwabPos = LayBlemish(MakeupStepType.PimpleSwab, bella ? "Spa/pimple_004" : "Spa/pimple_002");
		gameData.listSpaOverCategory.Clear();
		gameData.listSpaTipCategoryDatas.Clear();
	}

	// Returns the texture coordinates of the centres of the texture's opaque spots.
	List<Vector2> LayBlemish(MakeupStepType pLayer, string pPath)
	{
		List<Vector2> spots = new List<Vector2>();
		Texture2D texture = Resources.Load(pPath, typeof(Texture)) as Texture2D;
		if (texture == null)
		{
			return spots;
		}
		makeupController.mMainMakeupKit.FillLayer((int)pLayer, texture);
		int w = texture.width;
		Color[] pixels = texture.GetPixels();
		bool[] seen = new bool[pixels.Length];
		Stack<int> stack = new Stack<int>();
		for (int i = 0; i < pixels.Length; i++)
		{
			if (seen[i] || pixels[i].a < 0.5f)
			{
				continue;
			}
			float sumX = 0, sumY = 0, count = 0;
			seen[i] = true;
			stack.Push(i);
			while (stack.Count > 0)
			{
				int p = stack.Pop();
				sumX += p % w;
				sumY += p / w;
				count++;
				foreach (int q in new int[] { p % w > 0 ? p - 1 : -1, p % w < w - 1 ? p + 1 : -1, p - w, p + w })
				{
					if (q >= 0 && q < pixels.Length && !seen[q] && pixels[q].a >= 0.5f)
					{
						seen[q] = true;
						stack.Push(q);
					}
				}
			}
			spots.Add(new Vector2((sumX / count + 0.5f) / w, (sumY / count + 0.5f) / texture.height));
		}
		return spots;
	}
}
