using UnityEngine;

/// <summary>
/// Keeps a scroll position where 0 to 1 is the valid range; dragging moves it, and after release it
/// coasts and springs back inside the range.
/// </summary>
public class ScrollerBehaviour : MonoBehaviour
{
    public float contentExtents;
    public float viewableArea;
    public ORIENTATION orientation;
    public bool NeedDestroy = false;
    #region 스크롤 상수
    const float reboundSpeed = 1f;                  // 스크롤 경계영역 넘어간 위치에서 Rebound 하는 속도    
    const float overscrollAllowance = 0.25f;        // 스크롤러가 Rebound되는 경계. 스크롤러 영역의 1/4 위치   
    const float scrollDecelCoef = 0.4f;             // 스크롤 감속 계수    
    const float lowPassKernelWidthInSeconds = 0.03f;// 스크롤러 이동 간 시간 측정 필터 계수        
    const float scrollDeltaUpdateInterval = 0.0166f;// Rebound 이동 간 시간 측정 계수    
    const float lowPassFilterFactor = 0.55333334f;
    const float backgroundColliderOffset = 0.01f;
    #endregion
    Rect responseArea;              // 반응하는 터치영역  
    public Rect ResponseArea
    {
        get { return responseArea; }
        set { responseArea = value; }
    }
    bool isScrolling = false;
    float scrollInertia = 0f;       // 속도
    float scrollMax;                // 스크롤러 경계영역 Rebound 최대 보정치
    float scrollDelta = 0f;         // 사용자 제스쳐에 의한 스크롤러의 변화량
    float lastTime;                 // 이전 프레임 시간
    float timeDelta;                // (현재 프레임 - 이전 프레임) 시간 차이
    float scrollPos;                // 스크롤러 위치 0 ~ 1
    public float ScrollPos { get { return scrollPos; } }
    float factor;                   // 스크롤러 속도 계수
    float visibleFactor = 1f;       // 스크롤러 이동 거리에 영향을 주는 배율
	public float VisibleFactor
	{
		set
        {
            visibleFactor = value;
            if (orientation == ORIENTATION.HORIZONTAL)
            {
                // Maps screen pixels of drag to a fraction of the range. For example viewableArea
                // 10, contentExtents 30, width 1000, visibleFactor 1 gives 10 / (1000 * 1 * 20) =
                // 0.0005 per pixel.
                factor = viewableArea / (Screen.width * visibleFactor * (contentExtents - viewableArea));
            }
            else
            {
                factor = viewableArea / (Screen.height * visibleFactor * (contentExtents - viewableArea));
            }
            // Content exactly as large as the view makes the denominator zero, so a fixed factor
            // is used instead.
            if (float.IsInfinity(factor)) factor = 0.02f;
        }
	}
    bool noTouch = true;            // 스크롤 터치 여부

