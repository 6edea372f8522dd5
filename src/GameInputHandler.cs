/*
 * Turns mouse or first-touch input into a chain of selected dots on the board that DotBoardManager
 * manages. While the pointer is held it raycasts at the pointer each frame, and DotHovered grows
 * the chain when the hovered dot can connect to the last one or shrinks it when the pointer moves
 * back off the last dot. Release hands the chain to the manager's Remove, and each change reports
 * the selected letters through onSelectionChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class GameInputHandler : MonoBehaviour {
	public Action<string> onSelectionChanged;
	private DotBehavior lastHovered;
	private DotBoardManager manager;

	private System.Collections.Generic.Stack<DotBehavior> selectChain = new System.Collections.Generic.Stack<DotBehavior>();

	void Awake(){
		manager = GetComponent<DotBoardManager> ();
	}

	void Update () {
		if (Input.touchCount == 0) {
			ClickProcess ();
		} else {
			TouchProcess ();
		}
	}
		
	void ClickProcess(){
		if (Input.GetMouseButtonUp (0)) {
			RemoveSelected();
		} else if (Input.GetMouseButton (0)) {
			var mousePos2D = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);   
			// A zero direction makes RaycastAll return the colliders under the pointer itself.
			var results = Physics2D.RaycastAll (Camera.main.ScreenToWorldPoint (mousePos2D), Vector2.zero);
			for (int i = 0; i < results.Length; i++) {
				if (results[i].transform.gameObject != null) {
					DotHovered (manager.FindDot (results[i].transform.gameObject));
				}
			}
		}
	}

	void TouchProcess(){
		if (Input.GetTouch (0).phase == TouchPhase.Ended) {
			RemoveSelected ();
		} else if (Input.GetTouch (0).phase == TouchPhase.Began || Input.GetTouch (0).phase == TouchPhase.Moved) {
			var touchPos2D = new Vector2 (Input.GetTouch (0).position.x, Input.GetTouch (0).position.y);
			var results = Physics2D.RaycastAll (Camera.main.ScreenToWorldPoint (touchPos2D), Vector2.zero);
			for (int i = 0; i < results.Length; i++) {
				if (results[i].transform.gameObject != null) {
					DotHovered (manager.FindDot (results[i].transform.gameObject));
				}
			}
		}
	}

	void DotHovered(DotBehavior dot){
		
		if (dot != null && manager.CanSelect) {
			if (!dot.Selected) {
				if (selectChain.Count == 0 || manager.DotsConnectable (dot, selectChain.Peek ())) {
					dot.Selected = true;
					DotBehavior prev = null;
					if (selectChain.Count > 0) {
						prev = selectChain.Peek ();
						manager.AddConnectLine (prev, dot);
					}
					selectChain.Push (dot);
				}
			} else if (lastHovered != dot && lastHovered == selectChain.Peek ()) {
				lastHovered.Selected = false;
				selectChain.Pop ();
				manager.RemoveLastConnectLine ();
			}
			if(lastHovered != dot){
				SelectionEvent ();
			}
			lastHovered = dot;
		}
	}

	void RemoveSelected(){
		manager.Remove (selectChain);
		SelectionEvent ();
	}

	void SelectionEvent(){
		string s = string.Empty;
		DotBehavior[] dotArray = selectChain.ToArray ();
		// Stack.ToArray lists the newest dot first, so walking backwards spells the selection in
		// order: selecting C, A, T gives [T, A, C] and the string "CAT".
		for (int i = dotArray.Length - 1; i >= 0; i--) {
			s += dotArray [i].Type;
		}	
		BitStrap.Callback.Trigger (onSelectionChanged, s);
	}
}
