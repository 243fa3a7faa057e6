/*
 * Runs a drag-and-drop jigsaw. ISwitchPuzzleUnit spawns one of three puzzle prefabs and textures
 * it. It records each child piece's starting position as its slot, reveals the pieces in random
 * order, then SpreadAnima scatters them. Update lets the player lift a piece, drag it, and drop
 * it; a drop near any recorded slot snaps the piece there. MatchSuccess is raised once every piece
 * sits in its own slot. GameRes must be set before SwitchPuzzleUnit, and the scene needs a "Refer"
 * object with at least four children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PuzzleModule : MonoBehaviour
{
	public Camera myCamera;
	private CHScreen screen;
	private RaycastHit hit;
	private Transform hitObject;
	private Vector3 screenPoint;
	private Vector3 offset;
	private CHResources gameRes;
	private GUIStyle labelStyle;
	private GameObject puzzleUnit;
	private List<MatchInfo> originalPositionList = new List<MatchInfo> ();
	private List<Vector3> referPositionList;
	private bool readyGo;
	/// <summary>
	/// One entry per slot: Transform is the piece that belongs there, Match says whether it is
	/// placed home, and Count tracks how many pieces were dropped on the slot.
	/// </summary>
	private class MatchInfo
	{
        public Transform Transform;
		public Vector3 OriginalPosition;
		public bool Match;
        public int Count;
    }
	public event Action MatchSuccess;
	
	public CHResources GameRes {
		get {
			return gameRes;
		}
		set {
			gameRes = value;
		}
	}
    void Start ()
	{
		screen = new CHScreen ();
		referPositionList = new List<Vector3> (4);
		GameObject refer = GameObject.Find ("Refer");
		foreach (Transform t in refer.transform) {
			referPositionList.Add (myCamera.WorldToScreenPoint (t.position));
		}
		labelStyle = new GUIStyle ();
		labelStyle.normal.textColor = Color.red;
		labelStyle.fontStyle = FontStyle.BoldAndItalic;
		labelStyle.alignment = TextAnchor.MiddleCenter;
	}
    void OnGUI ()
	{
		screen.Recalc ();
		labelStyle.fontSize = screen.FontSize (60);
		foreach (MatchInfo item in originalPositionList) {
            // A number is drawn only where two or more pieces share a slot.
            if (item.Count>1) {
			    Vector3 pos = myCamera.WorldToScreenPoint (item.OriginalPosition);
                // GUI y runs top-down while screen y runs bottom-up, hence the flip; the 1x1 rect
                // with centered alignment centers the text on the slot.
                GUI.Label(new Rect(pos.x, Screen.height - pos.y, 1, 1),item.Count.ToString(),labelStyle);
            }
        }
	}

    void Update ()
	{
		// Input is ignored until the first scattered piece finishes animating.
		if (!readyGo)
			return;
		if (Input.GetMouseButtonDown (0) && CHInput.Raycast (myCamera, out hit, 100.0f)) {
			hitObject = hit.transform.parent;
			// A held piece rises to y 3, drops to 2.5 on release, and sits at 0 once snapped.
			hitObject.position = new Vector3 (hitObject.position.x, 3, hitObject.position.z);
			screenPoint = myCamera.WorldToScreenPoint (hitObject.position);
			// The offset keeps the grabbed point under the cursor at the piece's own screen depth.
			offset = hitObject.position - myCamera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
			originalPositionList.Find (m => m.Transform == hitObject).Match = false;
			foreach (MatchInfo item in originalPositionList) {
				// The radius scales with screen height using integer math: 40 pixels at 1536 high,
				// 20 at 768. Only the first nearby slot loses a count, since the piece is leaving
				// it.
				if (Vector2.Distance (myCamera.WorldToScreenPoint (hitObject.position), myCamera.WorldToScreenPoint (item.OriginalPosition)) < 40 * Screen.height / 1536) {
                    item.Count -= 1;
                    break;
				}
			}
		}
		if (Input.GetMouseButtonUp (0) && hitObject) {
			hitObject.position = new Vector3 (hitObject.position.x, 2.5f, hitObject.position.z);
			foreach (MatchInfo item in originalPositionList) {
				// The snap radius on release is twice the pickup radius, e.g. 40 pixels on a
				// 768-high screen.
				if (Vector2.Distance (myCamera.WorldToScreenPoint (hitObject.position), myCamera.WorldToScreenPoint (item.OriginalPosition)) < 80 * Screen.height / 1536) {
                    item.Count += 1;
					hitObject.position = item.OriginalPosition;
					hitObject.position = new Vector3 (hitObject.position.x, 0, hitObject.position.z);
					SoundPlayer.Player.PlayOneShot (new LocalResources ("Games").GetObject<AudioClip> ("Sound/拼图"), false);
					// Dropping on another piece's slot snaps the piece there but leaves it
					// unmatched.
					if (item.Transform == hitObject) {
						originalPositionList.Find (m => m.Transform == hitObject).Match = true;
						if (originalPositionList.FindAll (m => m.Match).Count == originalPositionList.Count) {
							MatchSuccess ();
						}
					}
					break;
               
				}
			}
			// Clearing the held piece ends the drag step below.
			hitObject = null;
		}
		if (Input.GetMouseButton (0) && hitObject) {
			// Eases toward the cursor target by deltaTime*8 per frame, about 0.13 at 60 fps, so
			// the piece trails the cursor.
			hitObject.position = Vector3.Slerp (hitObject.position, myCamera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z)) + offset, Time.deltaTime * 8);
		}
	}

	public void SwitchPuzzleUnit (Texture texture)
	{
		// Stops any running switch first, so only one setup coroutine runs at a time.
		StopCoroutine ("ISwitchPuzzleUnit");
		StartCoroutine ("ISwitchPuzzleUnit", texture);
	}

	public void DestroyPuzzleUnit(){
		StopCoroutine ("ISwitchPuzzleUnit");
		Destroy (puzzleUnit);
	}

	IEnumerator ISwitchPuzzleUnit (Texture texture)
	{
		readyGo = false;
		Destroy (puzzleUnit);
		// The integer Range gives 1, 2 or 3, selecting "Type/1" to "Type/3".
		puzzleUnit = Instantiate (gameRes.GetObject<GameObject> ("Type/" + UnityEngine.Random.Range (1, 4)));
		puzzleUnit.transform.parent = gameObject.transform;
		
		MeshRenderer[] renders = puzzleUnit.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer render in renders) {
			if (render.material.name.Contains ("[caizhi")) {
				render.material.mainTexture = texture;
			}
		}
		List<int> randomIds = new List<int> (puzzleUnit.transform.childCount);
		originalPositionList = new List<MatchInfo> (puzzleUnit.transform.childCount);
		// Positions are recorded before hiding, so each piece's home is its layout spot. With nine
		// pieces, the reveal takes 1.8 seconds before the 2-second pause.
		for (int i=0; i<puzzleUnit.transform.childCount; i++) {
			originalPositionList.Add (new MatchInfo (){
                Transform = puzzleUnit.transform.GetChild (i),
				OriginalPosition = puzzleUnit.transform.GetChild (i).position
            });
            randomIds.Add (i);
			puzzleUnit.transform.GetChild (i).gameObject.SetActive (false);
		}
		while (randomIds.Count > 0) {
			int index = randomIds [UnityEngine.Random.Range (0, randomIds.Count)];
			puzzleUnit.transform.GetChild (index).gameObject.SetActive (true);
			randomIds.Remove (index);
			yield return new WaitForSeconds (0.2f);
		}
		yield return new WaitForSeconds (2.0f);
		foreach (Transform tran in puzzleUnit.transform) {
			SpreadAnima (tran.gameObject);
		}
	}
	
	void SpreadAnima (GameObject obj)
	{
		Vector3 p;
		float space = (referPositionList [2].x - referPositionList [0].x) / 5;
		// Target x falls between reference 2's x and that plus reference 0's x minus a fifth of
		// their gap. Target y falls between references 2 and 3. The piece's current screen depth
		// is kept.
		p = myCamera.ScreenToWorldPoint (new Vector3 (UnityEngine.Random.Range (referPositionList [2].x, referPositionList [2].x + referPositionList [0].x - space), UnityEngine.Random.Range (referPositionList [2].y, referPositionList [3].y), myCamera.WorldToScreenPoint (obj.transform.position).z));
        EvaluateAnimation.StartEasingVector3 (EaseType.easeInOutSine, obj.transform.position, p, 0.02f, myValue => {
		
			// Both callbacks check obj, because a switch or DestroyPuzzleUnit can destroy pieces
			// mid-animation.
			if (obj) {
				obj.transform.position = myValue;
			}
		}, () => {
			
			if (obj) {
				readyGo = true;
			}
		});
	}
}
