// Tests of coins, hints, the reward fairy, ads and the Play Games services as the player drives them;
// then the rules they rest on (coin spent only when there is one, reward and cancel callbacks, ad count, cloud string).
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using LineArtPlayer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Each test starts from Play.Run, which relaunches a scene with a new prefs file from Prefs, then
/// checks printed output and the shared singletons between Play.More steps; the assembly's
/// DisableTestParallelization keeps two tests from touching these statics at once.
/// </summary>
public class ServicesTests
{
    // stage 1001 to its clear (red line, then green), as GameTests plays it
    private const string Finish = "tapat 55 30\ntapat 58 15\ntapat 48 10\nwait 1.5\ntapat -20 5\ntapat 0 -5\ntapat 20 5\ntapat 40 -10\n";

    // a prefs file as an earlier run left it (tutorial seen), plus "key int value" lines
    private static string Prefs(params string[] lines)
    {
        string file = Path.GetTempFileName();
        // FirstStart goes after the caller's lines and every space becomes a tab, so Prefs("Coin
        // int 2") writes "Coin\tint\t2" then "FirstStart\tint\t3" to a new temp file.
        File.WriteAllLines(file, lines.Append("FirstStart int 3").Select(s => s.Replace(' ', '\t')));
        return file;
    }

    /// <summary>
    /// Shorthand for the running session's singletons, read to check state the output doesn't
    /// print.
    /// </summary>
    private static DataBase Db { get { return DataBase.GetInstance; } }

    private static GPGSMng Gpgs { get { return Singleton<GPGSMng>.GetInstance; } }

    /// <summary>
    /// The tests compare this with (450, -130), where the fairy starts and to which it returns.
    /// </summary>
    private static Vector2 FairyAt() { return ((RectTransform)Host.Find("Fairy").transform).anchoredPosition; }

    [Fact]
    public void HintWithCoinsSpendsOneMovesToTheNextDotAndDrawsIt()
    {
        Assert.Contains("CoinText at (0, 0) text \"2\"", Play.Run("Game", "wait 3\nshow HintButton", Prefs("Coin int 2")));
        Play.More("click HintButton\nwait 0.25");
        // One click spends one coin (2 to 1) and within 0.25 s moves the camera to the dot at (45,
        // 20), keeping z at -10.
        Assert.Equal(1, Db.Coin);
        Assert.Equal(new Vector3(45f, 20f, -10f), Camera.main.transform.position);

        string after = Play.More("wait 1\nshow Lines\nshow HintButton");
        // A second later the red hint line runs from that dot to (55, 30) and the camera has moved
        // on to its end.
        Assert.Contains("[(45, 20)-(55, 30) RGBA(0.9, 0.1, 0.1, 1)]", after);
        Assert.Contains("camera (55, 30, -10)", after);
        Assert.Contains("CoinText at (0, 0) text \"1\"", after);
        Assert.Equal("0,1;1", PlayerPrefs.GetString("Progress_1001"));
    }

    [Fact]
    public void HintWithoutCoinsShowsARewardVideoThatGrantsCoins()
    {
        // With no Coin line in the prefs, the bubble shows the hint_off sprite.
        Assert.Contains("Bubble at (0, 0) sprite hint_off", Play.Run("Game", "wait 3\nshow HintButton", Prefs()));
        string video = Play.More("click HintButton\nshow GetCoinEventPanel");
        Assert.Contains("[Ads] reward video watched to the end: rewarded", video);
        Assert.Contains("CoinEffect", video);

        string after = Play.More("wait 3\nshow HintButton");
        // Coins go from 0 to exactly GetCoinNum, and with no Progress_1001 saved no hint was used.
        Assert.Equal(Db.GetCoinNum, Db.Coin);
        Assert.Contains("CoinText at (0, 0) text \"" + Db.GetCoinNum + "\"", after);
        Assert.Contains(Host.Find("TotalManager").GetComponents<AudioSource>(), a => a.Played.Any(p => p.Key.name == "eft_GetCoin"));
        Assert.False(PlayerPrefs.HasKey("Progress_1001"));
    }

