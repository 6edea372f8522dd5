/*
 * Runs the level-select screen, which switches between a category list and a level list. Choosing
 * a category stores its levels, name, icon and unlock count in GameModel. It then resizes the
 * scroll content, activates one pooled list item per level, and fills those items over several
 * frames. Back and Escape return from levels to categories, or from categories to the Main scene.
 * The weekly rank handler is subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MovementEffects;

public class LevelSelectManager : MonoBehaviour {

    public ScrollRect levelList;
    public GameObject levelListContainer;
	
    public RectTransform levelListTransform;
    public GameObject levelListItemPrefab;
	
    public GameObject categoryListContainer;
	
    public Text weeklyPublicRank;
    public Text title;
	public Animator fadePanelAnim;

    /// <summary>
    /// Pre-built items found under the container, reused for every category; there must be at least
    /// as many as the largest category has levels.
    /// </summary>
    private LevelListItem[] listItems;
	private CategoryDisplay[] cds;
	public int offset = 50;

	private float itemHeight;
	
	private CategoryDisplay lastSelectedCategory;
	
	private void Awake () {
		cds = GetComponentsInChildren<CategoryDisplay>();
        listItems = levelListContainer.GetComponentsInChildren<LevelListItem>();
		AnalyticsAndAdsAssistant.main.LogScreen("LevelSelect");

        if (PlayGamesAssistant.main != null) {
            PlayGamesAssistant.main.onSinglePublicRankReceived+=PublicRank;
            PlayGamesAssistant.main.RefreshPublicRank(0,false);
        }
	}
	
	private void Start () {
		// Opens the newly unlocked category once after returning from a game, then clears the flag
		// so later visits show the category list.
		if (GameModel.Instance.selectUnlockedCategory && GameModel.Instance.puzzleCategory!=string.Empty) {
			AnalyticsAndAdsAssistant.main.LogUIEvent("CategorySelect","Unlocked",0);
			GameModel.Instance.selectUnlockedCategory=false;
			for (int i=0;i<cds.Length;i++) {
				if (cds[i].unlockCategory!=null && cds[i].unlockCategory.categoryName==GameModel.Instance.puzzleCategory 
					&& !cds[i].lockedNotification.gameObject.activeInHierarchy) {
					ShowLevelSelect(cds[i]);
					break;
				}
			}
		}
		// Grants the achievement when the last category's locked notice is hidden.
		if (cds[cds.Length-1].unlockCategory!=null && !cds[cds.Length-1].lockedNotification.gameObject.activeInHierarchy) {
            if (PlayGamesAssistant.main != null)
			    PlayGamesAssistant.main.UnlockAchi("ACHIEVEMENT_ID_PLACEHOLDER");
		}
    }
	
	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) Back();
	}
	
	public void Back() {
		AudioAssistant.Shot("click");
		if (levelList.gameObject.activeInHierarchy) {
			levelList.gameObject.SetActive(false);
			categoryListContainer.SetActive(true);
			title.text = LocalizationAssistant.main.GetString("SelectCategoryTitle");
		} else {
			fadePanelAnim.SetTrigger("FadeIn");
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Main");
		}
	}
	
	public void ShowLevelSelect(CategoryDisplay cd) {
		AudioAssistant.Shot("click");
		AnalyticsAndAdsAssistant.main.LogUIEvent("CategorySelect",cd.name,0);
		lastSelectedCategory=cd;

		title.text = LocalizationAssistant.main.GetString("SelectLevelTitle");
		GameModel.Instance.puzzleList = cd.levels;
		GameModel.Instance.puzzleCategory = cd.categoryName;
		GameModel.Instance.puzzleIcon = cd.puzzleIconHolder.sprite;

		// Stays 0 unless some category names this one as its unlockCategory, in which case that
		// category's unlockCount is used.
		GameModel.Instance.nextUnlock = 0;
		for (int i=0;i<cds.Length;i++) {
			if (cds[i].unlockCategory == cd) {
				GameModel.Instance.nextUnlock=cds[i].unlockCount;
				break;
			}
		}

        categoryListContainer.SetActive(false);
		levelList.gameObject.SetActive(true);

		itemHeight = levelListItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
		// Content height is levels times prefab height, so 30 levels at 100 units gives 3000.
		levelListTransform.sizeDelta = new Vector2(0,cd.levels.Length*itemHeight);
		for (int i=0;i<listItems.Length;i++) {
			listItems[i].gameObject.SetActive(i<cd.levels.Length);
		}
		Timing.RunCoroutine(LevelListRoutine(cd));

	}

	public void Leaderboard() {
		AudioAssistant.Shot("click");
        if (PlayGamesAssistant.main != null)
            PlayGamesAssistant.main.ShowSingleLeadersUi();
		AnalyticsAndAdsAssistant.main.LogUIEvent("Leaderboards","Single",0);
	}

    private void PublicRank(int rank) {
        weeklyPublicRank.text = rank.ToString();
        weeklyPublicRank.text += ".";
    }
	
	/// <summary>
	/// Initializes items in order and yields after every tenth one (i = 9, 19, ...), spreading the
	/// work over frames.
	/// </summary>
	private IEnumerator<float> LevelListRoutine(CategoryDisplay cd) {
		int firstNotDone = -1;
		for (int i=0;i<cd.levels.Length;i++) {
			LevelListItem lit = listItems[i];
			if (!lit.Initialize(i,cd.levels[i],fadePanelAnim)) {
				if (firstNotDone<0)
					firstNotDone=i;
			}
			if (i%10==9) {
				yield return 0;
			}
		}
		
		// No scroll happens when every level is done (-1) or the first level is unfinished (0).
		// With 20 levels and the first unfinished at 5, pos = 1 - 4/20 = 0.8, where 1 is the top.
		if (firstNotDone>0) {
			float pos = 1.0f-((firstNotDone-1) / ((float)cd.levels.Length));
			levelList.normalizedPosition = new Vector2(0,pos);
		}
	}
	
	private void OnScroll(Vector2 arg0) {
	}
	
	private void OnDestroy() {
        if (PlayGamesAssistant.main != null)
            PlayGamesAssistant.main.onSinglePublicRankReceived-=PublicRank;
	}
}
