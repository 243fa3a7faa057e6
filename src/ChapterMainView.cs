/*
 * Shows a paged grid of chapter thumbnails for one chapter type. A PageScroller moves between
 * pages of six, and ChapterSubViews for the current page and its neighbours draw the thumbnails.
 * Taps reach SelectChapter, which plays a cartoon URL, opens local resources, downloads an asset
 * bundle while showing a progress bulb, or opens the purchase view. targetIndex holds the chapter
 * being loaded; GetChapterRes, AssetLoaded and EnterShowPageView share it and reset it to -1. The
 * sub view list must exist before the scroller's events fire, created either through the
 * constructor flag or through CheckInit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class ChapterMainView {

	private CHScreen screen;
	private CHResources resources;

	private ChapterType chapterType;
	
	/// <summary>
	/// Thumbnails per page, laid out by ChapterSubView as a 3 by 2 grid.
	/// </summary>
	private int numPerPage = 6;
	
	private Rect groupRect;
	
	private Texture frameTex;
	private Rect frameRect;
	
	private int currentPage;
	private int pageCount;

	private Texture[] dotTexture;
	private Rect[] dotsRect;

	private GUIStyle previousStyle;
	private Rect previousRect;
	
	private List<ChapterSubView> chapterSubViewList;

	private GUIStyle nextStyle;
	private Rect nextRect;

	private GameObject bubbleController;
	
	private MJAssetsManager assetManager;

	private Texture lightBulbOff;
    private Texture lightBulbOn;

	private Rect lightBulbPosition;

	private GUIStyle lightBulbStyle;

	/// <summary>
	/// Index into chapters of the chapter currently loading, or -1 when none is.
	/// </summary>
	private int targetIndex = -1;
	
	private PageScroller pageScroller;

	private ChapterView behaviour;

	/// <summary>
	/// 所有章节的概要信息集合
	/// </summary>
	private List<Chapter> chapters;

	private Texture titleTex;
	private Texture titleRightTex;
	private Rect titleRect;
	private Rect titleClickRect;

	private GUIStyle pageNumStyle;
	private GUIStyle pageNumSelectStyle;

	/// <summary>
	/// First page shown in the page indicator; it is nonzero only when there are more than five
	/// pages.
	/// </summary>
	private int dotOffset;

	/// <summary>
	/// True for two seconds after the first repeat tap on a loading chapter; a second tap within
	/// that window cancels the download.
	/// </summary>
	private bool applyCancel;

	public ChapterMainView(ChapterView _behaviour, ChapterType _chapterType, bool initSubView = false) {

		screen = new CHScreen();
		resources = new LocalResources("Interface/Menu");

		pageNumStyle = new GUIStyle();
		pageNumStyle.alignment = TextAnchor.UpperCenter;
		pageNumStyle.normal.textColor = Color.white;

		pageNumSelectStyle = new GUIStyle();
		pageNumSelectStyle.alignment = TextAnchor.UpperCenter;
		pageNumSelectStyle.normal.textColor = new Color32( 180 , 215 , 58 , 255 );
		pageNumSelectStyle.fontStyle = FontStyle.Bold;
		
		chapterType = _chapterType;
		switch(chapterType) {
			case ChapterType.ObjectCard:
				chapters = ContentsHelper.ObjectCards;
				titleTex = resources.GetTexture("objectCard");
				titleRightTex = resources.GetTexture("objectCardRight");
				break;
			case ChapterType.WordCard:
				chapters = ContentsHelper.WordCards;
				titleTex = resources.GetTexture("wordCard");
				titleRightTex = resources.GetTexture("wordCardRight");
				break;
			case ChapterType.Cartoon:
				chapters = ContentsHelper.Cartoons;
				titleTex = resources.GetTexture("cartoon");
				titleRightTex = resources.GetTexture("cartoonRight");
				break;
			default:
				break;
		}
		
		assetManager = new MJAssetsManager();
		assetManager.isDoneEvent += AssetLoaded;

		behaviour = _behaviour;

		lightBulbOff = resources.GetTexture("lightBulbOff");
        lightBulbOn = resources.GetTexture("lightBulbOn");

        lightBulbStyle = new GUIStyle();
        lightBulbStyle.alignment = TextAnchor.UpperCenter;
        lightBulbStyle.normal.textColor = Color.yellow;
        lightBulbStyle.fontStyle = FontStyle.Bold;

		frameTex = resources.GetTexture("frame");
		
		previousStyle = new GUIStyle();
		previousStyle.normal.background = resources.GetTexture2D("previous");
		
		nextStyle = new GUIStyle();
		nextStyle.normal.background = resources.GetTexture2D("next");
		
		dotTexture = new Texture[2];
		dotTexture[0] = resources.GetTexture("dotNormal");
		dotTexture[1] = resources.GetTexture("dotSelect");
		
		// Ceiling division: 13 chapters give (12 / 6) + 1 = 3 pages. An empty list gives (-1 / 6)
		// + 1 = 1, because integer division rounds toward zero.
		pageCount = ((chapters.Count - 1) / numPerPage) + 1;
		// At most five page dots are drawn, and dotOffset slides that window across longer page
		// lists.
		dotsRect = new Rect[pageCount > 5 ? 5 : pageCount];
		
		pageScroller = new PageScroller(ORIENTATION.HORIZONTAL, pageCount);
		pageScroller.OnViewPage += OnViewPage;
		pageScroller.OnFinishSwitch += OnFinishSwitch;
		pageScroller.OnClick += OnClick;
		
		if (initSubView) {
			chapterSubViewList = new List<ChapterSubView>(3);
			InitChapterSubView();
		}
	}

	/// <summary>
	/// Draws inside a group at position so the whole view can slide. The arrows only work, and the
	/// scroller is only passed true, when position.x is zero.
	/// </summary>
	public void OnDraw(Rect position) {
        
		screen.Recalc();
		
		GUI.BeginGroup(position);
		
		groupRect = screen.DesignRect(324, 310, 1400, 930);
		frameRect = screen.DesignRect(293, 278, 1462, 1000);
		
		nextRect = screen.DesignRect(1768, 700, 128, 128);
		previousRect = screen.DesignRect(152, 700, 128, 128);
		
		GUI.DrawTexture(frameRect, frameTex);
		
		// titleClickRect is the rect set on the previous frame. On the first frame it is an empty
		// rect, so the title cannot be hit.
		if (GUI.Button(titleClickRect, string.Empty, GUIStyle.none)) {
			behaviour.SwitchCardsView((int)chapterType);
		}
		
		pageScroller.OnDraw(groupRect, position.x == 0);

		// Once the view has slid left by more than the grid width, the title moves to the right
		// edge and uses the right-side texture.
		if (position.x < -groupRect.width) {
			titleClickRect = screen.DesignRect(1615, 297, 128, 960);
			titleRect = screen.DesignRect(1615, 297, 128, 256);
			GUI.DrawTexture(titleRect, titleRightTex);
		} else {
			titleClickRect = screen.DesignRect(300, 297, 128, 960);
			titleRect = screen.DesignRect(300, 297, 128, 256);
			GUI.DrawTexture(titleRect, titleTex);
		}

		pageNumStyle.fontSize = screen.FontSizeNonScale(40);
		pageNumSelectStyle.fontSize = screen.FontSizeNonScale(40);

		// A leading ellipsis is shown when the dot window does not start at page one.
		if (dotOffset > 0) {
			GUI.Label(screen.DesignRect(211.5f + (1625 - 80 * dotsRect.Length) / 2f - 50 + 32, 1165, 64, 64), "…", pageNumStyle);
		}
		
		for(int i = 0; i < dotsRect.Length; i ++) {
			// The dots are centred. With five dots, 211.5 + (1625 - 400) / 2 = 824, so they sit at
			// x = 856, 936, … 1176. Each page number is drawn at y 1165 and its dot at y 1195.
			dotsRect[i] = screen.DesignRect(211.5f + (1625 - 80 * dotsRect.Length) / 2f + i * 80 + 32, 1165, 64, 64);
			GUI.Label(dotsRect[i], (dotOffset + i + 1).ToString(), (dotOffset + i == currentPage) ? pageNumSelectStyle : pageNumStyle);
			
			dotsRect[i] = screen.DesignRect(211.5f + (1625 - 80 * dotsRect.Length) / 2f + i * 80 + 32, 1195, 64, 64);
			GUI.DrawTexture(dotsRect[i], (dotOffset + i == currentPage) ? dotTexture[1] : dotTexture[0]);
		}

		// A trailing ellipsis is shown when pages remain beyond the five-dot window; with five or
		// fewer pages dotOffset is 0 and this never shows.
		if (dotOffset + 5 < pageCount) {
			GUI.Label(screen.DesignRect(211.5f + (1625 - 80 * dotsRect.Length) / 2f + 400, 1165, 64, 64), "…", pageNumStyle);
		}
		
		if (position.x == 0) {
			
			if (GUI.Button(previousRect, string.Empty, previousStyle)) {
				SwitchPage(false);
			}
			
			if (GUI.Button(nextRect, string.Empty, nextStyle)) {
				SwitchPage(true);
			}
		}
		
		GUI.EndGroup();
	}

	public void CheckInit() {
		
		if (chapterSubViewList == null) {
			chapterSubViewList = new List<ChapterSubView>(3);
			InitChapterSubView();
		}
	}

	/// <summary>
	/// Hit-tests the mouse against the rects of every sub view. The break only leaves the inner
	/// loop, and SelectChapter treats the matched slot j as a slot on the current page.
	/// </summary>
	private void OnClick() {
		
		for (int i = 0; i < chapterSubViewList.Count; i ++) {
			for (int j = 0; j < chapterSubViewList[i].ChapterRects.Length; j ++) {
				if (chapterSubViewList[i].ChapterRects[j].Contains(Event.current.mousePosition)) {
					SelectChapter(j);
					break;
				}
			}
		}
	}

	public void SwitchPage(bool next) {
		
		SoundPlayer.Player.Click();
		pageScroller.AutoMotion(next);
	}

	/// <summary>
	/// Chapters on the next page: the remainder when the next page is the last, 0 when already on
	/// the last page, and six otherwise. Example: 15 chapters make 3 pages, so on page 1 this
	/// returns 15 - 2 * 6 = 3.
	/// </summary>
	public int NextPageCount() {
		if (currentPage + 1 == pageCount - 1) {
			return chapters.Count - (currentPage + 1) * numPerPage;
		}
		
		return (currentPage == pageCount - 1) ? 0 : numPerPage;
	}
	
	/// <summary>
	/// Example: with 15 chapters, page 2 gives 15 - 12 = 3, and earlier pages give 6.
	/// </summary>
	public int CurrentPageCount() {
		return ((chapters.Count - currentPage * numPerPage) >= numPerPage) ? numPerPage : chapters.Count - currentPage * numPerPage;
	}

	public void SelectChapter(int index) {
		
		SoundPlayer.Player.Click();

		// index is a slot on the current page, so slot 4 on page 2 maps to chapter 2 * 6 + 4 = 16.
		Chapter chapter = chapters[currentPage * numPerPage + index];
		
		if (!chapter.Locked) {
			
			if (chapterType == ChapterType.Cartoon) {
				// Cartoons stream from a URL that is resolved asynchronously; nothing plays if the
				// result has no url key.
				APIQueryHelper.QueryRealUrl(chapter.Path, (result) => {
					if (result != null && result.ContainsKey("url")) {
						MoviePlayer.PlayMovie(result["url"]);
					}
				});
			} else {
				GetChapterRes(chapter);
			}
		} else {
			// Tapping a locked chapter stops any running download before the purchase view is
			// added.
			if (targetIndex >= 0) {
				chapters[targetIndex].Loading = false;
				assetManager.DisposeAssets();
				targetIndex = -1;
			}
			chapter.Selected = true;
			behaviour.gameObject.AddComponent<PurchaseChapterView>();
		}
	}

	/// <summary>
	/// Runs when a page switch settles on index. If the page is unchanged it returns early;
	/// otherwise it moves the dot window and rebuilds the neighbouring sub views.
	/// </summary>
	private void OnFinishSwitch(int index) {
		
		if (currentPage == index) {
			return;
		}
		
		currentPage = index;
		
		if (pageCount > 5) {
			// The window starts at a multiple of five and is pulled back so it never runs past the
			// last page. Example: with 12 pages, page 11 gives 10, then 10 + 5 - 12 = 3 is
			// subtracted, so the labels read 8 to 12.
			dotOffset = (currentPage / 5) * 5;
			if (dotOffset + 5 > pageCount) {
				dotOffset -= dotOffset + 5 - pageCount;
			}
		}
		
		InitChapterSubView();
	}

    /// <summary>
    /// Keeps sub views only for the current page and its two neighbours. Find returns at most one
    /// stale view, so each call drops at most one view, which is enough for a move of one page.
    /// </summary>
    private void InitChapterSubView() {

		List<int> pages = new List<int>() {
			currentPage - 1,
			currentPage,
			currentPage + 1
		};

		ChapterSubView chapterSubView = chapterSubViewList.Find((m) => !pages.Contains(m.PageIndex));
        if (chapterSubView != null) {
            chapterSubView.Destroy();
            chapterSubViewList.Remove(chapterSubView);
        }

		for (int i = 0; i < pages.Count; i ++) {
			int pageIndex = pages[i];
			if (pageIndex >= 0 && pageIndex < pageCount && chapterSubViewList.FindIndex((m) => (m.PageIndex == pageIndex)) == -1) {
				// GetRange takes six chapters, or the remainder on a short last page. Example:
				// with 14 chapters, page 2 takes 14 % 6 = 2 chapters starting at index 12.
				chapterSubViewList.Add(new ChapterSubView(chapters.GetRange(pageIndex * numPerPage, chapters.Count >= ((pageIndex + 1) * numPerPage) ? numPerPage : chapters.Count % numPerPage), screen, pageIndex));
			}
		}
		
		// Keeps the list in page order so that views are drawn and hit-tested from left to right.
		chapterSubViewList.Sort((x, y) => {
			if (x.PageIndex > y.PageIndex) {
                return 1;
            } else if (x.PageIndex < y.PageIndex) {
                return -1;
            } else {
                return 0;
            }
		});
    }
    
	/// <summary>
	/// The scroller calls this to draw the page content; it then overlays the bulb for any running
	/// download at lightBulbPosition.
	/// </summary>
	void OnViewPage() {
		if (chapterSubViewList != null) {
			for (int i = 0; i < chapterSubViewList.Count; i ++) {
				chapterSubViewList[i].Display();
			} 	
		}
		
		// A Progress of -1 means no download. Otherwise the lit bulb is revealed from the bottom
		// up. Example: progress 0.5 lights 0.275 + 0.25 = 0.525 of the bulb's height, and above
		// 0.95 the factor passes 0.75 and the whole bulb lights.
		if (assetManager.Progress != -1) {
            GUI.DrawTexture(lightBulbPosition, lightBulbOff);
            float factor = 0.275f + assetManager.Progress * 0.5f;
            factor = (factor > 0.75f) ? 1 : factor;
            GUI.DrawTextureWithTexCoords(new Rect(lightBulbPosition.x, lightBulbPosition.yMax - lightBulbPosition.height * factor, lightBulbPosition.width, lightBulbPosition.height * factor), lightBulbOn, new Rect(0, 0, 1, factor));
            lightBulbStyle.fontSize = screen.FontSize(42);
			GUI.Label(new Rect(lightBulbPosition.x, lightBulbPosition.y - lightBulbPosition.height * 0.2f, lightBulbPosition.width, lightBulbPosition.height * 0.2f), (assetManager.Progress * 100).ToString("f0"), lightBulbStyle);
	    }		
	}

	private void GetChapterRes(Chapter chapter) {
        
        int index = chapters.IndexOf(chapter);
        if (targetIndex >= 0) {

            // A tap on the chapter that is already downloading asks for confirmation, and it goes on
            // loading. A second tap within 2 seconds disposes the download.
            chapters[targetIndex].Loading = targetIndex == index && !applyCancel;
            if (targetIndex == index) {
				if (!applyCancel) {
					SDKEvents.InfoTipsHandle("再点击一次取消下载！\nClick again to cancel the download!");
					applyCancel = true;
					behaviour.StartCoroutine(DelayedCancel());
				} else {
		            assetManager.DisposeAssets();
		            targetIndex = -1;
				}
                return;
            }
        
            targetIndex = -1;
        }

        // Any earlier download is disposed before a new one starts.
        assetManager.DisposeAssets();
		
        targetIndex = index;
        // Paths with a scheme are downloaded as asset bundles and finish in AssetLoaded; other
        // paths are opened at once as local resources.
        if (chapter.Path.Contains("://")) {
            chapter.Loading = true;
            behaviour.StartCoroutine(assetManager.DownLoadAsset(chapter.Path, true, true));
			
			// The bulb sits over the thumbnail's slot, 1400 units per page as in ChapterSubView.
			// Example: targetIndex 10 is slot 4, which is column 1 and row 1, so x = 625 + 1400 *
			// currentPage and y = 550.
			int currentIndex = targetIndex % numPerPage;
			lightBulbPosition = screen.CanvasRectNonScale(195 + 430 * (currentIndex % 3) + 1400 * currentPage, 130 + 420 * (currentIndex / 3), 150, 150);
        } else {
            EnterShowPageView(new LocalResources(chapter.Path));
        }
    }

	/// <summary>
    /// 重复点击取消时计时。
    /// </summary>
    private IEnumerator DelayedCancel() {
        yield return new WaitForSeconds(2);

        applyCancel = false;
    }
	
	/// <summary>
	/// Acts only on a loaded bundle. It marks the chapter cached and records its id before opening
	/// the page view.
	/// </summary>
	void AssetLoaded(IsDoneEventArgs e) {

		if(e.assetBundle != null) {
			chapters[targetIndex].Cache = true;
			ContentsHelper.UpdateChapterIds(chapters[targetIndex].Id);

			EnterShowPageView(new WebResources(e.assetBundle));
		}
	}

	private void EnterShowPageView(CHResources chapterRes) {
		
		// The page view is added only while ChapterView is enabled; disabling ChapterView right
		// after also prevents a second page view from being added.
		if (behaviour.enabled) {
            ShowPageView showPageView = behaviour.gameObject.AddComponent<ShowPageView>();
            showPageView.InitChapterInfo(chapters[targetIndex].Id, chapterRes, chapterType);
			behaviour.enabled = false;
		}

		// Clicks is a list of ids joined by underscores. Adding an underscore before matching lets
		// the last id match, so id 3 is found in "_1_3" but not in "_13".
		if (!(ConfigHelper.Clicks + "_").Contains("_" + chapters[targetIndex].Id + "_")) {
			ConfigHelper.Clicks = ConfigHelper.Clicks + "_" + chapters[targetIndex].Id;
		}
		
		// The load state is cleared last, because the steps above still read targetIndex.
		chapters[targetIndex].Loading = false;
		targetIndex = -1;
	}
	
	public void DisposeAssets() {
		assetManager.DisposeAssets();
	}
}
