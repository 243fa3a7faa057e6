/*
 * Maps a fixed 2048×1536 design space, and a canvas whose height can be changed, onto the real
 * screen. Recalc derives one scale from canvasHeight and one from designHeight, both against
 * Screen.height, plus the width each space has at the screen's aspect ratio. The rect, font and
 * matrix helpers multiply or divide by one of those two scales, and the design-space helpers also
 * center the 2048-wide area horizontally. Setting Height or Scale does not rerun Recalc, so Recalc
 * must be called again after Height changes.
 */
using UnityEngine;

public class CHScreen
{
  protected float canvasNormalWidth;
  protected float canvasWidth;
  protected float canvasScaleValue;
  protected float designScaleValue;
  protected float designWidth = 2048 ;
  protected float designHeight = 1536 ;
	protected float canvasHeight = 1536 ;

	public CHScreen() {
    Recalc();
  }

  public float CanvasNormalWidth {
      get { return canvasNormalWidth; }
  }
	public float CanvasNormalHeight {
		get { return designHeight; }
	}

  public float Width { get{ return canvasWidth; } }
	public float Height { 
		get{ return canvasHeight; }
		set{ canvasHeight = value; }
	}
	
	public float Scale { 
		get{ return canvasScaleValue; }
		set{ canvasScaleValue = value; }
	}
	
  public void Recalc() {
    // For example, a 1024×768 screen with canvasHeight 1536 gives a scale of 0.5 and a canvasWidth
    // of 2048.
    canvasScaleValue = Screen.height / canvasHeight;
    designScaleValue = Screen.height / designHeight;

    canvasWidth = Screen.width / canvasScaleValue;
    canvasNormalWidth = Screen.width / designScaleValue;
  }

  public int FontSize( int fontSize ) {
    return Mathf.RoundToInt( fontSize * canvasScaleValue );
  }
	
	public bool IsPhone{
		get {
			// The pixel diagonal divided by dpi gives inches, with 96 used when Unity reports a
			// dpi of 0; any diagonal of 6.8 inches or less counts as a phone.
			var physicalSize = Mathf.Sqrt( Screen.width * Screen.width + Screen.height * Screen.height ) / (Screen.dpi == 0 ? 96 : Screen.dpi);
			return physicalSize <= 6.8f;
		}
	}  

  public int FontSizeNonScale( int fontSize ) {
    return Mathf.RoundToInt( fontSize * designScaleValue );
  }

  public Rect DesignRect( Rect source ) {
    return DesignRect( source.xMin, source.yMin, source.width, source.height );
  }

	public Rect DesignRect(float left, float top, float width, float height) {
		// Shifts left by half the extra design width, then scales: on a 1920×1080 screen the scale
		// is 0.703125 and canvasNormalWidth is about 2730.67, so x gains about 341.33 design
		// units, which is 240 pixels.
		return new Rect(((canvasNormalWidth - designWidth) / 2 + left) * designScaleValue, top * designScaleValue, width * designScaleValue, height * designScaleValue);
	}
	
	public Rect CanvasRect( Rect source ) {
    return CanvasRect( source.xMin, source.yMin, source.width, source.height );
  }
	
	public Rect CanvasRect(float left, float top, float width, float height) {
		return new Rect(left * canvasScaleValue, top * canvasScaleValue, width * canvasScaleValue, height * canvasScaleValue);
	}
	
	public Rect CanvasRectNonScale( Rect source ) {
    return CanvasRectNonScale( source.xMin, source.yMin, source.width, source.height );
  }

	public Rect CanvasRectNonScale(float left, float top, float width, float height) {
		return new Rect(left * designScaleValue, top * designScaleValue, width * designScaleValue, height * designScaleValue);
	}
	
  public Rect AntiCanvasRect( Rect source ) {
    // Inverse of CanvasRect; a scale of zero yields infinite values.
    return new Rect(source.xMin / canvasScaleValue, source.yMin / canvasScaleValue, source.width / canvasScaleValue, source.height / canvasScaleValue);
  }

  public Matrix4x4 Matrix
  {
    get{
    return Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(canvasScaleValue, canvasScaleValue, 1));
    }
  }

  public Matrix4x4 DesignMatrix
  {
    get{
        // Applies the same 240-pixel centering offset as DesignRect (in the 1920×1080 case) before
        // the uniform design scale.
        return Matrix4x4.TRS(new Vector3((Screen.width - designWidth * designScaleValue) / 2, 0, 0), Quaternion.identity, new Vector3(designScaleValue, designScaleValue, 1));
    }
  }

  public Matrix4x4 IdentityMatrix
  {
    get{
      return Matrix4x4.identity;
    }
  }

  //default rotate center is canvas' left top.
  public Matrix4x4 RotateAroundPivot(Vector3 position, float angle){
	  // The position is in design units and the rotation is about the z axis, so it turns in the
	  // screen plane.
	  return Matrix4x4.TRS(new Vector3((Screen.width - designWidth * designScaleValue) / 2, 0, 0) + position * designScaleValue, Quaternion.AngleAxis(angle,Vector3.forward), new Vector3(designScaleValue, designScaleValue, 1));
  }
}
