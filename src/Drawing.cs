/*
 * Paints soft-edged line strokes into a Texture2D and can flood it with one colour. PaintLine
 * converts endpoints to pixels and reads only the stroke's bounding box, padded by rad and clamped
 * to the texture. It blends each pixel toward col by a falloff of its distance to the segment,
 * then writes the block back. Neither method calls Apply, so the caller must do so for the changes
 * to show.
 */
using System.Linq;
using UnityEngine;

public class Drawing
{
    public static void PaintLine(Vector2 from, Vector2 to, float rad, Color col, float hardness, Texture2D texture)
    {
        // Endpoints come in as 0–1 texture coordinates; (0.5, 0.5) on a 256-pixel texture becomes
        // (128, 128).
        from = new Vector2(from.x * texture.width, from.y * texture.height); to = new Vector2(to.x * texture.width, to.y * texture.height);

        int minY = Mathf.Clamp( (int)(Mathf.Min (from.y, to.y) - rad), 0, texture.height);
        int minX = Mathf.Clamp( (int)(Mathf.Min (from.x, to.x) - rad), 0, texture.width );
        int maxY = Mathf.Clamp( (int)(Mathf.Max (from.y, to.y) + rad), 0, texture.height);
        int maxX = Mathf.Clamp( (int)(Mathf.Max (from.x, to.x) + rad), 0, texture.width);

        int w = maxX - minX; int h = maxY - minY;

        // One extra pixel of radius lets pixels just past the edge still be tested.
        float paddedRadiusSqr = (rad + 1) * (rad + 1);
        Color[] pixels = texture.GetPixels(minX, minY, w, h);
        Vector2 cPos = new Vector2(minX, minY);
        for (int i = 0; i < h; i++) {
            for (int j = 0; j < w; j++) {
                Vector2 p = new Vector2(j, i) + cPos;
                // Distance is measured from the pixel centre rather than its corner.
                Vector2 p2 = p + new Vector2(.5f, .5f);
                float dist = (p2 - NearestPointStrict (from, to, p2)).sqrMagnitude;
                if (dist > paddedRadiusSqr)
                    continue;

                // At distance 0 the falloff is about 0.943 and at distance rad about 0.0026, then
                // it is multiplied by hardness.
                dist = GaussFalloff(Mathf.Sqrt(dist), rad) * hardness;
                Color pointColor;
                if (dist > 0)
                    pointColor = Color.Lerp(pixels[i*w+j], col, dist);
                else
                    pointColor = pixels[i * w + j];
                    // Index i*w+j is row-major, matching the block layout returned by GetPixels.
                    pixels [i * w + j] = pointColor;    
            }
        }

        texture.SetPixels((int)cPos.x, (int)cPos.y, w, h, pixels);
    }

    public static Texture2D Restore(Color col,Texture2D texture) {
        
        for (int i = 0; i < texture.height; i++) {
            for (int j = 0; j < texture.width; j++) {
                texture.SetPixel( j, i, col);
            }
        }
        return texture;
    }


    static Vector2 NearestPointStrict (Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        Vector2 lineDirection = lineEnd - lineStart;
        // A zero-length line is a dot at its start.
        if (lineDirection.sqrMagnitude == 0)
            return lineStart;
        Vector2 unitLineDirection = Normalize(lineDirection);
        // The divisor is 1 for a unit vector; clamping to the segment length keeps the result
        // between the endpoints.
        float scalar = Vector2.Dot (point - lineStart, unitLineDirection) / Vector2.Dot (unitLineDirection, unitLineDirection);
        return lineStart + Mathf.Clamp(scalar, 0.0f, lineDirection.magnitude) * unitLineDirection;
    }

    static float GaussFalloff(float distance, float inRadius)
    {
        return Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(distance/inRadius, 2.5f) - 0.01f));
    }

    static Vector2 Normalize( Vector2 p ) {
        float d = p.magnitude;
        // A zero vector would divide by zero; NearestPointStrict returns before calling this in
        // that case.
        return p / d;
    }
}
