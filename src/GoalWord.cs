/*
 * Shows a word as letter sprites in a row of fixed containers, centred on the row, and plays a
 * reveal effect when the word is found. ShowWord should run first, since AdjustPosition and
 * Discovered place and size things by the word it stores.
 */
using UnityEngine;

public class GoalWord : MonoBehaviour {
	public GameObject[] letterContainers;
	public Sprite[] letterSprites;

	private ParticleSystem particles;
	private Animator anim;
	private string myWord = string.Empty;
	void Awake(){		
		particles = GetComponent<ParticleSystem> ();
		anim = GetComponent<Animator> ();
	}

	public void AdjustPosition(){
		// With an odd number of spare containers the word can't sit evenly, so the whole object
		// shifts by half the container spacing: 8 containers and 5 letters start at index 1 and
		// then move half a step.
		if ((letterContainers.Length - myWord.Length) % 2 == 1) {
			transform.localPosition = new Vector3 ((letterContainers [1].transform.localPosition.x - letterContainers [0].transform.localPosition.x) / 2, transform.localPosition.y, transform.localPosition.z);
		} else {
			transform.localPosition = new Vector3 (0, transform.localPosition.y, transform.localPosition.z);		
		}
	}

	public void Discovered(){
		anim.SetTrigger("Discovered");
		particles.Play ();
		var sh = particles.shape;
		// The particle box is 1.5 times the word length wide, so 6 letters give 9.
		sh.box = new Vector3 (myWord.Length + myWord.Length / 2.0f, sh.box.y, sh.box.z);
		AdjustPosition ();
	}

	public void ShowWord(string word, int letterCount = -1){		
		this.myWord = word;
		// This centres the word among the containers; odd leftovers are handled by AdjustPosition.
		// A word longer than the containers starts at the first one.
		int sIndex = Mathf.Max (0, (letterContainers.Length - word.Length) / 2);
		int i = 0;
		if (letterCount == -1)
			letterCount = word.Length;
		  AdjustPosition ();
		
		i = 0;
		for (; i < letterContainers.Length; i++) {
			letterContainers [i].SetActive (false);
		}
		i = 0;
		for (; i < word.Length; i++) {
			
			if (i + sIndex < letterContainers.Length) {
				letterContainers [i + sIndex].SetActive (true);
				SpriteRenderer[] sr = letterContainers [i + sIndex].GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer s in sr) {
					if (s.gameObject.name == "Letter") {
						// Letters at or past letterCount get no sprite; a shown letter takes the
						// first sprite whose name starts with that letter, or none if no sprite
						// matches.
						if (i >= letterCount) {
							s.sprite = null;
						} else {
							s.sprite = null;
							for (int j = 0; j < letterSprites.Length; j++) {
								if (letterSprites [j].name [0] == word [i]) {
									s.sprite = letterSprites [j];
									break;
								}
							}
						}
						break;
					}
				}

			} else {
				Debug.LogError("NOT ENOUGH LETTER CONTAINERS!");
			}
		}
	}
}