    [Fact]
    public void TheFairyComesAfterRewardShowTimeGrantsCoinsLeavesAloneAndGoesOffAtAClear()
    {
        // One second short of RewardShowTime the fairy is still at rest; three seconds later its x
        // has dropped below 450.
        Play.Run("Game", "wait " + (Db.RewardShowTime - 1), Prefs());
        Assert.Equal(new Vector2(450f, -130f), FairyAt());
        Play.More("wait 3");
        Assert.True(FairyAt().x < 450f);
        Assert.Contains("[Ads] reward video shown", Play.More("click Fairy\nwait 1.6"));
        Assert.Equal(Db.GetCoinNum, Db.Coin);
        Assert.Equal(new Vector2(450f, -130f), FairyAt());

        // left alone it crosses in 20 s and the wait starts again
        Play.Run("Game", "wait " + (Db.RewardShowTime + 22), Prefs());
        // A fresh Run restarts the counters; RewardShowTime + 22 s is 20 s of crossing plus about
        // 2 s of the new wait, hence currentRewardTime between 0 and 2.
        Assert.Equal(new Vector2(450f, -130f), FairyAt());
        Assert.InRange(Db.currentRewardTime, 0, 2);
        Assert.Equal(0, Db.Coin);

        // a clear while it flies sends it up and away
        Play.Run("Game", "wait " + (Db.RewardShowTime + 2) + "\n" + Finish + "wait 0.6", Prefs());
        // Finish clears the stage 2 s into the flight; 0.6 s later the fairy is above y -100 with
        // IsAnimationStart off.
        Assert.True(FairyAt().y > -100f);
        Assert.False(Host.Find("Fairy").GetComponent<ShowRewarFairy>().IsAnimationStart);
    }

    [Fact]
    public void NextOrListAfterAClearShowsAnInterstitialOnceShowAdCountHasPassedButNoneWithAdOff()
    {
        // Waiting ShowAdCount + 1 s before clearing puts the count past ShowAdCount, so NextButton
        // shows an interstitial and resets the count to 0.
        string next = Play.Run("Game", "wait " + (Db.ShowAdCount + 1) + "\n" + Finish + "wait 5\nclick NextButton", Prefs());
        Assert.Contains("[Ads] interstitial shown", next);
        Assert.Equal(0, Db.CurrentAdCountTime);
        // 3.1 s later stage 1002 is loaded and the count has restarted, 2 to 3 s in.
        Play.More("wait 3.1");
        Assert.Equal("1002", Db.currentStage);
        Assert.InRange(Db.CurrentAdCountTime, 2, 3);

        // With AdOff set, the same route through ListButton shows neither interstitial nor banner.
        string off = Play.Run("Game", "wait " + (Db.ShowAdCount + 1) + "\n" + Finish + "wait 5\nclick ListButton\nwait 1", Prefs("AdOff int 1"));
        Assert.Contains("clicked ListButton", off);
        Assert.DoesNotContain("interstitial shown", off);
        Assert.DoesNotContain("banner shown", off);
    }

    [Fact]
    public void SignedInAtLaunchEachClearSavesToTheCloudAndLoadFromCloudBringsTheDataBack()
    {
        string start = Play.Run("Game", "wait 3\ncall TotalManager GetNameGPGS", Prefs("Coin int 4", "Progress_1002 string 1;0"));
        Assert.Contains("[PlayGames] signed in as Player", start);
        Assert.Contains("[Ads] banner shown", start);
        Assert.Contains("GetNameGPGS -> Player", start);
        Assert.Equal(96, Gpgs.GetImageGPGS().texture.width);
        Assert.Contains("[PlayGames] saved game GameDB written", Play.More(Finish + "wait 1"));
        TimeSpan played = TimeSpan.MaxValue;
        // The saved game's play time is read back through the Play Games API; played starts at
        // MaxValue, so a callback that never runs fails the range check.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("GameDB", DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, game) => played = game.TotalTimePlayed);
        Assert.InRange(played.TotalSeconds, 3, Time.time);

        // Local data is changed so the load can be seen to replace it.
        Db.Coin = 0;
        PlayerPrefs.DeleteKey("1001");
        PlayerPrefs.SetString("Progress_1002", "0;0");
        bool? loaded = null;
        // Captures the result passed to loadSuccess, apart from what the call prints.
        Gpgs.loadSuccess = ok => loaded = ok;
        Assert.Contains("LoadFromCloud -> True", Play.More("call TotalManager LoadFromCloud"));
        Assert.True(loaded);
        Assert.Equal(4, Db.Coin);
        Assert.True(PlayerPrefs.HasKey("1001"));
        Assert.Equal("1;0", PlayerPrefs.GetString("Progress_1002"));

        string output = Play.More("call TotalManager LogoutGPGS\ncall TotalManager GetNameGPGS\ncall TotalManager LoadFromCloud");
        Assert.Contains("[PlayGames] signed out", output);
        Assert.Contains("GetNameGPGS -> null", output);
        Assert.Contains("LoadFromCloud -> False", output);
        Assert.Null(Gpgs.GetImageGPGS());
    }

