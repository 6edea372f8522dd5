/*
 * Keeps the player's persistent progress in one instance that survives scene loads: the hint stock
 * with its timed refill, best times, cumulative scores, completion counts, purchase flag and
 * language choice, all stored in PlayerPrefs. Awake claims the static Instance, loads saved values
 * and starts HintGenerator, which ticks once a second for the life of the object, while any later
 * copy destroys its own GameObject. WonCurrent records a finished puzzle and sends scores and
 * achievements to the games service when one exists. On pause or quit it saves and, if
 * notifications are enabled, schedules an Android notification for the time hints will be full
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using System;
using UnityEngine.CrashLog;

public class GameModel : MonoBehaviour {
	/// <summary>
	/// Hints cap at HINT_MAX and one comes back per HINT_REPLENISH_INTERVAL seconds; times are
	/// seconds since a fixed UTC epoch, kept as float.
	/// </summary>
	const int HINT_MAX = 20;
    const float HINT_REPLENISH_INTERVAL = 600;

    public static GameModel Instance;

	public Action onHintChanged;
    public Action<int, bool> onHintCountdown;
    public Action onBoardWon;
	public Action onPurchaseMade;
    public TextAsset[] puzzleList;
	[System.NonSerialized]
    public bool selectUnlockedCategory;
	[System.NonSerialized]
    public int puzzleIndex;
	[System.NonSerialized]
    public Sprite puzzleIcon;
	[System.NonSerialized]
	public int nextUnlock;
	[System.NonSerialized]
	public string puzzleCategory = "test";

	[System.NonSerialized]
	public string dotLayoutLoad = "TRANSPORTATION,WORKSTATION,COLLATERAL,ADDITIONAL,SOMETIMES,VIDEOTAPE,MERCHANT,LAWSUIT\n   RO  \n   KL  \n ATSA  \n TILR  \n IREAT \nVETTNP \nMOAACO \nWODLOIR\nLACHANA\nSWRELTT\nUIMOTDI\nSTEPADA\nOIEONSN\nNTTIMES";

    int NOTIFICATION_ID = 6542;

    string[] languages = { "Hungarian", "German", "Spanish", "Portuguese" };

	private bool initFinished = false;
    public bool InitFinished
    {
        get { return initFinished; }
    }
    private int hintCount = HINT_MAX;
    public int Hints
    {
        get { return hintCount; }
        set
        {
            if (hintCount == value)
                return;
            if (hintCount > value) //ha fogyás: hint fogyasztás van
            {
                // The refill clock starts at the first spend from a full stock; later spends below
                // the maximum leave the timestamp alone so refills keep their schedule.
                if (hintCount == HINT_MAX) //ha MAX, akkor kell árazni az első elköltéseket
                {
                    lastHintUse = (float)(TimeZoneInfo.ConvertTimeToUtc(DateTime.Now) - new DateTime(2016, 1, 1)).TotalSeconds;
                    SaveData();
                }
            }
            hintCount = value;
            BitStrap.Callback.Trigger(onHintChanged);
        }
    }
    private float lastHintUse;
    private int lastPointsWon;
    public int LastPointsWon
    {
        get { return lastPointsWon; }
    }
    private bool purchaseMade;
    private string languageOverride;
    public string Language
    {
        get
        {
            // LoadData sets the override to the stored string, empty when none is saved, so the
            // system-language loop runs only while the override is still null.
            if (languageOverride != null)
                return languageOverride;
            foreach (string s in languages)
                if (Application.systemLanguage.ToString() == s)
                    return s;
            return string.Empty;
        }
    }
    public bool PurchaseMade
    {
        get
        {
            return purchaseMade;
        }
        set
        {
            purchaseMade = value;
            if (value == true)
                BitStrap.Callback.Trigger(onPurchaseMade);
        }
    }
	// Use this for initialization
	void Awake () {
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (this);
            CrashReporting.Init("", "1.0.1", "");
            LoadData ();
            // On first run a supported system language is saved as the override, so later runs
            // read it back through LoadData.
            if (PlayerPrefs.GetInt("first_run", 1) == 1) //getting Language setting 
            {
                PlayerPrefs.SetInt("first_run", 0);
                PlayerPrefs.Save();
                string appLang = Application.systemLanguage.ToString();
                System.Collections.Generic.List<string> l = new System.Collections.Generic.List<string>(languages);
                if (l.Contains(appLang))
                {
                    OverrideLanguage(appLang);
                    SaveData();
                }
            }
			StartCoroutine (HintGenerator());
        } else {
			Destroy (this.gameObject);
		}
	}

    void Start()
    {
        // Only the surviving instance reloads its saved values before InitFinished turns true.
        if (Instance == this)
        {
            LoadData();
            initFinished = true;
        }
    }

    public void OverrideLanguage(string lang)
    {
        languageOverride = lang;
    }

    public float GetCompletePercentage()
    {
        // max is the divisor for the completion counter in each language, with the first value
        // used for any other language: 422 completions with it give 0.2.
        int max = 2110;
        if (Language == "Hungarian")
            max = 1544;
        else if(Language == "German")
            max = 1878;
        else if(Language == "Spanish")
            max = 2109;
        else if(Language == "Portuguese")
            max = 2070;

        string key = "total_completed_" + Language;
        int value = PlayerPrefs.GetInt(key, 0);
        return (float)value / max;
    }

    public bool NoneCompleted()
    {
        string key = "total_completed_" + Language;
        int value = PlayerPrefs.GetInt(key, 0);

        return value == 0;
    }

    public void LoadData()
    {
        if (Instance == this)
        {
            // With nothing saved, lastHintUse is -1 and the hint count is HINT_MAX.
            lastHintUse = PlayerPrefs.GetFloat("lastHintUse", -1);
            hintCount = PlayerPrefs.GetInt("hints", HINT_MAX);
            purchaseMade = PlayerPrefs.GetInt("megvette", 0) == 1;
            languageOverride = PlayerPrefs.GetString("lang", string.Empty);
        }
    }

    public void SaveData()
    {
        if (Instance == this)
        {
            PlayerPrefs.SetFloat("lastHintUse", lastHintUse);
            PlayerPrefs.SetInt("hints", hintCount);
            PlayerPrefs.SetInt("megvette", purchaseMade ? 1 : 0);
            PlayerPrefs.SetString("lang", languageOverride);
            PlayerPrefs.Save();
        }
    }

    public void WonCurrent(float wonTime, int width, bool multiMode)
    {
        BitStrap.Callback.Trigger(onBoardWon);
        // The index check keeps puzzleList access in range; without a valid puzzle only the
        // completion counter and achievements below are updated.
        if (puzzleIndex < puzzleList.Length && puzzleList.Length > 0)
        {
            string key = "completed_" + puzzleCategory + "_" + puzzleList[puzzleIndex].name + "_" + Language;
            // Best times are kept in tenths of a second, with 0 meaning never completed: a 12.34 s
            // win stores 123, and only a smaller later time replaces it.
            float prevTime = PlayerPrefs.GetInt(key, 0);
            int seconds10 = Mathf.RoundToInt(wonTime * 10);
            if (prevTime == 0 || seconds10 < prevTime) //save top score
                PlayerPrefs.SetInt(key, seconds10);
            // The first win of a level can bring the category's count to the number that unlocks the next one.
            if (prevTime == 0 && nextUnlock > 0 && CountCompleted(puzzleCategory, puzzleList) == nextUnlock)
                selectUnlockedCategory = true;
            //count total number of letters
            int count = 0;
            // Every character of the puzzle text that isn't '0' is counted, so the word list,
            // commas, spaces and line breaks count too.
            for (int i = 0; i < puzzleList[puzzleIndex].text.Length; i++)
            {
                if (puzzleList[puzzleIndex].text[i] != '0')
                    count++;
            }
            //new score
            int pointsWon = Mathf.CeilToInt(count * count / wonTime);
            //points to cumulative score (separately for every different width in multimode, one for all singles)
            if (multiMode)
                key = "score_multi_" + width.ToString();
            else
                key = "score_single";
            // pointsWon is ceil(count² / wonTime), so 50 characters in 25 s give 100;
            // lastPointsWon keeps this single win before the stored total is added to it.
            lastPointsWon = pointsWon;
            pointsWon += PlayerPrefs.GetInt(key, 0);
            PlayerPrefs.SetInt(key, pointsWon);

            if (PlayGamesAssistant.main != null)
                PlayGamesAssistant.main.SubmitTotalScore(pointsWon, width, multiMode);
        }

        if (puzzleCategory != "test") //tutorial levels not counted for achivements and stuff
        {
            string key = "total_completed_" + Language;
            int solvedCount = PlayerPrefs.GetInt(key, 0) + 1;
            PlayerPrefs.SetInt(key, solvedCount);
			if (PlayGamesAssistant.main != null) {
				if (wonTime < 20 && !multiMode) {				
					PlayGamesAssistant.main.UnlockAchi ("ACHIEVEMENT_FAST_SOLVE_ID");
				}
				if (!multiMode) {
					PlayGamesAssistant.main.UnlockAchi ("ACHIEVEMENT_SINGLE_ID");
				} else {
					PlayGamesAssistant.main.UnlockAchi ("ACHIEVEMENT_MULTI_ID");
				}

				// A total stored under the bare key, with no language, counts as one language
				// beside the listed ones; completions in more than one of them unlock the
				// languages achievement.
				key = "total_completed_";
				int count = 0;
				if (PlayerPrefs.GetInt (key, 0) > 0)
					count++;
				foreach (string s in languages) {
					key = "total_completed_" + s;
					if (PlayerPrefs.GetInt (key, 0) > 0)
						count++;
				}
				if (count > 1) {				
					PlayGamesAssistant.main.UnlockAchi ("ACHIEVEMENT_LANGUAGES_ID");
				}
			}
        }
		PlayerPrefs.Save ();
	}

	public int GetCumulativeScore(int width, bool multiMode){
		string key;
		if (multiMode)
			key = "score_multi_" + width.ToString ();
		else
			key = "score_single";
		return PlayerPrefs.GetInt(key, 0);
	}

    public int GetScore(string cat, string name)
    {
        if (cat == null)
            cat = puzzleCategory;
        return PlayerPrefs.GetInt("completed_" + cat + "_" + name + "_" + Language, 0);
    }

    public bool IsCompleted(string cat, string name)
    {
        if (cat == null)
            cat = puzzleCategory;
        return (PlayerPrefs.GetInt("completed_" + cat + "_" + name + "_" + Language, 0) != 0);
    }

    public int CountCompleted(string cat, TextAsset[] levellist)
    { //counts how many levels are completed from a list
        int count = 0;
        for (int i = 0; i < levellist.Length; i++)
            if (IsCompleted(cat, levellist[i].name))
                count++;
        return count;
    }

    public void QuitGame()
    {
        if (PlayerPrefs.GetInt("Notifications", 1) == 1)
            SetNotification();
        SaveData();
        Application.Quit();
    }

    void OnApplicationPause(bool pauseStatus)
    {
		// Pausing saves and schedules the refill notification when the Notifications preference is
		// on, which is the default; resuming cancels it.
		if (pauseStatus == true) {
			if (PlayerPrefs.GetInt ("Notifications", 1) == 1)
				SetNotification ();
			SaveData ();
		} else {
			ClearNotification ();
		}
    }

	void OnDestroy(){
		SaveData ();
	}
		
    IEnumerator HintGenerator() //generates hints
    { //called once, ongoing
        while (true)
        {
            //generator
            float timeNow = (float)(TimeZoneInfo.ConvertTimeToUtc(DateTime.Now) - new DateTime(2016, 1, 1)).TotalSeconds;
            // Elapsed intervals are rounded and the timestamp moves by whole intervals, so the
            // unpaid part carries over: last use 1000 and now 2300 give 1300 / 600 ≈ 2.17, so 2
            // hints and a last use of 2200, capped at HINT_MAX. Otherwise each tick reports the
            // whole seconds left until the next hint and whether the stock is full.
            if (timeNow - lastHintUse > HINT_REPLENISH_INTERVAL && hintCount < HINT_MAX)
            {
                //calculate how many to give
                int count = Mathf.RoundToInt((timeNow - lastHintUse) / HINT_REPLENISH_INTERVAL);
                lastHintUse += count * HINT_REPLENISH_INTERVAL;

                if (hintCount + count >= HINT_MAX)
                    count = HINT_MAX - hintCount;
                if (count > 0)
                    Hints += count;
                SaveData();
            }
            else //hint generator "is off"
                BitStrap.Callback.Trigger(onHintCountdown, Mathf.CeilToInt(HINT_REPLENISH_INTERVAL - timeNow + lastHintUse), Hints >= HINT_MAX);

            yield return new WaitForSeconds(1);
        }
    }

    void OnApplicationPause()
    {
        SaveData();
    }

    int SecondsTillFullHints()
    {
        int n = 0;
        int hints = hintCount;
        //mÁSODPERCEK AMÍG TELE LESZ
        if (hints < HINT_MAX)
        {
            float nextReplenish = lastHintUse + HINT_REPLENISH_INTERVAL;
            double timeNow = (TimeZoneInfo.ConvertTimeToUtc(DateTime.Now) - new DateTime(2016, 1, 1)).TotalSeconds;
            if (nextReplenish < 0)
                nextReplenish = (float)(timeNow + HINT_REPLENISH_INTERVAL); //in case of first run
            // The wait is the time to the next hint plus one interval per further missing hint: 17
            // hints, last use 1000 and now 1300 give 300 + 2 × 600 = 1500. If the next refill is
            // overdue, each interval already passed is added back to the wait and taken off
            // tofill.
            int currentwait = (int)Math.Ceiling(nextReplenish - timeNow);
            int tofill = HINT_MAX - hints;
            if (currentwait > 0)
                n = currentwait;
            else
            { //negative
                while (currentwait < 0)
                {
                    currentwait += (int)HINT_REPLENISH_INTERVAL;
                    tofill--;
                }
                n = currentwait;
            }
            n += (tofill - 1) * (int)HINT_REPLENISH_INTERVAL;
        }
        return n;
    }

    void ClearNotification()
    {
        Area730.Notifications.AndroidNotifications.cancelNotification(NOTIFICATION_ID);
    }

    void SetNotification()
    {
        int timetofull = SecondsTillFullHints();
        // The delay is given in milliseconds, and nothing is scheduled when the wait isn't
        // positive, as with full hints.
        if (timetofull > 0)
        {
            Area730.Notifications.NotificationBuilder builder = new Area730.Notifications.NotificationBuilder(
                   NOTIFICATION_ID,
                   LocalizationAssistant.main.GetString("NotificationTitle"),
                   LocalizationAssistant.main.GetString("NotificationText"));
            builder.setDefaults(-1)
                   .setAlertOnlyOnce(true)
                   .setSmallIcon("default_icon")
                   .setLargeIcon("icon_512")
                   .setDelay(timetofull * 1000)
                   .setRepeating(false)
                   .setAutoCancel(true);
            Area730.Notifications.AndroidNotifications.scheduleNotification(builder.build());
        }
    }
}
