/*
 * Draws the thumbnails of one page of chapters in a 3 by 2 grid and records their rects for the
 * owner's hit testing. Remote thumbnails arrive through a TextureLoader callback that fills their
 * slot later; local ones are loaded from Resources. Display fills the rects every frame, so it
 * must run before ChapterRects is read.
 */
using UnityEngine;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class ChapterSubView {

	private CHScreen screen;

	private List<Chapter> chapters;
	
	private Texture[] chapterTexs;
	private Rect[] chapterRects;
	
	private Texture lockTex;

	private int pageIndex;

	private TextureLoader textureLoader;

	private Color colorAlpha = new Color(1, 1, 1, 0.5f);

	public ChapterSubView(List<Chapter> chapters, CHScreen screen, int pageIndex) {
		
		this.chapters = chapters;
		this.screen = screen;
		this.pageIndex = pageIndex;
		
		lockTex = new LocalResources("Interface/Menu").GetTexture("lock");
		
		chapterTexs = new Texture[chapters.Count];
		chapterRects = new Rect[chapters.Count];

		textureLoader = new TextureLoader();
		
		for (int i = 0; i < chapters.Count; i ++) {
            if (chapters[i].Thumb.Contains("://")) {
                // A per-iteration copy lets each callback write its own slot; the for loop
                // variable is shared across iterations.
                int index = i;
                chapterTexs[i] = textureLoader[chapters[i].Thumb, (t) => chapterTexs[index] = t];
            } else {
				chapterTexs[i] = Resources.Load<Texture>(chapters[i].Thumb);
			}
		}
	}
	
	public Rect[] ChapterRects {
		get {
			return chapterRects;
		}
	}
	
	public int PageIndex {
		get {
			return pageIndex;
		}
	}
	
	public void Display() {

		for (int i = 0; i < chapters.Count; i ++) {
			// Each page is 1400 units wide. Example: slot 4 on page 1 sits at x = 1400 + 70 + 430
			// = 1900 and y = 50 + 420 = 470.
			chapterRects[i] = screen.CanvasRectNonScale(pageIndex * 1400 + 70 + 430 * (i % 3), 50 + 420 * (i / 3), 400, 400);
			// Thumbnails that are loading or not cached are drawn at half alpha, and GUI.color is
			// restored afterwards so later draws are unaffected.
			if (chapters[i].Loading || !chapters[i].Cache) {
				GUI.color = colorAlpha;
				GUI.DrawTexture(chapterRects[i], chapterTexs[i]);
				GUI.color = Color.white;
			} else {
				GUI.DrawTexture(chapterRects[i], chapterTexs[i]);
			}
			// The lock icon is drawn only once the thumbnail texture is wider than one pixel.
			if (chapters[i].Locked && chapterTexs[i].width > 1) {
				GUI.DrawTexture(screen.CanvasRectNonScale(206 + 430 * (i % 3) + 1400 * pageIndex, 130 + 420 * (i / 3), 128, 128), lockTex);
			}
		}
	}
	
	/// <summary>
	/// The owner calls this when the page leaves the kept range of pages.
	/// </summary>
	public void Destroy() {
		textureLoader.DestroyTexture();
	}
}
