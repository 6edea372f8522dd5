/*
 * Checks what the game keeps between levels and runs: win records, times and points, category
 * unlocking, the level list, the hint stock and its timed refill, the refill notification and the
 * chosen language. Most tests set PlayerPrefs or GameModel.Instance directly, then open a scene or
 * restart so the game reads them, and check printed output, Show or GameModel.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// Seconds since the start of 2016 in UTC, the scale in which the tests below set and compare
    /// lastHintUse.
    /// </summary>
    static float Now()
    {
        return (float)(DateTime.UtcNow - new DateTime(2016, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// GetScore gives the time in tenths of a second, here 7 to 11 seconds. The points bounds allow
    /// for that rounding of 0.05 s: at 90 tenths they are 961/9.05 and 961/8.95, rounded up to 107
    /// and 108. One level of 2110 gives the percentage, and the single score sent ranks first.
    /// </summary>
    [Fact]
    public void FindingTheLastWordRecordsTheWin()
    {
        using (var game = new Game())
        {
            game.Do("scene LevelSelect", "tap Animals", "tap Level1");
            var printed = game.Do(Game.Animals1);
            var model = GameModel.Instance;
            int tenths = model.GetScore("Animals", "1");
            Assert.True(model.IsCompleted("Animals", "1"));
            Assert.InRange(tenths, 70, 110);
            // 31 letters in the level's text: points are ceil(31^2 / seconds).
            Assert.InRange(model.LastPointsWon, Mathf.CeilToInt(961 / (tenths / 10f + .05f)), Mathf.CeilToInt(961 / (tenths / 10f - .05f)));
            Assert.Equal(model.LastPointsWon, model.GetCumulativeScore(0, false));
            Assert.Equal(1, model.CountCompleted("Animals", model.puzzleList));
            Assert.False(model.NoneCompleted());
            Assert.Equal(1f / 2110, model.GetCompletePercentage());
            Assert.Contains("event: board won", printed);
            Assert.Contains("achievement unlocked: ACHIEVEMENT_FAST_SOLVE_ID", printed);
            Assert.Contains("achievement unlocked: ACHIEVEMENT_SINGLE_ID", printed);
            Assert.Contains("leaderboard LEADERBOARD_SINGLE_ID: " + model.LastPointsWon, printed);
            game.Do("scene LevelSelect");
            Assert.Contains("AnimalsCount: 1/4", game.Show());
            game.Do("tap Animals");
            Assert.Contains("Level1Time: " + (tenths / 10f).ToString("0.0"), game.Show());
            Assert.Contains("WeeklyRank: 1.", game.Show());
        }
    }

    /// <summary>
    /// Waiting 5 seconds makes the second win slower, so the best time stays while the points of
    /// both wins add up. The languages achievement comes only with a win in German, and both German
    /// wins are counted even with PlayGamesAssistant.main null.
    /// </summary>
    [Fact]
    public void ASlowerWinKeepsTheBestTimeAndAWinInAnotherLanguageCountsForLanguages()
    {
        using (var game = new Game())
        {
            game.Do("scene LevelSelect", "tap Animals", "tap Level1");
            game.Do(Game.Animals1);
            var model = GameModel.Instance;
            int best = model.GetScore("Animals", "1"), points = model.LastPointsWon;
            game.Do("tap Restart", "wait 5");
            Assert.DoesNotContain("ACHIEVEMENT_LANGUAGES_ID", game.Do(Game.Animals1));
            Assert.Equal(best, model.GetScore("Animals", "1"));
            Assert.Equal(points + model.LastPointsWon, model.GetCumulativeScore(0, false));
            model.OverrideLanguage("German");
            game.Do("tap Restart");
            Assert.Contains("achievement unlocked: ACHIEVEMENT_LANGUAGES_ID", game.Do(Game.Animals1));
            // With no games service helper set, a win is still counted.
            PlayGamesAssistant.main = null;
            game.Do("tap Restart");
            game.Do(Game.Animals1);
            Assert.Equal(2, PlayerPrefs.GetInt("total_completed_German"));
        }
    }

    /// <summary>
    /// Food needs two completed levels: before them its button is inactive, after Animals 1 and 2
    /// its locked label is gone. Level previews print their rows joined by slashes.
    /// </summary>
    [Fact]
    public void CategoriesShowTheirCountsAndUnlockAfterTheNeededLevels()
    {
        using (var game = new Game())
        {
            Assert.Contains("analytics screen: WordBrainiac LevelSelect", game.Do("scene LevelSelect"));
            var screen = game.Show();
            Assert.Contains("AnimalsCount: 0/4", screen);
            Assert.Contains("AnimalsWordLength: Word length: 3-6", screen);
            Assert.Contains("FoodLocked: Complete 2 levels to unlock", screen);
            Assert.Contains("no active button Food", game.Do("tap Food"));
            game.Do("tap Animals");
            Assert.Contains("Level1Design: HEG / TNO / ACD", game.Show());
            game.Do("tap Level1");
            game.Do(Game.Animals1);
            game.Do("tap Next");
            game.Do(Game.Animals2);
            game.Do("scene LevelSelect");
            Assert.Contains("Level1Design: CEDB / APAR / OUJE / SKAM", game.Show());
            game.Do("tap Back");
            screen = game.Show();
            Assert.Contains("AnimalsCount: 2/4", screen);
            Assert.DoesNotContain("FoodLocked", screen);
        }
    }

    /// <summary>
    /// The completed_Animals_N_ keys hold best times in tenths, so 87 shows as 8.7 and level 3,
    /// with no key, shows no time. Escape returns to the categories, so Level3 starts once, logged
    /// as Animals 2.
    /// </summary>
    [Fact]
    public void LevelListShowsNumbersBestTimesAndPreviewsAndLeadsBack()
    {
        using (var game = new Game())
        {
            game.Do("scene LevelSelect");
            PlayerPrefs.SetInt("completed_Animals_1_", 50);
            PlayerPrefs.SetInt("completed_Animals_2_", 87);
            game.Do("tap Animals");
            var screen = game.Show();
            Assert.Contains("Level2Number: 2", screen);
            Assert.Contains("Level2Time: 8.7", screen);
            Assert.DoesNotContain("Level3Time", screen);
            Assert.Contains("Level4Design: TRRA / UKER / SATL / NEEB", screen);
            Assert.Equal(.75f, Game.Find<LevelSelectManager>().levelList.normalizedPosition.y);
            Assert.Contains("leaderboard LEADERBOARD_SINGLE_ID shown", game.Do("tap Leaderboard"));
            var printed = game.Do("key Escape", "tap Animals", "tap Level3");
            Assert.Single(Regex.Matches(printed, "StartLevel"));
            Assert.Contains("analytics: ui StartLevel Animals 2", printed);
            Assert.Contains("event: puzzle started: 3 WOLF, ZEBRA, LION, DUCK, YAK", printed);
            game.Do("scene LevelSelect", "tap Animals", "key Escape");
            Assert.Contains("SelectCategoryTitle: Select a category", game.Show());
            game.Do("tap Back");
            Assert.NotNull(Game.Find<MainScreenManager>());
        }
    }

    /// <summary>
    /// Restart keeps the PlayerPrefs file, so the spent hint stays spent and the time of its use is
    /// stored.
    /// </summary>
    [Fact]
    public void HintStockStartsFullAndIsKeptBetweenRuns()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            Assert.Contains("hints: 20", game.Show());
            game.Do("tap Hint");
            game.Restart();
            game.Do("scene Main");
            Assert.Equal(19, GameModel.Instance.Hints);
            Assert.InRange(PlayerPrefs.GetFloat("lastHintUse"), Now() - 100, Now());
        }
    }

    /// <summary>
    /// Ten hints and 3000 seconds since the last use give 15: five intervals, each above 500 and at
    /// most 600 seconds. The refill comes once on opening, not while waiting. From 19, 1300 seconds
    /// make two intervals, yet the stock stops at 20.
    /// </summary>
    [Fact]
    public void EachRefillIntervalGivesOneHintOnceUpToTheMost()
    {
        using (var game = new Game())
        {
            PlayerPrefs.SetInt("hints", 10);
            PlayerPrefs.SetFloat("lastHintUse", Now() - 3000);
            game.Do("scene Main");
            Assert.Equal(15, GameModel.Instance.Hints);
            game.Do("wait 3");
            Assert.Equal(15, GameModel.Instance.Hints);
            game.Restart();
            PlayerPrefs.SetInt("hints", 19);
            PlayerPrefs.SetFloat("lastHintUse", Now() - 1300);
            game.Do("scene Main");
            Assert.Equal(20, GameModel.Instance.Hints);
        }
    }

    /// <summary>
    /// A stock below 20 schedules notification 6542 on pause and on Quit, and resuming cancels it.
    /// </summary>
    [Fact]
    public void PausingOrQuittingShortOfHintsSchedulesTheRefillNotification()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            GameModel.Instance.Hints = 19;
            Assert.Contains("notification scheduled: 6542 \"Hints refilled\" \"Your hints are full again. Come back and play!\"", game.Do("pause"));
            Assert.Contains("notification cancelled: 6542", game.Do("resume"));
            Assert.Contains("notification scheduled: 6542", game.Do("tap Quit"));
            Assert.True(Engine.QuitRequested);
        }
    }

    /// <summary>
    /// Neither a full stock nor a short one with Notifications set to 0 schedules anything.
    /// </summary>
    [Fact]
    public void NoNotificationWithAFullStockOrWithNotificationsOff()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            Assert.DoesNotContain("notification scheduled", game.Do("pause"));
            GameModel.Instance.Hints = 19;
            PlayerPrefs.SetInt("Notifications", 0);
            Assert.DoesNotContain("notification scheduled", game.Do("pause"));
        }
    }

    /// <summary>
    /// The language taken from LANG on the first run stays after a restart with LANG set back to
    /// English.
    /// </summary>
    [Fact]
    public void FirstRunTakesTheSystemLanguageAndKeepsIt()
    {
        using (var game = new Game("hu_HU.UTF-8"))
        {
            game.Do("scene LevelSelect");
            Assert.Contains("SelectCategoryTitle: Válassz kategóriát", game.Show());
            Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
            game.Restart();
            game.Do("scene Main");
            Assert.Equal("Hungarian", GameModel.Instance.Language);
        }
    }

    /// <summary>
    /// French has no translation here, so Language stays empty and the strings come from the first
    /// one, English.
    /// </summary>
    [Fact]
    public void AnUnsupportedSystemLanguageGivesTheFirstTranslation()
    {
        using (var game = new Game("fr_FR.UTF-8"))
        {
            game.Do("scene LevelSelect");
            Assert.Equal("", GameModel.Instance.Language);
            Assert.Contains("SelectCategoryTitle: Select a category", game.Show());
        }
    }

    /// <summary>
    /// A missing label gives an empty string and a warning, collected by Do with no commands.
    /// TutorialStep shows the level as given and the step plus one. Strings switch only after
    /// LoadStrings.
    /// </summary>
    [Fact]
    public void MissingLabelsAreEmptyAndOverridingTheLanguageSwitchesTheStrings()
    {
        using (var game = new Game())
        {
            game.Do("scene LevelSelect");
            var strings = LocalizationAssistant.main;
            Assert.Equal("", strings.GetString("NoSuchLabel"));
            Assert.Contains("warning: String missing: NoSuchLabel", game.Do());
            Assert.Equal("Tutorial on level 3, step 2", strings.TutorialStep(3, 1));
            GameModel.Instance.OverrideLanguage("German");
            strings.LoadStrings();
            Assert.Contains("SelectCategoryTitle: Wähle eine Kategorie", game.Show());
        }
    }
}
