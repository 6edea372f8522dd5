using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

//attached to every level select screen to organize and handle inputs
public class CategoryDisplay : MonoBehaviour
{
    public string categoryName;
    public TextAsset[] levels;              //the list of the levels we want to load into this category
    public Text puzzleCount;
    public GameObject[] unlockedContent;    //everything we want to be displayed once we are unlocked
    public Text lockedNotification;         //only shown when we are locked, shows what number of levels we need to unlock
    public Text wordLength;

    /// <summary>
    /// Only read when unlockCount is nonzero, because the unlock test short-circuits on unlockCount
    /// == 0. A nonzero count needs this assigned.
    /// </summary>
    public CategoryDisplay unlockCategory;  //null by default
    /// <summary>
    /// The category unlocks once the completed levels in unlockCategory reach this number. For
    /// example, 5 unlocks at exactly 5 completed.
    /// </summary>
    public int unlockCount;                 //0 by default

    public Image puzzleIconHolder;
    public string wordLengthSpec;

    private Button start;
    private GameModel model;
    private LevelSelectManager lsm;

    void Awake()
    {
        //grab references
        model = FindObjectOfType<GameModel>();
        lsm = FindObjectOfType<LevelSelectManager>();
    }

    // Use this for initialization
    void Start()
    {
        // OnEnable already ran once before Start, so this repeats the refresh after every object
        // in the scene has had Awake.
        OnEnable();
    }

    //every time enabled, call thiss
    void OnEnable()
    {
        //get the text values set
        int count = model.CountCompleted(categoryName, levels);
        // Completed count comes first and total second, so 3 of 10 levels shows "3/10".
        puzzleCount.text = string.Format("{1}/{0}", levels.Length, count);
        if(LocalizationAssistant.main != null) {
            wordLength.text = string.Format(LocalizationAssistant.main.GetString("WordLength"), wordLengthSpec);
        }

        //enter if the locked configuration is false, 0, OR the number of completed levels is greater than or equal to the count we need to unlock this category
        if (unlockCount == 0 || unlockCount <= model.CountCompleted(unlockCategory.categoryName, unlockCategory.levels))
        {
            //Unlock all the things
            lockedNotification.gameObject.SetActive(false);

            for (int i = 0; i < unlockedContent.Length; i++)
            {
                unlockedContent[i].SetActive(true);
            }

            //get the button reference and add a listener
            start = GetComponentInChildren<Button>();
            if (start != null)
            {
                // Removing first leaves exactly one listener however often the object is
                // re-enabled, so one click opens the level select once.
                start.onClick.RemoveListener(ButtonClicked);
                start.onClick.AddListener(ButtonClicked);
            }
        }
        //lock the category otherwise
        else
        {
            if(LocalizationAssistant.main != null) {
                lockedNotification.text = string.Format(LocalizationAssistant.main.GetString("CategoryLocked"), unlockCount);
            }
        }
    }

    void ButtonClicked()
    {
        //just do what normally happens on a button click
        lsm.ShowLevelSelect(this);
    }
}
