// Tests of the Game scene as the player drives it: a stage from its first dot to its clear, progress kept, camera
// gestures; then the rules they rest on (next stage choice, progress fraction, which line is selected).
using System.IO;
using LineArtPlayer;
using UnityEngine;
using Xunit;

public class GameTests
{
    // stage 1001: green line (-40,-10) (-20,5) (0,-5) (20,5) (40,-10); red line (45,20) (55,30) (58,15) (48,10)
    private const string FinishRed = "tapat 55 30\ntapat 58 15\ntapat 48 10\nwait 1.5\n";
    private const string FinishGreen = "tapat -20 5\ntapat 0 -5\ntapat 20 5\ntapat 40 -10\n";

    // a prefs file as an earlier run left it (tutorial seen): "key int value" lines
    private static string Prefs(params string[] ints)
    {
        // Tabs replace the spaces of each "key int value" entry, and FirstStart 3 is added, the
        // value a fresh run is seen to leave.
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, System.Array.ConvertAll(ints, s => s.Replace(' ', '\t')));
        File.AppendAllText(file, "FirstStart\tint\t3\n");
        return file;
    }

    /// <summary>
    /// Prefs holding only the tutorial flag: no stage cleared and no progress kept.
    /// </summary>
    private static string Later() { return Prefs(); }

    /// <summary>
    /// Built in the same form as the camera line of the show output, so the two compare as text.
    /// </summary>
    private static string CameraText() { return "camera " + UnityEngine.Camera.main.transform.position + " ortho " + UnityEngine.Camera.main.orthographicSize; }

    [Fact]
    public void FreshStartShowsTheDotsAndTheTutorialLaterStartsZoomToTheCurrentDot()
    {
        // With no prefs file, the tutorial finger and the camera wait on (55,30), the red line's
        // second dot.
        string first = Play.Run("Game", "wait 4\nshow");
        Assert.Contains("DrawLineBtn(Clone) at (-20, 5, 0)", first);
        Assert.Contains("sprite dot colour RGBA(0.2, 0.6, 0.2, 1)", first);
        Assert.Contains("sprite dot colour RGBA(0.9, 0.1, 0.1, 1)", first);
        Assert.Contains("OutLineText at (40.16, -10, 0) text \"5\"", first);
        Assert.Contains("TutorialFinger(Clone) at (55, 30, -1)", first);
        Assert.Contains("camera (55, 30, -10) ortho 9.6", first);
        Assert.Equal(3, PlayerPrefs.GetInt("FirstStart"));

        string later = Play.Run("Game", "wait 3\nshow", Later());
        Assert.DoesNotContain("TutorialFinger", later);
        Assert.Contains("camera (45, 20, -10) ortho 9.6", later);
    }

    [Fact]
    public void OnlyTheNextDotDrawsAndAFinishedLineHandsOverWithTheCamera()
    {
        // (58,15) skips a dot and (45,20) is the current dot itself, so neither draws a segment.
        string wrong = Play.Run("Game", "wait 3\ntapat 58 15\ntapat 45 20\nwait 0.5\nshow Lines", Later());
        Assert.Contains("segments 0\n", wrong.Replace("\r", ""));
        Assert.DoesNotContain("segments 1", wrong);

        string right = Play.More("tapat 55 30\nwait 0.5\nshow Lines");
        Assert.Contains("segments 1 [(45, 20)-(55, 30) RGBA(0.9, 0.1, 0.1, 1)]", right);

        // Once red is done the camera moves to green's first dot.
        string handed = Play.More("tapat 58 15\ntapat 48 10\nwait 1.5\nshow MainCamera");
        Assert.Contains("camera (-40, -10, -10) ortho 9.6", handed);
    }

    [Fact]
    public void TheLastSegmentClearsTheStageAndNextOpensTheNextStage()
    {
        string prefs = Later();
        // Red's 3 and green's 4 segments draw the whole stage; the clear effect stands at the last
        // dot, and the Next button starts at scale zero and can't be pressed.
        string clear = Play.Run("Game", "wait 3\n" + FinishRed + FinishGreen + "wait 0.5\nshow", prefs);
        Assert.Contains("GameClearEffect(Clone) at (40, -10, -2)", clear);
        Assert.Contains("NextButton at (0, 0) scale (0, 0, 0) sprite none not pressable", clear);
        Assert.True(PlayerPrefs.HasKey("1001"));
        // Clearing drops the stage's progress entry.
        Assert.False(PlayerPrefs.HasKey("Progress_1001"));

        string panel = Play.More("wait 8\nshow Canvas\nshow ClearAnimation");
        Assert.Contains("NextButton at (0, 0) sprite none pressable", panel);
        Assert.Contains("ListButton at (0, 0) sprite none pressable", panel);
        Assert.Contains("ReplayButton at (0, 0) sprite none pressable", panel);
        Assert.Contains("sprite caterpillar_4", panel);

        // Next opens 1002, whose first segment runs from (-30,0) to the tapped (-10,20).
        Play.More("click NextButton\nwait 3\ntapat -10 20\nwait 0.5");
        Assert.Equal("1002", DataBase.GetInstance.currentStage);
        Assert.Equal("bird", Host.Find("Background").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Contains("[(-30, 0)-(-10, 20)", Play.More("show Lines"));

        Play.Run("Game", "wait 3\n" + FinishRed + FinishGreen + "wait 8\nclick ListButton\nwait 1", Later());
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void LeavingMidwayKeepsTheDrawnLinesAndTheSelectedLine()
    {
        string prefs = Later();
        // Two red segments and one green are drawn before leaving with Escape.
        Play.Run("Game", "wait 3\ntapat 55 30\ntapat 58 15\ntapat -20 5\nwait 0.5\nkey Escape\nwait 1", prefs);
        Assert.Equal("Main", Engine.SceneName);

        // A return within the same run and a fresh run on the same prefs must both restore the
        // lines, and the camera at green's current dot, green being the line selected last.
        foreach (string again in new[] { Play.More("scene Game\nwait 3\nshow Lines"), Play.Run("Game", "wait 3\nshow Lines", prefs) })
        {
            Assert.Contains("segments 1 [(-40, -10)-(-20, 5)", again);
            Assert.Contains("segments 2 [(45, 20)-(55, 30) RGBA(0.9, 0.1, 0.1, 1)] [(55, 30)-(58, 15)", again);
            Assert.Contains("camera (-20, 5, -10) ortho 9.6", again);
        }
    }

    [Fact]
    public void DragPansWithInertiaPinchZoomsAndTheCurrentPositionButtonComesBack()
    {
        // Dragging left from the camera at x 45 pans past 50, and inertia carries it more than one
        // unit further within a second.
        Play.Run("Game", "wait 3\ndrag 640 360 340 360", Later());
        float dragged = UnityEngine.Camera.main.transform.position.x;
        Assert.True(dragged > 50f);
        Play.More("wait 1");
        Assert.True(UnityEngine.Camera.main.transform.position.x > dragged + 1f);

        // Two upward drags stop the camera at y 40; the pinch of 0.5 zooms out from 9.6 to between
        // 15 and 20.
        Play.More("drag 640 720 640 0\ndrag 640 720 640 0\nwait 2\npinch 640 360 0.5");
        Assert.Equal(40f, UnityEngine.Camera.main.transform.position.y);
        Assert.InRange(UnityEngine.Camera.main.orthographicSize, 15f, 20f);

        // Two more pinches stop at size 150, where a tap on the right dot draws nothing.
        string far = Play.More("pinch 640 360 0.1\npinch 640 360 0.1\ntapat 55 30\nwait 0.5\nshow Lines");
        Assert.Contains("ortho 150", far);
        Assert.DoesNotContain("segments 1", far);

        // The button brings the camera back to the current dot at (45,20); after the pinch the
        // size is 9.6 again and taps draw.
        Play.More("click CurrentPositionButton\nwait 1\npinch 640 360 5");
        Assert.Equal("camera (45, 20, -10) ortho 9.6", CameraText());
        Assert.Contains("segments 1", Play.More("tapat 55 30\nwait 0.5\nshow Lines"));
    }

    // Next: the next uncleared key of the chapter, else the first uncleared one before it, else the list.
    [Theory]
    [InlineData("1001", "1002", "1003", "Game")]
    [InlineData("1003", "1002", "1001", "Game")]
    [InlineData("1003", "1001 1002", "1003", "Main")]
    public void NextStageSkipsClearedStagesWrapsToAnEarlierOneOrGoesToTheList(string current, string cleared, string next, string scene)
    {
        // Each cleared key becomes a "key int 1" prefs line.
        string[] prefs = System.Array.ConvertAll(cleared.Split(' '), k => k + " int 1");
        Play.Run("Game", "wait 3", Prefs(prefs));
        // currentStage is set after the scene has started, so NextStageOpen starts from this key.
        DataBase.GetInstance.currentStage = current;
        Play.More("call GameManager NextStageOpen\nwait 1");
        Assert.Equal(next, DataBase.GetInstance.currentStage);
        Assert.Equal(scene, Engine.SceneName);
    }

    [Fact]
    public void ProgressIsTheDrawnFractionOfAllSegmentsAndOneWhenCleared()
    {
        // The three taps draw three of the stage's seven segments.
        Play.Run("Game", "wait 3\ntapat 55 30\ntapat 58 15\ntapat -20 5\nwait 0.5", Later());
        Assert.Equal(3f / 7f, DataBase.GetInstance.GetStageProgress("1001"), 4);
        Assert.Equal(0f, DataBase.GetInstance.GetStageProgress("1002"));
        Play.More("tapat 48 10\nwait 1.5\ntapat 0 -5\ntapat 20 5\ntapat 40 -10\nwait 0.5");
        Assert.Equal(1f, DataBase.GetInstance.GetStageProgress("1001"));
    }

    [Fact]
    public void TheTappedLineIsSelectedAndAFinishedLineHandsOverToTheUnfinishedOne()
    {
        Play.Run("Game", "wait 3\ntapat -20 5", Later());
        Assert.Equal("1,0;0", PlayerPrefs.GetString("Progress_1001"));
        Play.More("tapat 55 30");
        Assert.Equal("1,1;1", PlayerPrefs.GetString("Progress_1001"));
        Play.More("tapat 58 15\ntapat 48 10\nwait 1.5");
        // With red's three segments done, the selection passes to green, the unfinished line, and
        // the camera goes with it.
        Assert.Equal("1,3;0", PlayerPrefs.GetString("Progress_1001"));
        Assert.Equal("camera (-20, 5, -10) ortho 9.6", CameraText());
    }
}
