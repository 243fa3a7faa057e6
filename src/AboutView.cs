/*
 * Shows a full-screen about page with a return button, a tappable link area and a version label,
 * and hands control back to the ChapterView on the same GameObject when closed. Start loads the
 * textures and builds a one-hotspot TVRemoteControl; selecting hotspot 1 returns the same way as
 * the on-screen button or the Escape key. OnGUI recalculates the canvas every frame before
 * drawing. It then maps the link and version rects from a 2048x1536 design space onto the real
 * screen. A double click in the bottom-right corner shows the source label for one second through
 * a coroutine.
 */
using UnityEngine;
using System.Collections;

public class AboutView : MonoBehaviour {
    
    private CHScreen screen;
    private CHResources resources;
    
    private Texture backgroundTex;
    
    private GUIStyle returnStyle;
    private Rect returnRect;
    
    /// <summary>
    /// Design-space coordinates on the 2048x1536 background; OnGUI scales them into urlRect every
    /// frame.
    /// </summary>
    private Rect urlDesignRect = new Rect(1178, 1055, 475, 128);
    private Rect urlRect;
    
    private Rect versionDesignRect = new Rect(1178, 1175, 475, 128);
    private Rect versionRect;
    private GUIStyle versionStyle;
    
    /// <summary>
    /// Set for one second by ShowSource after a double click, and read by OnGUI to draw the source
    /// label.
    /// </summary>
    private bool showSource = false;

	private TVRemoteControl remoteControl;
	
	private void Start() {
		
		screen = new CHScreen();
		resources = new LocalResources("Interface");
        
        backgroundTex = resources.GetTexture("about");

        returnStyle = new GUIStyle();
        returnStyle.normal.background = resources.GetTexture2D("return");

		versionStyle = new GUIStyle();
		versionStyle.alignment = TextAnchor.MiddleCenter;
		versionStyle.normal.textColor = new Color(0, 57.0f / 255.0f, 146.0f / 255.0f);

		Hotspot[,] hotspots = new Hotspot[1, 1] {
			{new Hotspot(1, screen.CanvasRect(0, 0, 218, 168), true)}
		};
		
		remoteControl = new TVRemoteControl(hotspots, 0, 0);
		remoteControl.OnSelect += RemoteControl_OnSelect;
	}
	
	private void RemoteControl_OnSelect(int Id) {
		switch(Id) {
			case 1:
				gameObject.GetComponent<ChapterView>().enabled = true;
				Destroy(this);
				break;
		}
	}

	private void CalcScreen() {

		GUI.depth = 10;
		
		// The design height depends on the device: 960 on phones and 1536 otherwise. Recalc must
		// follow so that CanvasRect uses the new height.
		screen.Height = screen.IsPhone ? 960 : 1536;
		screen.Recalc();

		returnRect = screen.CanvasRect(0, 0, 218, 168);
    }
    
    private void OnGUI() {

		CalcScreen();
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);
        
        if (GUI.Button(returnRect, string.Empty, returnStyle) || (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)) {
			SoundPlayer.Player.Click();
			
			gameObject.GetComponent<ChapterView>().enabled = true;
			Destroy(this);
        }
        
		float scale;
		// This matches the background's ScaleAndCrop. When the screen is wider than 4:3, the width
		// fits and the extra height is cropped equally at top and bottom, so y moves up by half of
		// it. Example: a 2048x1152 screen gives scale 1 and an overflow of 384, so the link's y
		// becomes 1055 - 192 = 863.
		if ( (Screen.width * 1.0f / Screen.height) >= (2048.0f / 1536.0f)) {
			scale = Screen.width / 2048f;
			urlRect = new Rect(scale * urlDesignRect.x, scale * urlDesignRect.y - (scale * 1536 - Screen.height) / 2, scale * urlDesignRect.width, scale * urlDesignRect.height);
			versionRect = new Rect(scale * versionDesignRect.x, scale * versionDesignRect.y - (scale * 1536 - Screen.height) / 2, scale * versionDesignRect.width, scale * versionDesignRect.height);
		} else {
			// When the screen is narrower than 4:3, the height fits and half of the horizontal
			// overflow is taken off x.
			scale = Screen.height / 1536f;
			urlRect = new Rect(scale * urlDesignRect.x - (scale * 2048 - Screen.width) / 2, scale * urlDesignRect.y, scale * urlDesignRect.width, scale * urlDesignRect.height);
			versionRect = new Rect(scale * versionDesignRect.x - (scale * 2048 - Screen.width) / 2, scale * versionDesignRect.y, scale * versionDesignRect.width, scale * versionDesignRect.height);
		}
		
		if (GUI.Button(urlRect, string.Empty, GUIStyle.none)) {
			SoundPlayer.Player.Click();
			Application.OpenURL("http://www.kidsabc.example/");
		}
		
		versionStyle.fontSize = screen.FontSizeNonScale(34);
		GUI.Label(versionRect, com.SoltaTra.Model.ConfigHelper.Version, versionStyle);
		
		if (Event.current.type == EventType.MouseDown && Event.current.clickCount == 2) {
			// The hit area is the bottom-right 128x56 of the canvas, while the source label is
			// drawn at the bottom-left corner.
			if (screen.CanvasRect(screen.Width - 128, screen.Height - 56, 128, 56).Contains(Event.current.mousePosition)) {
				StartCoroutine(ShowSource());
			}
		}
		
		if (showSource) {
			GUI.Label(screen.CanvasRect(0, screen.Height - 56, 128, 56), com.SoltaTra.Model.ConfigHelper.Source, versionStyle);
		}

		remoteControl.OnDraw(screen.Scale);
	}
	
	/// <summary>
	/// Each call sets the flag and clears it one second later; a second call started during that
	/// second lets the first one clear the flag early.
	/// </summary>
	private IEnumerator ShowSource() {
		showSource = true;
		yield return new WaitForSeconds(1);
		showSource = false;
	}
}
