using UnityEngine;

public class MainScreenManager : MonoBehaviour {
	public GameObject[] panels;

	/// <summary>
	/// Shows the panel of that name and hides the others.
	/// </summary>
	public void ShowPanel(string name){
		foreach (GameObject panel in panels) {
			panel.SetActive (panel.name == name);
		}
	}
}
