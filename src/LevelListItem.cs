/*
 * Fills one row of a level list from a level text asset and the saved progress. It shows the
 * level's number, its score if completed, and the bottom block of the level text. Clicking the row
 * stores its index in GameModel and loads the WordGame scene. Initialize must run before a click,
 * since it sets the fade animator that ButtonClicked uses.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class LevelListItem : MonoBehaviour {
	
	public Button button;
	public Text nam;
	public Text design;
	public Text completed;

	private int index;
	private Animator fadePanelAnimator;
	private string toreplace="ÁÉŐÚŰÍÜÖÓÑ", replacements="AEOUUIUOON";
	
	public bool Initialize(int levelInd, TextAsset ta, Animator fadePanelA) {
		bool done = false;
		index = levelInd;
		nam.text = (levelInd+1).ToString();
		// Returns true only when the level is completed, which the manager uses to find the first
		// unfinished level.
		if (GameModel.Instance.IsCompleted(null,ta.name)) {
			completed.gameObject.SetActive(true);
			// The stored score is shown divided by ten to one decimal place, so 87 is shown as
			// "8.7".
			float cf = GameModel.Instance.GetScore(null,ta.name)/10.0f;
			completed.text = string.Format("{0:0.0}",cf);
			done=true;
		} else {
			completed.gameObject.SetActive(false);
		}

		string designText = ta.text;
		// Swaps each accented capital for the plain letter at the same position in replacements.
		for (int d2=0;d2<toreplace.Length;d2++) {
			designText=designText.Replace(toreplace[d2],replacements[d2]);
		}
		string designText2 = string.Empty;
		string[] rows = designText.Split('\n');
		// The last row's length sets how many trailing rows to keep. With six rows and a last row
		// "ABCD", rows 2 to 5 are shown. A trailing newline makes the last row empty, so nothing
		// is shown.
		int width = rows[rows.Length-1].Length;
		for (int i=0;i<width;i++) {
			designText2+=rows[rows.Length-width+i]+'\n';
		}
		design.text = designText2;
		
		// Items are reused whenever the list is refilled, so removing the listener first keeps one
		// click from firing twice.
		button.onClick.RemoveListener(ButtonClicked);
		button.onClick.AddListener(ButtonClicked);
		fadePanelAnimator = fadePanelA;
		return done;
	}
	
	private void ButtonClicked () {
		AudioAssistant.Shot("click");
		fadePanelAnimator.SetTrigger("FadeIn");
		
		AnalyticsAndAdsAssistant.main.LogUIEvent("StartLevel",GameModel.Instance.puzzleCategory,index);
		GameModel.Instance.puzzleIndex = index;
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("WordGame");
	}
}
