/*
 * Animates one fish that swims across the screen, following a random vertical curve and cycling
 * through three frames, and removes it when the path ends. Init builds the curve and must run
 * before Start; the optional InitWidth starts the fish partway across. Start picks a random sprite
 * set whose kind also sets the direction: kind 0 swims right to left and kind 1 swims left to
 * right.
 */
using UnityEngine;
using System.Collections;

public class Fish : MonoBehaviour {

    private Rect position;
    private Texture[] textures;
    
	private AnimationCurve curve;
    
    private CHScreen screen;

	private int index;
    
	private float initWidth;
    
	public void Init(CHScreen screen, bool game) {
		
		this.screen = screen;
		if (game) {
			float factor = 0.765f;
			// In game mode every key is clamped to the bottom 23.5% of the screen; otherwise the
			// path starts in the lower half and is not clamped.
			curve = new AnimationCurve(new Keyframe(0, Random.Range(screen.Height * factor, screen.Height)));
			
			for (int i = 1; i < 5; i ++) {
	            curve.AddKey(0.25f * i, Mathf.Clamp(curve[i - 1].value + Random.Range(-screen.Height / 5.0f, screen.Height / 5.0f), screen.Height * factor, screen.Height));
			}
		} else {
			curve = new AnimationCurve(new Keyframe(0, Random.Range(screen.Height / 2.0f, screen.Height)));
			for (int i = 1; i < 5; i ++) {
	            curve.AddKey(0.25f * i, curve[i - 1].value + Random.Range(-screen.Height / 5.0f, screen.Height / 5.0f));
			}
		}
	}

	public void InitWidth() {
		this.initWidth = Random.Range(0, screen.Width);
	}
	
	private void Start() {
		
        CHResources resources = new LocalResources("Fish");

        int kind = Random.Range(0, 2);
		// Loads the frames of variant 1 to 7 in the chosen kind's folder. Swimming indexes frames
		// 0 to 2, so each set needs at least three frames.
		textures = resources.LoadAll<Texture>(kind + "/" + Random.Range(1, 8));

		float fishSize = Random.Range(160, 300);

		// With integer arguments secs is 2, 3 or 4. deltaTime spreads it over the travel distance,
		// so each callback moves x by distance * deltaTime, which equals secs units.
		float secs = Random.Range(2, 5);
		float deltaTime = secs / (screen.Width + 2 * fishSize - initWidth);
		if (kind == 0) {
			position = new Rect(screen.Width + fishSize - initWidth, 0, fishSize, fishSize);
	        EvaluateAnimation.StartCoroutine(curve, deltaTime, (myValue) => {
				position.y = myValue;
				position.x -= (screen.Width + 2 * fishSize - initWidth) * deltaTime;
	        }, () => {
	            Destroy(this);
	        });
		} else {
			position = new Rect(- fishSize + initWidth, 0, fishSize, fishSize);
	        EvaluateAnimation.StartCoroutine(curve, deltaTime, (myValue) => {
				position.y = myValue;
				position.x += (screen.Width + 2 * fishSize - initWidth) * deltaTime;
	        }, () => {
	            Destroy(this);
	        });
		}

		StartCoroutine(Swimming());
    }
    
	private IEnumerator Swimming() {
		
		// The frame order 0, 1, 2, 1 gives a back-and-forth flap. index moves to frame 1 at once,
		// and the cycle repeats every 4 * 0.15 = 0.6 seconds.
		int[] indexs = new int[4] { 0, 1, 2, 1 };
		int currentIndex = 0;
		while (true) {

			currentIndex ++;
			currentIndex %= indexs.Length;
			index = indexs[currentIndex];

			yield return new WaitForSeconds(0.15f);
		}
	}

	private void OnGUI() {
		GUI.depth = 11;

		GUI.DrawTexture(screen.CanvasRect(position), textures[index]);
	}
}