    public void Init(float contentExtents, float viewableArea, ORIENTATION orientation, float scrollPos = 0)
    {
        this.contentExtents = contentExtents;   // 전체 contentExtents
        this.viewableArea = viewableArea;       // 한번에 보이는 viewableArea 
        responseArea = new Rect(0, 0, 1024, 768);
        // How far past either end the drag may go, as a fraction of the range. For example 10 /
        // (30 - 10) * 0.25 = 0.125.
        scrollMax = viewableArea / (contentExtents - viewableArea) * overscrollAllowance;
        // Content equal to the view divides by zero, so the raw allowance is used.
        if (float.IsInfinity(scrollMax)) scrollMax = overscrollAllowance;
        this.orientation = orientation;
        if (orientation == ORIENTATION.HORIZONTAL)
        {
            factor = viewableArea / (Screen.width * visibleFactor * (contentExtents - viewableArea));
        }
        else
        {
            factor = viewableArea / (Screen.height * visibleFactor * (contentExtents - viewableArea));
        }
        if (float.IsInfinity(factor)) factor = 0.02f;
        this.scrollPos = scrollPos;
        // Restarts the frame clock so the first Update does not count time spent before Init as
        // one long frame.
        lastTime = Time.realtimeSinceStartup;
        noTouch = true;
        // Starts in the released, settling state, so a starting position outside 0 to 1 springs
        // back without any touch.
        isScrolling = true;
    }
    /// <summary>
    /// This overload leaves scrollPos, the frame clock and the touch state as they are.
    /// </summary>
    public void Init(float contentExtents, float viewableArea, Rect responseArea, float visibleFactor, ORIENTATION orientation)
    {
        this.contentExtents = contentExtents;   // 전체 contentExtents
        this.viewableArea = viewableArea;       // 한번에 보이는 viewableArea 
        this.responseArea = responseArea;
        this.visibleFactor = visibleFactor;
        scrollMax = viewableArea / (contentExtents - viewableArea) * overscrollAllowance;
        if (float.IsInfinity(scrollMax)) scrollMax = overscrollAllowance;
        this.orientation = orientation;
        if (orientation == ORIENTATION.HORIZONTAL)
        {
            factor = viewableArea / (Screen.width * visibleFactor * (contentExtents - viewableArea));
        }
        else
        {
            factor = viewableArea / (Screen.height * visibleFactor * (contentExtents - viewableArea));
        }
        if (float.IsInfinity(factor)) factor = 0.02f;
    }
    /// <summary>
    /// The order matters: measure the frame time, start a touch, drag, release, then coast or
    /// filter the velocity.
    /// </summary>
    void Update()
    {
        // 이전 프레임과 지금 시간의 차이
        timeDelta = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;

        // 터치여부 판단
        if (Input.GetMouseButtonDown(0) && responseArea.Contains(Input.mousePosition))
        {
            // Only a press inside responseArea starts a drag. Once started, the drag goes on even
            // if the pointer leaves the area.
            noTouch = false;
            isScrolling = true;
        }
        // 스크롤 중 일때 OnScroll 이동
        if (!noTouch && CHInput.GetMouseButton())
        {
            if (orientation == ORIENTATION.HORIZONTAL)
            {
                // The horizontal axis is negated and the vertical one is not.
                scrollDelta = -factor * CHInput.GetAxisX();
            }
            else
            {
                scrollDelta = factor * CHInput.GetAxisY();
            }

            float newPos = scrollPos + scrollDelta;

            // 경계영역 넘어선 Delta 처리
            if (newPos > 1)
            {
                // Resistance grows with the overshoot. With scrollMax 0.125, a target of 1.0625
                // halves the delta, and at 1.125 or beyond the delta becomes zero.
                scrollDelta *= Mathf.Clamp01(1f - ((newPos - 1) / scrollMax));
            }
            else if (newPos < 0)
            {
                scrollDelta *= Mathf.Clamp01(1f + (newPos / scrollMax));
            }
            ScrollListTo_Internal(scrollPos + scrollDelta);
        }

        // 터치를 땠을때
        if (Input.GetMouseButtonUp(0))
        {
            lastTime = Time.realtimeSinceStartup;
            noTouch = true;
            // 스크롤 마칠 때 관성 속도로 이동하게 만들기
            if (scrollInertia != 0f) scrollDelta = scrollInertia;
            scrollInertia = 0f;


            // Destruction waits until the release has been handled.
            if (NeedDestroy)
                Destroy(gameObject);
        }

        // 스크롤 중이지만 터치하지 않을 때
        if (isScrolling && noTouch)
        {
            // 스크롤을 차차 줄여나간다.
            scrollDelta -= scrollDelta * scrollDecelCoef * (timeDelta / 0.166f);

            // 스크롤 위치가 경계영역을 넘으면
            // 스크롤 영역이 0 ~ 1이므로 0보다 작아지면  scrollPos는 음수,
            // 1보다 커지면 scrollPos는 1을 넘는다.
            if (scrollPos < 0)
            {
                // 경계값보다 0에 가깝게 되면, 비율에 따라 스크롤이 보정된다, 속으로만 커지는 scrollPos
                scrollPos -= scrollPos * reboundSpeed * (timeDelta / 0.166f);

                // 경계영역 넘어선 Delta 처리
                // scrollMax는 overscrollAllowance와 연관된 값
                // scrollMax는 참조용, 실제 경계 검사는 scrollPos로 검사, 각각 값의 efficient factor가 다름.
                scrollDelta *= Mathf.Clamp01(1f + scrollPos / scrollMax);
            }
            else if (scrollPos > 1)
            {
                // 경계값보다 1에 가깝게 되면, 비율에 따라 스크롤이 보정된다. 속으로만 커지는 scrollPos
                scrollPos -= ((scrollPos - 1f) * reboundSpeed * (timeDelta / 0.166f));

                // 경계영역 넘어선 Delta 처리
                // scrollMax는 overscrollAllowance와 연관된 값
                // scrollMax는 참조용, 실제 경계 검사는 scrollPos로 검사, 각각 값의 efficient factor가 다름.
                scrollDelta *= Mathf.Clamp01(1f - (scrollPos - 1) / scrollMax);
            }

            // 최종적으로 완벽하게 0에 도달하지 못하는 문제가 삽시 일어남.
            // 해결: 마지막 부근에 도달 할 때 순간적으로 0으로 만들어준다.
            if (Mathf.Abs(scrollDelta) < 0.0001f)
            {
                // Below this threshold the motion is treated as stopped, so the completion check
                // can see an exact zero.
                scrollDelta = 0;
                if (scrollPos > -0.0001f && scrollPos < 0.0001f)
                {
                    scrollPos = Mathf.Clamp01(scrollPos);
                }
            }

            // OnScroll 이동
            ScrollListTo_Internal(scrollPos + scrollDelta);

            // 완료조건
            if (scrollPos >= 0 && scrollPos <= 1.001f && scrollDelta == 0)
            {
                scrollPos = Mathf.Clamp01(scrollPos);
                isScrolling = false;
            }
        }
        else  // 평소 : scrollInertia에 저역통과필터 적용하여 *속도 계산*.
        {
            // Runs while touching or idle. Each frame the velocity moves about 55% of the way
            // toward the current delta.
            scrollInertia = Mathf.Lerp(scrollInertia, scrollDelta, lowPassFilterFactor);
        }
    }

    public void ScrollListTo_Internal(float pos)
    {
        // Zero content and zero view give 0/0 = NaN in factor, which the infinity checks do not
        // catch. Without this guard a NaN would stick in scrollPos.
        if (float.IsNaN(pos)) return;
        scrollPos = pos;
    }
}