    [Fact]
    public void AchievementsLeaderboardNativeAdsAndPurchasesReachTheirServices()
    {
        string output = Play.Run("Game", "wait 1\ncall TotalManager PostAchievement first_clear\ncall TotalManager PostAchievement first_clear\n"
            + "call TotalManager ShowLeaderBoard\ncall TotalManager ShowAchievementPanel\ncall TotalManager BannerOff\n"
            + "call TotalManager LoadNativeAd\ncall TotalManager NativeAdOn\ncall TotalManager NativeAdOff\n"
            + "call TotalManager ItemBuyWithNum 0\ncall TotalManager ItemBuyWithId no_ads\ncall TotalManager RestorePurchases", Prefs());
        // Posting first_clear twice yields only one progress-100 line.
        Assert.Single(output.Split('\n'), l => l.StartsWith("[PlayGames] achievement first_clear progress 100"));
        Assert.Equal(1, PlayerPrefs.GetInt("first_clear"));
        Assert.Contains("[PlayGames] leaderboard shown", output);
        Assert.Contains("[PlayGames] achievements shown", output);
        Assert.Contains("[Ads] banner destroyed", output);
        Assert.Contains("[Ads] native ad loaded", output);
        Assert.Contains("[Ads] native ad shown", output);
        // Splitting on the echoed NativeAdOff command checks that the hide message comes
        // immediately after it.
        Assert.StartsWith("[Ads] native ad hidden", output.Split("> call TotalManager NativeAdOff\n")[1]);
        // Two not-paid lines for no_ads, one from index 0 and one from the id, so index 0 is
        // no_ads.
        Assert.Equal(2, output.Split("[Store] purchase of no_ads not paid").Length - 1);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", output);

        int paid = 0;
        Play.More("");
        Purchaser.GetInstance.ItemBuyWithNum(0, () => paid++);
        Purchaser.GetInstance.ItemBuyWithId("no_ads", () => paid++);
        Assert.Equal(0, paid);
        try
        {
            // While paying, each callback runs once: 1 from the id buy plus 10 from the index buy
            // gives 11 and tells the two apart; finally turns paying off for later tests.
            FakeStore.SetPaying(true);
            Purchaser.GetInstance.ItemBuyWithId("no_ads", () => paid++);
            Purchaser.GetInstance.ItemBuyWithNum(0, () => paid += 10);
            Assert.Equal(11, paid);
        }
        finally
        {
            FakeStore.SetPaying(false);
        }
    }

    // A coin is spent only when there is one; with none the hint asks for a video instead of going below zero.
    [Fact]
    public void ACoinIsSpentOnlyWhenThereIsOne()
    {
        // With 1 coin, one hint leaves 0 coins and the same progress a bought hint leaves.
        Play.Run("Game", "wait 3\nclick HintButton\nwait 2", Prefs("Coin int 1"));
        Assert.Equal(0, Db.Coin);
        Assert.Equal("0,1;1", PlayerPrefs.GetString("Progress_1001"));

        // With no coins the second hint shows a video, and the unchanged progress string shows no
        // hint was used.
        Assert.Contains("[Ads] reward video shown", Play.More("click HintButton\nwait 3"));
        Assert.Equal(Db.GetCoinNum, Db.Coin);
        Assert.Equal("0,1;1", PlayerPrefs.GetString("Progress_1001"));
    }

