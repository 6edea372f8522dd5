using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class PlayGamesAssistant : MonoBehaviour {
	public static PlayGamesAssistant main;

	public Action<int> onSinglePublicRankReceived;

	// Placeholders, like the achievement ids the game passes to UnlockAchi.
	const string LEADERBOARD_SINGLE_ID = "LEADERBOARD_SINGLE_ID";
	const string LEADERBOARD_MULTI_ID = "LEADERBOARD_MULTI_ID_";

	void Awake () {
		if (main == null) {
			main = this;
			DontDestroyOnLoad (this);
		} else {
			Destroy (this.gameObject);
		}
	}

	// One leaderboard for single mode, one for each board width in multi mode.
	string LeaderboardId(int width, bool multiMode){
		return multiMode ? LEADERBOARD_MULTI_ID + width : LEADERBOARD_SINGLE_ID;
	}

	public void SubmitTotalScore(int score, int width, bool multiMode){
		Social.ReportScore (score, LeaderboardId (width, multiMode), null);
	}

	public void UnlockAchi(string id){
		Social.ReportProgress (id, 100.0, null);
	}

	public void RefreshPublicRank(int width, bool multiMode){
		Social.LoadScores (LeaderboardId (width, multiMode), scores => {
			foreach (IScore s in scores) {
				if (s.userID == Social.localUser.id)
					BitStrap.Callback.Trigger (onSinglePublicRankReceived, s.rank);
			}
		});
	}

	public void ShowSingleLeadersUi(){
		Social.ShowLeaderboardUI (LEADERBOARD_SINGLE_ID);
	}

	// Saves the player's state, as after a purchase.
	public void SaveState(){
		GameModel.Instance.SaveData ();
	}
}
