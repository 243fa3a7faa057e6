/*
 * Draws one rising bubble with IMGUI, moving it along a random horizontal curve, and removes it
 * when its animation ends. The owner must call Init, and optionally InitHeight, before Start runs,
 * because Start reads the screen and the factor.
 */
using UnityEngine;

public class Bubble : MonoBehaviour {

    private Rect position;
    private Texture texture;
    
	private AnimationCurve curve;
    
    private CHScreen screen;
    
    private float factor;
	private float initHeight;
	
	public void Init(CHScreen screen, bool game) {
		this.screen = screen;
		// In game mode the factor is 0.765, which adds that share of the screen height to the
		// starting y.
		this.factor = game ? 0.765f : 0f;
	}

	public void InitHeight() {
		// Only pre-spawned bubbles call this. When it is not called, initHeight stays zero and the
		// bubble starts below the bottom edge.
		this.initHeight = Random.Range(screen.Height * factor, screen.Height);
	}
	
    private void Start() {

        CHResources resources = new LocalResources("Interface/Menu");
        texture = (Random.Range(0, 2) == 0) ? resources.GetTexture("bubbleOne") : resources.GetTexture("bubbleTwo");

        // There are five keys at t = 0, 0.25 … 1.0. Each is a random step of up to a fifth of the
        // width from the previous key, so x wanders without bounds.
        curve = new AnimationCurve(new Keyframe(0, Random.Range(0, screen.Width)));
        for (int i = 1; i < 5; i ++) {
            curve.AddKey(0.25f * i, curve[i - 1].value + Random.Range(-screen.Width / 5.0f, screen.Width / 5.0f));
        }

		float bubbleSize = Random.Range(16, 32);
		position = new Rect(0, screen.Height * factor + screen.Height + bubbleSize - initHeight, bubbleSize, bubbleSize);
		
		float deltaTime = Random.Range(0.001f, 0.004f);

        EvaluateAnimation.StartCoroutine(curve, deltaTime, (myValue) => {
			position.x = myValue;
			position.y -= (screen.Height + 2 * bubbleSize - initHeight) * deltaTime;
        }, () => {
            Destroy(this);
        });
    }
    
	private void OnGUI() {
		GUI.depth = 11;

		GUI.DrawTexture(screen.CanvasRect(position), texture);
	}
}
