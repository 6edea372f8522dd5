/*
 * Checks hint purchases, rewarded and interstitial ads, the EU consent panel, sound playback and a
 * language button tint, steering the store, the ad viewer and a consent server set up per test.
 * Results are read from printed lines, Show and GameModel.Instance.Hints, which starts at 20 in
 * each test.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The purchase is answered unpaid: analytics logs the product with 0, the error text shows and
    /// the stock stays at 20.
    /// </summary>
    [Fact]
    public void BuyingHintsIsAnsweredUnpaid()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            var printed = game.Do("tap Buy100");
            Assert.Contains("analytics: game BuyProduct hints_100 0", printed);
            Assert.Contains("store: purchase of hints_100 not paid", printed);
            var screen = game.Show();
            Assert.Contains("IapErrorText: The purchase could not be completed.", screen);
            Assert.Contains("hints: 20", screen);
        }
    }

    /// <summary>
    /// Approving hints_250 adds 250 to the 20. After a restart with megvette set back to 0, opening
    /// Main still reports a purchase, because Restart keeps the store's receipts.
    /// </summary>
    [Fact]
    public void AnApprovedPurchaseAddsHintsAndItsReceiptCountsAtTheNextStoreStart()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            UnityPurchasing.Approve("hints_250");
            Assert.Equal(270, GameModel.Instance.Hints);
            Assert.True(GameModel.Instance.PurchaseMade);
            Assert.Contains("ThanksText: Thank you!", game.Show());
            game.Restart();
            PlayerPrefs.SetInt("megvette", 0);
            Assert.Contains("event: purchase made", game.Do("scene Main"));
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform", game.Do("tap Restore"));
        }
    }

    /// <summary>
    /// A finished video adds 5 to the 20.
    /// </summary>
    [Fact]
    public void AVideoWatchedToTheEndGivesFiveHints()
    {
        using (var game = new Game())
        {
            game.Do("scene Main", "tap WatchAd");
            var screen = game.Show();
            Assert.Contains("hints: 25", screen);
            Assert.Contains("ThanksText: Thank you!", screen);
        }
    }

    /// <summary>
    /// A failed video prints an error line, hence DoExpectingError, and shows the ad error text;
    /// neither it nor a skipped one adds hints. With no video ready an interstitial is shown
    /// instead, and each adds 5.
    /// </summary>
    [Fact]
    public void ASkippedVideoGivesNothingAFailedOneShowsTheErrorAndWithoutVideoAnInterstitialGivesHints()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            Advertisement.viewerResult = ShowResult.Skipped;
            game.Do("tap WatchAd");
            Assert.DoesNotContain("ThanksText", game.Show());
            Advertisement.viewerResult = ShowResult.Failed;
            Assert.Contains("error: The ad failed to be shown.", game.DoExpectingError("tap WatchAd"));
            Assert.Contains("AdErrorText: No ad is available right now.", game.Show());
            Assert.Equal(20, GameModel.Instance.Hints);
            Advertisement.videoReady = false;
            Assert.Contains("interstitial ad: YOUR_AD_UNIT_ID", game.Do("tap WatchAd"));
            Assert.Equal(25, GameModel.Instance.Hints);
            Assert.Contains("ThanksText: Thank you!", game.Show());
            Assert.Contains("interstitial ad: YOUR_AD_UNIT_ID", game.Do("tap WatchAd"));
            Assert.Equal(30, GameModel.Instance.Hints);
        }
    }

    /// <summary>
    /// An interstitial needs 120 seconds since the last one: none on the first Next, one after
    /// waiting, none right after. With megvette at 1 none is shown even after 121 seconds.
    /// </summary>
    [Fact]
    public void InterstitialsComeAtMostEveryTwoMinutesAndNeverToAPayingPlayer()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            Assert.DoesNotContain("interstitial ad", game.Do("tap Next"));
            game.Do("wait 120");
            var printed = game.Do("tap Next");
            Assert.Contains("interstitial ad: ADMOB_INTERSTITIAL_UNIT_ID", printed);
            Assert.Contains("analytics: ad interstitial show 0", printed);
            Assert.DoesNotContain("interstitial ad", game.Do("tap Next"));
            game.Do("wait 120");
            Assert.Contains("interstitial ad: ADMOB_INTERSTITIAL_UNIT_ID", game.Do("tap Next"));
            game.Restart();
            PlayerPrefs.SetInt("megvette", 1);
            game.Do("scene WordGame", "wait 121");
            Assert.DoesNotContain("interstitial ad", game.Do("tap Next"));
        }
    }

    /// <summary>
    /// The proxy setting sends the game's request to a server answering DE. Accepting hides the
    /// panel and shows the first main panel, and after a restart consent is not asked again.
    /// </summary>
    [Fact]
    public void AFirstRunInTheEuAsksForConsentUntilItIsAccepted()
    {
        using (var game = new Game())
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + new ConsentServer("DE", 0).Port);
            game.Do("scene Main");
            Assert.Contains("ConsentText: We use your data", game.Show());
            Assert.Contains("open url: http://consent.example/android_privacy.txt", game.Do("tap Details"));
            game.Do("tap Accept");
            Assert.DoesNotContain("ConsentText", game.Show());
            Assert.True(Game.Find<MainScreenManager>().panels[0].activeSelf);
            game.Restart();
            Assert.DoesNotContain("eu consent show", game.Do("scene Main"));
        }
    }

    /// <summary>
    /// The same server answering US.
    /// </summary>
    [Fact]
    public void OutsideTheEuNoConsentIsAsked()
    {
        using (var game = new Game())
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + new ConsentServer("US", 0).Port);
            game.Do("scene Main");
            Assert.DoesNotContain("ConsentText", game.Show());
        }
    }

    /// <summary>
    /// The second click in the same moment is dropped, and after 0.1 seconds it plays again. A
    /// combo of 3 plays select1 or select2 at pitch 1.3.
    /// </summary>
    [Fact]
    public void ANamedSoundPlaysOncePerMomentAndAComboRaisesThePitch()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            AudioAssistant.Shot("click");
            AudioAssistant.Shot("click");
            Assert.Single(game.Do().Split('\n'), l => l.StartsWith("sound: click"));
            game.Do("wait 0.1");
            AudioAssistant.Shot("click");
            AudioAssistant.Shot("select", 3);
            var printed = game.Do();
            Assert.Contains("sound: click", printed);
            Assert.Matches("sound: select[12] at pitch 1.3", printed);
        }
    }

    /// <summary>
    /// The settings are read at start and after that only through UpdateSfx and UpdateMusic.
    /// </summary>
    [Fact]
    public void SfxAndMusicSettingsMuteAtStartAndOnUpdate()
    {
        using (var game = new Game())
        {
            PlayerPrefs.SetInt("Sfx", 0);
            PlayerPrefs.SetInt("Music", 0);
            game.Do("scene Main");
            var music = AudioAssistant.main.GetComponents<AudioSource>()[2];
            Assert.True(music.mute);
            AudioAssistant.Shot("click");
            Assert.DoesNotContain("sound:", game.Do("wait 0.1"));
            PlayerPrefs.SetInt("Sfx", 1);
            PlayerPrefs.SetInt("Music", 1);
            AudioAssistant.main.UpdateSfx();
            AudioAssistant.main.UpdateMusic();
            AudioAssistant.Shot("click");
            Assert.Contains("sound: click", game.Do());
            Assert.False(music.mute);
        }
    }

    /// <summary>
    /// Colorize tints the Image on the same object, built here outside any scene.
    /// </summary>
    [Fact]
    public void LanguageButtonTintsItsImage()
    {
        using (new Game())
        {
            var button = new GameObject("English");
            var image = button.AddComponent<Image>();
            button.AddComponent<LanguageOptionButton>().Colorize(new Color(1, 0, 0, 1));
            Assert.Equal(new Color(1, 0, 0, 1), image.color);
        }
    }
}