    // A watched video calls the reward callback only; closed before its end, the cancel callback only; a used-up
    // video is not shown again until it reloads; the fairy's cancel sends it off without coins and restarts its wait.
    [Fact]
    public void TheRewardCallbackTheCancelPathAndTheFairyCancel()
    {
        Play.Run("Game", "wait 3", Prefs());
        int rewarded = 0, cancelled = 0;
        // The counts are (1, 0) after the first direct call and still (1, 0) after the second.
        Gpgs.ShowRewardBasedVideo(() => rewarded++, () => cancelled++);
        Assert.Equal((1, 0), (rewarded, cancelled));
        Gpgs.ShowRewardBasedVideo(() => rewarded++, () => cancelled++);
        Assert.Equal((1, 0), (rewarded, cancelled));

        // After 1.1 s a video is ready again; calling the started and closed handlers with no
        // reward between them moves the counts to (1, 1).
        Play.More("wait 1.1");
        Assert.True(Gpgs.GetRewardVideoReady());
        Gpgs.HandleRewardBasedVideoStarted(null, EventArgs.Empty);
        Gpgs.HandleRewardBasedVideoClosed(null, EventArgs.Empty);
        Assert.Equal((1, 1), (rewarded, cancelled));

        // Setting currentRewardTime to RewardShowTime brings the fairy out; 1.2 s into its flight
        // CancelFunc sends it back, and 2 s later its wait is under 1 s.
        Db.currentRewardTime = Db.RewardShowTime;
        Play.More("wait 1.2\ncall Fairy CancelFunc\nwait 2");
        Assert.Equal(0, Db.Coin);
        Assert.Equal(new Vector2(450f, -130f), FairyAt());
        Assert.InRange(Db.currentRewardTime, 0, 1);
    }

    // Before ShowAdCount seconds no interstitial shows and the count is kept; it stops counting at ShowAdCount.
    [Fact]
    public void TheAdCountIsKeptUntilAnAdShowsAndStopsAtShowAdCount()
    {
        // The waits here total 3 + 1.5 + 5 + 3 = 12.5 s, below ShowAdCount, so no interstitial
        // shows and the count lies between 12 and 14.
        string early = Play.Run("Game", "wait 3\n" + Finish + "wait 5\nclick NextButton\nwait 3", Prefs());
        Assert.DoesNotContain("interstitial shown", early);
        Assert.InRange(Db.CurrentAdCountTime, 12, 14);

        // ShowAdCount + 5 more seconds leaves the count exactly at ShowAdCount; Escape then shows
        // an interstitial and resets it.
        Play.More("wait " + (Db.ShowAdCount + 5));
        Assert.Equal(Db.ShowAdCount, Db.CurrentAdCountTime);
        Assert.Contains("[Ads] interstitial shown", Play.More("key Escape\nwait 1"));
        Assert.Equal(0, Db.CurrentAdCountTime);
    }

    // Coins, cleared stages and progress go into the cloud string and come back, replacing what was local.
    [Fact]
    public void TheCloudStringRoundTripsCoinsClearsAndProgress()
    {
        // Main is launched with no commands only to load these prefs; saved holds 7 coins, the
        // 1002 clear and stage 1003's progress.
        Play.Run("Main", "", Prefs("Coin int 7", "1002 int 1", "Progress_1003 string 2;0"));
        string saved = Db.GameDataToString();

        Db.Coin = 1;
        PlayerPrefs.DeleteKey("1002");
        PlayerPrefs.SetInt("1001", 1);
        PlayerPrefs.SetString("Progress_1003", "0;0");
        PlayerPrefs.SetString("Progress_10001", "1;0");
        // An empty string changes nothing, so coins stay at the local 1.
        Db.StringToGameData("");
        Assert.Equal(1, Db.Coin);

        // Loading saved also removes keys it doesn't hold (1001, Progress_10001), and converting
        // back gives the identical string.
        Db.StringToGameData(saved);
        Assert.Equal(7, Db.Coin);
        Assert.True(PlayerPrefs.HasKey("1002"));
        Assert.False(PlayerPrefs.HasKey("1001"));
        Assert.Equal("2;0", PlayerPrefs.GetString("Progress_1003"));
        Assert.False(PlayerPrefs.HasKey("Progress_10001"));
        Assert.Equal(saved, Db.GameDataToString());
    }
}
