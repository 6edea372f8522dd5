/*
 * Holds a dot's grid X, Y and character, plays Animator triggers for its states, and slides its
 * wrapper over frames from where it stood when Falling turned on to TargetPos. The collider stays
 * off until FadeIn.
 */
using UnityEngine;

public class DotBehavior : MonoBehaviour {
	public GameObject wrapper;
	bool selected;
	int x;
	int y;
	char type;
	SpriteRenderer dotRenderer;
	SpriteRenderer letterRenderer;
	CircleCollider2D coll;
	bool falling;
	float fallSpeed = 4f;
	float fallTime;
	Vector3 startPos;
	Vector3 targetPos;
	Animator anim;

	public bool Selected {
		get {
			return selected;
		}
		set {
			// The Animator is only told when the value actually changes.
			if(value != selected) {
				selected = value;
				if(anim != null) {
					anim.SetBool ("selected", selected);
				}
			}
		}
	}

	public int X {
		get {
			return x;
		}
		set {
			x = value;
		}
	}

	public int Y {
		get {
			return y;
		}
		set {
			y = value;
		}
	}

	public bool Falling {
		get {
			return falling;
		}
		set {
			if(falling == value) {
				return;
			}
			falling = value;
			// Only a false-to-true change records the start point and restarts the slide.
			if(falling) {
				fallTime = 0f;
				startPos = wrapper.transform.localPosition;
			}
		}
	}

	public Vector3 TargetPos {
		set {
			targetPos = value;
		}
	}

	public char Type {
		get {
			return type;
		}
		set {
			type = value;
		}
	}

	void Awake() {
		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer> ();
		// Any child renderer not named "Letter" becomes dotRenderer; if there are several, the
		// last one wins.
		foreach(SpriteRenderer r in renderers) {
			if(r.name == "Letter") {
				letterRenderer = r;
			} else {
				dotRenderer = r;
			}
		}
		anim = GetComponent<Animator>();
		coll = GetComponent<CircleCollider2D>();
		coll.enabled = false;// collider goes on when dot is done animating
	}

	// Update is called once per frame
	void Update () {
		if(falling) {
			if(fallTime < 1f) {
				wrapper.transform.localPosition = Vector3.Lerp(startPos, targetPos, fallTime);
				// fallTime grows by deltaTime times 4, so a slide lasts about 0.25 s, roughly 15
				// frames at 60 fps.
				fallTime += Time.deltaTime * fallSpeed;
				if(fallTime >= 1f) {
					falling = false;
					// Snaps to the exact target, because the last Lerp ran with fallTime below 1.
					wrapper.transform.localPosition = targetPos;
				}
			}
		}
	}
    
    public void Wrong(){
        if(anim != null){
            anim.SetTrigger("wrong");
        }
    }
    public void Hide(){
        if(anim != null){
            anim.SetTrigger("hide");
        }
    }
    public void Disable(){
        gameObject.SetActive(false);
    }

	public void UpdateGraphics(Sprite other) {
		letterRenderer.sprite = other;
	}

	public void FadeIn() {
		coll.enabled = true;
		anim.SetTrigger("fadeIn");
	}

	public void Hint() {
		anim.SetTrigger("hint");
	}

	public Bounds GetBounds() {
		return dotRenderer.bounds;
	}
}
