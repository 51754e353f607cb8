using UnityEngine;

// One make-up step: its canvas layer, brushes, canvas mask and pattern.
public class MakeupStepData
{
	public MakeupStepType stepType;
	public int layerId;
	public Texture2D brushMask;
	public Texture2D eraseMask;
	public Texture2D canvasMask;
	public Texture2D patternMask;
	public TallenorMakeupPattern.FillMode patternFillMode;
}
