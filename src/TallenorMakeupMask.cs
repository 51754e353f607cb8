using UnityEngine;

/// <summary>
/// A texture read by 0..1 coordinates: the canvas mask that sets where paint may land. Its pixels
/// are read once, when it is made.
/// </summary>
public class TallenorMakeupMask
{
	public Texture2D texture;
	Color[] pixels;

	public TallenorMakeupMask(Texture2D pTexture)
	{
		texture = pTexture;
		if (pTexture != null)
		{
			pixels = pTexture.GetPixels();
		}
	}

	/// <summary>
	/// The nearest pixel at (u, v); white everywhere without a texture, clear outside it.
	/// </summary>
	public Color Sample(float u, float v)
	{
		if (pixels == null)
		{
			return Color.white;
		}
		if (u < 0 || v < 0 || u >= 1 || v >= 1)
		{
			return Color.clear;
		}
		return pixels[(int)(v * texture.height) * texture.width + (int)(u * texture.width)];
	}
}

/// <summary>
/// The brush: its texture's alpha is the stroke's shape and strength over a square 2 * Size
/// canvas pixels wide.
/// </summary>
public class TallenorMakeupBrush : TallenorMakeupMask
{
	/// <summary>
	/// Half the stamp's width in canvas pixels; a new brush takes half its texture's width.
	/// </summary>
	public float Size { get; set; }

	public TallenorMakeupBrush(Texture2D pTexture) : base(pTexture)
	{
		Size = pTexture == null ? 16 : (pTexture.width + 1) / 2;
	}
}

/// <summary>
/// The colour laid down: read across the whole canvas (CanvasArea) or across each brush stamp
/// (BrushArea).
/// </summary>
public class TallenorMakeupPattern : TallenorMakeupMask
{
	public enum FillMode
	{
		CanvasArea,
		BrushArea,
	}

	public FillMode fillMode;

	public TallenorMakeupPattern(Texture2D pTexture, FillMode pFillMode) : base(pTexture)
	{
		fillMode = pFillMode;
	}
}
