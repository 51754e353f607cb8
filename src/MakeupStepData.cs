using UnityEngine;

/// <summary>
/// One make-up step: the canvas layer it paints on, its brush, erase brush, canvas mask and the
/// pattern painted inside it.
/// </summary>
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
