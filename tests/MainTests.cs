// Tests of the Main scene as the player drives it: menu and tabs, stage lists, opening a stage and coming back, the toggles,
// the no-ads purchase, the overlays; then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using LineArtPlayer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MainTests
{
    /// <summary>
    /// Uses activeInHierarchy, so an inactive parent hides the object too.
    /// </summary>
    private static bool Shown(string name) { return Host.Find(name).activeInHierarchy; }

    private static string TextOf(string name)
    {
        GameObject go = Host.Find(name);
        Text text = go.GetComponent<Text>();
        // The object's own Text wins; otherwise the first child holding one is used.
        foreach (Transform child in go.transform) text = text ?? child.GetComponent<Text>();
        return text.text;
    }

    private static Vector2 At(string name) { return ((RectTransform)Host.Find(name).transform).anchoredPosition; }

    private static string SpriteOf(string name) { return Host.Find(name).GetComponent<Image>().sprite.name; }

    // a prefs file holding "key type value" lines, as the player saves them
    private static string Prefs(params string[] lines)
    {
        // A new file per call, so runs share prefs only when a test passes the same path again.
        string file = Path.Combine(Path.GetTempPath(), "lineart-main-" + Guid.NewGuid().ToString("N") + ".prefs");
        File.WriteAllLines(file, lines.Select(l => l.Replace(' ', '\t')));
        return file;
    }

    // the Main scene as it starts back from a stage (before its first frame)
    private static void BackFromStage(string stage, int chapter, bool clear, string prefs = null)
    {
        // Sets the fields Main reads when it starts, then lets it run for 1.5 s.
        Play.Run("Main", "", prefs);
        DataBase.GetInstance.currentStage = stage;
        DataBase.GetInstance.currentChapter = chapter;
        DataBase.GetInstance.gameClear = clear;
        Play.More("wait 1.5");
    }

    [Fact]
    public void LaunchClosesLoadingSlidesTheMenuInWithTabsInTheSystemLanguageAndKeepsTheTab()
    {
        string prefs = Prefs();
        Play.Run("Main", "wait 0.1", prefs);
        // Loading is still up after 0.1 s and gone by 2 s.
        Assert.True(Shown("Loading"));
        Play.More("wait 2");
        Assert.False(Shown("Loading"));
        Assert.Equal(new Vector2(0f, -250.5f), At("Menu"));
        // With an empty prefs file the tutorial finger is shown.
        Assert.True(Shown("TutorialFinger1"));
        Assert.Equal(new[] { "Animals", "Sea" }, new[] { TextOf("Chapter1001"), TextOf("Chapter1101") });
        Assert.Equal("bgm_List", Host.Find("TotalManager").GetComponent<AudioSource>().clip.name);

        Play.More("click Tab2\nwait 1");
        Assert.False(Shown("List0"));
        Assert.Equal(new[] { "Space", "Shapes" }, new[] { TextOf("Chapter3001"), TextOf("Chapter10001") });

        // A second run on the same prefs, with Korean set before its first frame: the chosen tab
        // comes back, the names follow Korean and the tutorial finger no longer shows.
        Play.Run("Main", "", prefs);
        Application.systemLanguage = SystemLanguage.Korean;
        Play.More("wait 2");
        Assert.True(Shown("List2"));
        Assert.Equal("tab2_on", SpriteOf("Tab2"));
        Assert.Equal("우주", TextOf("Chapter3001"));
        Assert.False(Shown("TutorialFinger1"));
    }

    [Fact]
    public void AChapterListsItsStagesWithProgressNamesRetryAndAnimationPlay()
    {
        // Prefs: 1001 cleared, and 1002 with 2 segments drawn on its one line.
        Play.Run("Main", "wait 1.5\nclick Chapter1001\nwait 1.2", Prefs("FirstStart int 3", "1001 int 1", "Progress_1002 string 2;0"));
        Assert.Equal("Animals", TextOf("ListChapterName"));
        Assert.Equal("Caterpillar", TextOf("NameText#1"));
        Assert.Equal("caterpillar_1", SpriteOf("AnimationImage#1"));
        Assert.True(Shown("RetryButton#1") && Shown("PlayButton#1"));
        // A partly drawn stage hides its name behind "?".
        Assert.Equal("?", TextOf("NameText#2"));
        // 2 of 1002's 4 segments give 0.5; it is the first bar because the cleared 1001 shows
        // none.
        Assert.Equal(0.5f, Host.Find("ProgressFill#1").GetComponent<Image>().fillAmount);
        Assert.Equal("bird", SpriteOf("AnimationImage#2"));

        // Playing the cleared stage's animation steps it to its second frame within 0.15 s and
        // hides its play button.
        Play.More("click PlayButton\nwait 0.15");
        Assert.Equal("caterpillar_2", SpriteOf("AnimationImage#1"));
        Assert.False(Shown("PlayButton#1"));

        Play.More("wait 1\nclick ListBackButton\nwait 1\nclick Tab2\nclick Chapter10001\nwait 1.2");
        // Shapes buttons sit two per row at x -150 and 150, the second row 310 below the first.
        Assert.Equal(new[] { new Vector2(-150f, -140f), new Vector2(150f, -140f), new Vector2(-150f, -450f) },
            Enumerable.Range(1, 3).Select(k => At("StageButtonNoAnimation(Clone)#" + k)));
    }

    [Fact]
    public void AStageOpensTheGameAndBackFromItsClearTheListIsScrolledToItWithTheRatePopupOnce()
    {
        Play.Run("Main", "wait 1.5\nclick Chapter1001\nwait 1.2\nclick StartButton#2\nwait 5", Prefs());
        Assert.Equal("Game", Engine.SceneName);
        Assert.Equal("1002", DataBase.GetInstance.currentStage);

        // The four taps draw the four segments of 1002; after the clear panel, ListButton goes
        // back to Main.
        Play.More("tapat -10 20\nwait 2\ntapat 10 15\nwait 2\ntapat 30 0\nwait 2\ntapat 0 -20\nwait 6\nclick ListButton\nwait 3");
        Assert.Equal("Main", Engine.SceneName);
        Assert.False(Shown("Menu"));
        Assert.Equal("Animals", TextOf("ListChapterName"));
        Assert.Equal("Bird", TextOf("NameText#2"));
        // The list comes back open on the chapter, scrolled, with the cleared stage's name now
        // shown.
        Assert.Equal(310f, At("StageScroll").y);
        // The rate popup appears after a clear while RatePopupOn is not set.
        Assert.True(Shown("RatePopup"));

        string output = Play.More("click RateButton\nwait 1.2");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.alnodex.lineart", output);
        Assert.False(Shown("RatePopup"));
        // The flag keeps the popup from showing on later returns.
        Assert.Equal(1, PlayerPrefs.GetInt("RatePopupOn"));
    }

    [Fact]
    public void SoundAndMusicTogglesFlipTheirSpritesKeepTheirModesAndSetTheVolumes()
    {
        // With no prefs both start on; one click each turns them off.
        Play.Run("Main", "wait 1.5\nclick SoundButton\nclick BgmButton");
        AudioSource[] sources = Host.Find("TotalManager").GetComponents<AudioSource>();
        Assert.Equal(new[] { "sound_off", "bgm_off" }, new[] { SpriteOf("SoundButton"), SpriteOf("BgmButton") });
        // A stored mode of 1 means off.
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("SoundMode"), PlayerPrefs.GetInt("BgmMode") });
        Assert.Equal(new[] { 0f, 0f }, sources.Select(s => s.volume));

        Play.More("click SoundButton");
        Assert.Equal("sound_on", SpriteOf("SoundButton"));
        // Music is still off, so the first source is the music one and the second carries the
        // sounds.
        Assert.Equal(new[] { 0f, 1f }, sources.Select(s => s.volume));
    }

    [Fact]
    public void NoAdsChangesNothingUnpaidAndWhenPaidTurnsAdsOffAndHidesTheButtonForGood()
    {
        string prefs = Prefs();
        // The store does not pay, so nothing is saved and the button stays.
        string output = Play.Run("Main", "wait 1.5\nclick NoAdsButton\nwait 6", prefs);
        Assert.Contains("[Store] purchase of no_ads not paid", output);
        Assert.True(Shown("NoAdsButton"));
        Assert.False(PlayerPrefs.HasKey("AdOff"));

        FakeStore.SetPaying(true);
        output = Play.More("click NoAdsButton\nwait 1.5");
        Assert.Contains("[Ads] banner destroyed", output);
        Assert.Equal(1, PlayerPrefs.GetInt("AdOff"));
        Assert.False(Shown("NoAdsButton"));

        // A new run on the same prefs reads AdOff and keeps the button hidden.
        Play.Run("Main", "wait 1.5", prefs);
        Assert.False(Shown("NoAdsButton"));
    }

    [Fact]
    public void IntroAnimationsCycleTitleLettersBounceBadgeShowsOnceBackgroundFollowsAndFpsIsKept()
    {
        string prefs = Prefs("FirstStart int 3");
        Play.Run("Main", "wait 2", prefs);
        Assert.True(Shown("NewPuzzleBadge"));
        Assert.Equal("2", TextOf("NewPuzzleNum"));
        // The fps readout is drawn as a GUI label.
        Assert.Contains("fps", GUI.LastLabel);
        ((RectTransform)Host.Find("Contents").transform).anchoredPosition = new Vector2(0f, 200f);
        Play.More("click NewPuzzleBadge\nwait 3.3");
        Assert.Equal(170f, At("BackGround").y);
        Assert.Equal(Vector3.zero, Host.Find("NewPuzzleBadge").transform.localScale);
        Assert.True(At("TitleL").y > 0f);

        // One of the three is expected shown at a time; they turn over after 6, 16 and 9 more
        // seconds, back to the first.
        string[] names = { "EasyDrawAnimation", "NormalDrawAnimation", "HardDrawAnimation" };
        Func<string> playing = () => string.Join(",", names.Where(Shown));
        Assert.Equal("EasyDrawAnimation", playing());
        Play.More("wait 6");
        Assert.Equal("NormalDrawAnimation", playing());
        Play.More("wait 16");
        Assert.Equal("HardDrawAnimation", playing());
        Play.More("wait 9");
        Assert.Equal("EasyDrawAnimation", playing());

        // The badge was shown once, so the next run on these prefs keeps it hidden.
        Play.Run("Main", "wait 2", prefs);
        Assert.False(Shown("NewPuzzleBadge"));
    }

    [Fact]
    public void StartOpensTheMenuOrBackFromAStageThatChaptersListAndEscapeGoesPopupThenListThenNothing()
    {
        // Escape at the menu leaves the menu shown and the upper menu closed.
        Play.Run("Main", "wait 1.5\nkey Escape\nwait 1");
        Assert.True(Shown("Menu"));
        Assert.False(Shown("UpMenu"));

        // Back from cleared 10002 with the rate flag set, the Shapes list opens directly and no
        // popup shows.
        BackFromStage("10002", 10001, true, Prefs("RatePopupOn int 1"));
        Assert.False(Shown("Menu") || Shown("RatePopup"));
        Assert.Equal("Shapes", TextOf("ListChapterName"));

        // Without the flag the popup shows and gameClear is reset to false; each Escape then steps
        // back, popup first, then list to menu.
        BackFromStage("1101", 1101, true);
        Assert.True(Shown("RatePopup"));
        Assert.False(DataBase.GetInstance.gameClear);
        Play.More("key Escape\nwait 1.2");
        Assert.False(Shown("RatePopup"));
        Assert.True(Shown("UpMenu"));
        Play.More("key Escape\nwait 1.2");
        Assert.True(Shown("Menu"));
        Assert.False(Shown("UpMenu"));
    }

    [Fact]
    public void ProgressShowsQuestionMarkBarOrNameByItsFraction()
    {
        // 1001: cleared; 1002: 1 of 4 segments; 1003: all 5 segments drawn but not marked cleared
        Play.Run("Main", "wait 1.5\nclick Chapter1001\nwait 1.2", Prefs("1001 int 1", "Progress_1002 string 1;0", "Progress_1003 string 4;0"));
        // The fully drawn but uncleared 1003 shows its name; the partly drawn 1002 shows "?".
        Assert.Equal(new[] { "Caterpillar", "?", "House" }, Enumerable.Range(1, 3).Select(k => TextOf("NameText#" + k)));
        Assert.Equal(0.25f, Host.Find("ProgressFill#1").GetComponent<Image>().fillAmount);
        // Only the partly drawn stage shows its progress bar; ProgressBar is looked for among each
        // button's direct children.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(1, 3).Select(k => Host.Find("StageButton(Clone)#" + k).transform.Cast<Transform>().First(t => t.name == "ProgressBar").gameObject.activeSelf));
    }
}
