/*
 * Builds a MakeupStepData for the injected makeup category and hands it to the controller's setter
 * for that category, then sets the brush size through the matching controller method. Each handled
 * case loads the brush texture and a category-specific canvas mask from Resources. Each case also
 * uses the injected texture as the pattern, filled over the canvas area. Lipstick, lipgloss and
 * cheek go to SetMakeupData, eyeline and eyeshadow to SetMakeupEyeShadowData, eyelash to
 * SetMakeupEyeLashData and painting to SetMakeupPaintingData. A category without a case sends
 * nothing to the controller.
 */
using UnityEngine;
using strange.extensions.command.impl;

public class GameMakeupSetupCommand : Command
{
	[Inject]
	public AssetCategoryType targetCategoryType{ get;set; }

	[Inject]
	public Texture2D targetTexture{ get;set; }

	[Inject]
	public GameMakeupController makeupController{ get;set; }

	/// <summary>
	/// Set by each case and read only after the switch, when updateBrushSize is true.
	/// </summary>
	private float brushSize;
	private Texture2D brushTexture;
	/// <summary>
	/// Stays false for any category the switch does not handle, which skips every brush-size call
	/// below.
	/// </summary>
	private bool updateBrushSize;

	public override void Execute ()
	{
		// A new MakeupStepData is built on every execution and passed to exactly one controller
		// setter.
		MakeupStepData makeupData = new MakeupStepData();
		switch (targetCategoryType)
		{
		case AssetCategoryType.Makeup_Lipstick:

			updateBrushSize = true;
			// Resources.Load returns null when no asset exists at the path, so a missing brush
			// leaves brushMask and eraseMask null.
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 50.0f;
			makeupData.stepType = MakeupStepType.LipStick;
			// Lipstick and lipgloss share layer 1, and cheek and painting share layer 2.
			makeupData.layerId = 1;
			makeupData.brushMask = brushTexture;
			makeupData.eraseMask = brushTexture;
			makeupData.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;

			makeupController.SetMakeupData(makeupData);
			break;

		case AssetCategoryType.Makeup_Lipgloss:
			updateBrushSize = true;
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 50.0f;
			makeupData.stepType = MakeupStepType.LipGloss;
			makeupData.layerId = 1;
			makeupData.brushMask = brushTexture;
			makeupData.eraseMask = brushTexture;
			makeupData.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;

			makeupController.SetMakeupData(makeupData);
			break;

		case AssetCategoryType.Makeup_Cheek:
			updateBrushSize = true;
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 100.0f;
			makeupData.stepType = MakeupStepType.Cheek;
			makeupData.layerId = 2;
			makeupData.brushMask = brushTexture;
			makeupData.eraseMask = brushTexture;
			makeupData.canvasMask = Resources.Load("Makeup/cheek_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			makeupController.SetMakeupData(makeupData);
			break;

		case AssetCategoryType.Makeup_Eyeline:
			updateBrushSize = true;
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 65.0f;
			makeupData.stepType = MakeupStepType.EyeLine;
			makeupData.layerId = 4;
			makeupData.brushMask = brushTexture;
			makeupData.eraseMask = brushTexture;
			makeupData.canvasMask = Resources.Load("Makeup/eyeline_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			// Eyeline goes through the eye shadow setter, the same as EyeShadow, and its brush
			// size also ends in UpdateEyeShadowBrushSize.
			makeupController.SetMakeupEyeShadowData(makeupData);
			break;

		case AssetCategoryType.Makeup_EyeShadow:
			updateBrushSize = true;
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 65.0f;
			makeupData.stepType = MakeupStepType.EyeShadow;
			makeupData.layerId = 3;
			// Here the masks are loaded again by path without a type argument, instead of reusing
			// brushTexture.
			makeupData.brushMask = Resources.Load("brush/brush") as Texture2D;
			makeupData.eraseMask = Resources.Load("brush/brush") as Texture2D;
			makeupData.canvasMask = Resources.Load("Makeup/eyeshadow_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			makeupController.SetMakeupEyeShadowData(makeupData);
			break;

		case AssetCategoryType.Makeup_Eyelash:
			updateBrushSize = true;
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 100.0f;
			makeupData.stepType = MakeupStepType.Eyelash;
			makeupData.layerId = 7;
			makeupData.brushMask = Resources.Load("brush/brush") as Texture2D;
			makeupData.eraseMask = Resources.Load("brush/brush") as Texture2D;
			makeupData.canvasMask = Resources.Load("Makeup/eyelash_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			makeupController.SetMakeupEyeLashData(makeupData);
			break;
		case AssetCategoryType.Makeup_Painting:
			updateBrushSize = true;
			brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
			brushSize = 100.0f;
			makeupData.stepType = MakeupStepType.painting;
			makeupData.layerId = 2;
			makeupData.brushMask = Resources.Load("brush/brush") as Texture2D;
			makeupData.eraseMask = Resources.Load("brush/brush") as Texture2D;
			makeupData.canvasMask = Resources.Load("Makeup/painting_mask") as Texture2D;
			makeupData.patternMask = 	targetTexture as Texture2D;
			makeupData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			makeupController.SetMakeupPaintingData(makeupData);
			break;
		}

		// This picks the size setter by category. For example, Makeup_Cheek passes the exclusion
		// test and calls UpdateBrushSize(100). Makeup_Eyeline fails that test, matches neither
		// Eyelash nor Painting, and falls to UpdateEyeShadowBrushSize(65).
		if (updateBrushSize)
		{
			if (
				targetCategoryType != AssetCategoryType.Makeup_EyeShadow && 
				targetCategoryType != AssetCategoryType.Makeup_Eyeline && 
				targetCategoryType != AssetCategoryType.Makeup_Eyelash &&
				targetCategoryType != AssetCategoryType.Makeup_Painting)
			{
				makeupController.UpdateBrushSize(brushSize);
			}
			else
				if (targetCategoryType == AssetCategoryType.Makeup_Eyelash)
			{
				makeupController.UpdateEyeLashBrushSize(brushSize);
			}
			else 
				if (targetCategoryType == AssetCategoryType.Makeup_Painting)
			{
				makeupController.UpdatePaintingBrushSize(brushSize);
			}
			else
			{
				// Only EyeShadow and Eyeline reach this branch.
				makeupController.UpdateEyeShadowBrushSize(brushSize);
			}
		}
	}

}
