/*
 * On a run where no acceptance is stored, sends a web request and, when it answers "1", shows the
 * consent panel; Accept stores the flag in PlayerPrefs so later runs hide the menu at start.
 */
using UnityEngine;
using System.Collections;

public class EuConsentControl : MonoBehaviour {
	public GameObject theMenu;

	private MainScreenManager panelMan;

	private void Awake(){
		panelMan = GetComponent<MainScreenManager> ();
		if (PlayerPrefs.GetInt ("euaccept", 0) == 0) {
			StartCoroutine (CheckCountry ());
		} else {
			theMenu.SetActive (false); //EU consent needed only at first run
		}
	}

	private IEnumerator CheckCountry(){
		WWW www = new WWW ("http://consent.example/geo/iseu.php");
		yield return www;
		// Only an exact reply of "1" after trimming shows the panel; any other reply leaves the
		// current panel in place.
		if (www.text.Trim () == "1") {
			panelMan.ShowPanel ("EUconsent");
			AnalyticsAndAdsAssistant.main.LogUIEvent ("eu consent", "show", 0);
		}
	}

	public void Details(){
		Application.OpenURL("http://consent.example/android_privacy.txt");
		AnalyticsAndAdsAssistant.main.LogUIEvent ("eu consent", "details", 0);
	}

	public void Accept(){
		PlayerPrefs.SetInt ("euaccept", 1);
		AnalyticsAndAdsAssistant.main.LogUIEvent ("eu consent", "accept", 0);
		panelMan.ShowPanel ("Main");
	}
}
