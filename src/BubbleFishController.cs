/*
 * Draws the menu or game background and keeps a stream of Bubble and Fish components alive on the
 * same GameObject. Mode must be called first. It picks the texture and scale mode, creates the
 * shared CHScreen, and starts two endless coroutines. Each coroutine first spawns a batch spread
 * across the screen, then adds one more creature after every random wait.
 */
using UnityEngine;
using System.Collections;

public class BubbleFishController : MonoBehaviour {

    private CHScreen screen;
    private Texture backgroundTex;
    private ScaleMode scaleMode;
    
	public void Mode(bool game) {

		if (game) {
			scaleMode = ScaleMode.StretchToFill;
			backgroundTex = new LocalResources("Interface/Menu").GetTexture("game");
		} else {
			scaleMode = ScaleMode.ScaleAndCrop;
			backgroundTex = new LocalResources("Interface/Menu").GetTexture("background");
		}

		screen = new CHScreen();

		StartCoroutine(BubbleController(game));
		StartCoroutine(FishController(game));
	}

	private IEnumerator BubbleController(bool game) {

		// These eight bubbles get InitHeight so the screen starts out populated; bubbles added
		// later start from the bottom.
		for (int i = 0; i < 8; i ++) {
			Bubble bubble = gameObject.AddComponent<Bubble>();
			bubble.Init(screen, game);
			bubble.InitHeight();
		}

		while (true) {
			Bubble bubble = gameObject.AddComponent<Bubble>();
			bubble.Init(screen, game);
			yield return new WaitForSeconds(Random.Range(0.1f, 1.0f)); 
		}
	}

	private IEnumerator FishController(bool game) {

		for (int i = 0; i < 3; i ++) {
			Fish fish = gameObject.AddComponent<Fish>();
			fish.Init(screen, game);
			fish.InitWidth();
		}

		while (true) {
			Fish fish = gameObject.AddComponent<Fish>();
			fish.Init(screen, game);
			// With int arguments the wait is 3 or 4 seconds, because the upper bound is exclusive.
			yield return new WaitForSeconds(Random.Range(3, 5)); 
		}
	}

	private void OnGUI() {
		GUI.depth = 12;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, scaleMode);
        // Recalc runs after the draw and keeps the shared screen current for the Bubble and Fish
        // components that use it.
        screen.Recalc();
	}
}
