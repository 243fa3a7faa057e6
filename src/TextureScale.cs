/*
 * Builds new textures by bilinear sampling of a source: a plain resize, a centred crop that fills
 * the target aspect ratio, and a cut of a source rectangle. Each method writes pixels into a fresh
 * Texture2D with SetPixel and returns it without calling Apply. The caller therefore has to apply
 * the result before its pixels are uploaded.
 */
using UnityEngine;

public class TextureScale
{
	public static Texture2D ScaleTextureBilinear(Texture2D texture, int newWidth, int newHeight)
	{
		Texture2D replace = new Texture2D(newWidth, newHeight);
		for (int i = 0; i < newHeight; ++i)
		{
			for (int j = 0; j < newWidth; ++j)
			{
				// Samples at j/newWidth, so the last column reads just short of the source's right
				// edge.
				replace.SetPixel(j, i, texture.GetPixelBilinear((float)j / newWidth, (float)i / newHeight));
			}
		}
		return replace;
	}

	public static Texture2D CropTextureBilinear(Texture2D texture, int newWidth, int newHeight)
	{
		// A source no larger than the target on both axes is copied at its own size without
		// scaling.
		if (texture.width <= newWidth && texture.height <= newHeight)
		{
			Texture2D copy = new Texture2D(texture.width, texture.height);
			copy.SetPixels32(texture.GetPixels32());
			return copy;
		}

		float targetRatio = (float)newWidth / newHeight;
		float currentRatio = (float)texture.width / texture.height;

		//둘의 비율이 같으면 그대로 크기만 조정
		if (targetRatio == currentRatio)
			return ScaleTextureBilinear(texture, newWidth, newHeight);	

		// The target is wider than the source, so scaling follows the width and rows are cropped
		// equally at top and bottom. E.g. a 200x200 source cropped to 100x50 gives compareRatio 2
		// and offsetY (200-100)/2 = 50, so source rows 50 to 148 are sampled.
		if (targetRatio > currentRatio)
		{
			Texture2D replace = new Texture2D(newWidth, newHeight); //새로 생성할 텍스처
			float compareRatio = (float)texture.width / newWidth;		//newWidth 기준으로 texture 의 비율 구함
			float offsetY = (texture.height - newHeight * compareRatio) / 2;

			for (int i = 0; i < newHeight; ++i)
			{
				for (int j = 0; j < newWidth; ++j)
				{
					replace.SetPixel(j, i, texture.GetPixelBilinear((float)j / newWidth, (i * compareRatio + offsetY)/ texture.height));
				}
			}
			return replace;
		}
		else
		{
			// The target is taller than the source, so scaling follows the height and columns are
			// cropped equally on both sides.
			Texture2D replace = new Texture2D(newWidth, newHeight);
			float compareRatio = (float)texture.height / newHeight;
			float offsetX = (texture.width - newWidth * compareRatio) / 2;
			for (int i = 0; i < newHeight; ++i)
			{
				for (int j = 0; j < newWidth; ++j)
				{
					replace.SetPixel(j, i, texture.GetPixelBilinear((j*compareRatio + offsetX) / texture.width, (float)i / newHeight));
				}
			}
			return replace;
		}
		
	}

	public static Texture2D CutTextureBilinear(Texture2D texture, Rect sourceRect, int newWidth, int newHeight)
	{
		Texture2D result = new Texture2D(newWidth, newHeight);
		float w = sourceRect.width / newWidth;
		float h = sourceRect.height / newHeight;
		for (int i = 0; i < newHeight; ++i)
		{
			for (int j = 0; j < newWidth; ++j)
			{
				// sourceRect.y counts from the top while the v coordinate of GetPixelBilinear
				// counts from the bottom, so v is flipped and rows are written bottom-up, which
				// keeps the cut upright.
				result.SetPixel(j, newHeight - i - 1, texture.GetPixelBilinear((sourceRect.x + (j * w)) / texture.width, (texture.height - (sourceRect.y + (i * h))) / texture.height));
			}
		}
		return result;
	}
}
