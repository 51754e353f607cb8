using UnityEngine;

// A texture read by 0..1 coordinates: where paint may land.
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

	// The nearest pixel at (u, v); white everywhere without a texture, clear outside it.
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

// The brush: its alpha is the stamp's shape over 2 * Size canvas pixels.
public class TallenorMakeupBrush : TallenorMakeupMask
{
	// Half the stamp's width in canvas pixels; a new brush takes half its texture's width.
	public float Size { get; set; }

	public TallenorMakeupBrush(Texture2D pTexture) : base(pTexture)
	{
		Size = pTexture == null ? 16 : (pTexture.width + 1) / 2;
	}
}

// The colour laid down, across the canvas or across each brush stamp.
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
