// Tests of the Admin scene (the stage editor) as the player drives it: dots, lines, save and load, animation test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using LineArtPlayer;
using UnityEngine;
using Xunit;

public class AdminTests
{
    /// <summary>
    /// Looks the manager up again on every access, so after each Play.Run the property reaches the
    /// editor of the scene just started rather than an earlier one.
    /// </summary>
    private static AdminManager Admin { get { return Host.Find("AdminManager").GetComponent<AdminManager>(); } }

    /// <summary>
    /// Reads the editor's lineManagerSet member by name through Kit.Get; index 0 is the line the
    /// editor starts with, and later indexes follow creation order.
    /// </summary>
    private static List<LineManager> Lines { get { return (List<LineManager>)Kit.Get(Admin, "lineManagerSet"); } }

    // each dot of a line in order: "x,y#number side"
    private static string Dots(LineManager line)
    {
        // Positions are rounded to whole units so small float offsets don't break the string
        // comparison; each entry joins the dot's myText label with its textPosition side, e.g.
        // "-40,-10#1 Left".
        return string.Join(" ", line.DrawBtnSet.Select(b => Math.Round(b.transform.position.x) + "," + Math.Round(b.transform.position.y)
            + "#" + ((TextMesh)Kit.Get(b, "myText")).text + " " + Kit.Get(b, "textPosition")));
    }

    /// <summary>
    /// Reads stageinfo.xml from the given data folder, so each call sees what the editor last saved
    /// there, and returns the stage elements under the stageinfo root in file order.
    /// </summary>
    private static XmlElement[] Stages(string data)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(data, "Resources", "Xml", "stageInfo.xml"));
        return doc["stageinfo"].GetElementsByTagName("stage").Cast<XmlElement>().ToArray();
    }

    [Fact]
    public void TapsAddAndInsertDotsAltTapDeletesKeysSetLabelSidesAndBadNumbersAreRefused()
    {
        // Three taps make dots 1 to 3; with NumberInput 1 the tap at (-30,10) goes in after dot 1,
        // and the Alt tap removes (-20,5) again. NumberInput 4 and 0 both lie outside the three
        // remaining dots, so each check is expected to be refused.
        string output = Play.Run("Admin", "wait 0.1\ntapat -40 -10\ntapat -20 5\ntapat 0 -5\ntype NumberInput 1\ntapat -30 10\n"
            + "hold LeftAlt\ntapat -20 5\nrelease LeftAlt\nkey W\ntype NumberInput 1\nclick LeftButton\n"
            + "type NumberInput 4\nclick NumberCheckButton\ntype NumberInput 0\nclick NumberCheckButton", data: Play.CopyData());

        // The inserted dot stays number 2 and (0,-5) is renumbered to 3 after the deletion; W left
        // dot 3 labelled Up, and LeftButton with NumberInput 1 turned dot 1 Left.
        Assert.Equal("-40,-10#1 Left -30,10#2 Right 0,-5#3 Up", Dots(Lines[0]));
        // Three dots joined in order give two segments.
        Assert.Equal(2, Host.Find("LineRenderer(Clone)").GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>().Segments.Count);
        // Splitting on the marker yields one more piece than it has matches, so this counts
        // exactly two refusals.
        Assert.Equal(2, output.Split("Error: ").Length - 1);
        Assert.Equal("", Host.Find("NumberInput").GetComponent<UnityEngine.UI.InputField>().text);
    }

    [Fact]
    public void LinesAreAddedSelectedRemovedAndRecolouredAndTheBoardZoomsAndPans()
    {
        Play.Run("Admin", "wait 0.1\ntapat -40 -10\nclick NewLineButton\ntapat 40 20\ntapat 50 30\nclick NewLineButton\n"
            + "type LineColorInput#2 3366CC\nclick ColorLineButton#2\ntype LineColorInput#1 nothex\nclick ColorLineButton#1\n"
            + "click SelectLineButton#1\ntapat -20 5\nclick RemoveLineButton#3\nwait 0.1", data: Play.CopyData());

        Assert.Equal(2, Lines.Count);
        Assert.Equal("-40,-10#1 Right -20,5#2 Right", Dots(Lines[0]));
        Assert.Equal(Color.black, Lines[0].LineColor);
        // 3366CC read as the bytes 51, 102 and 204, each over 255, gives 0.2, 0.4 and 0.8.
        Assert.Equal(new Color(0.2f, 0.4f, 0.8f), Lines[1].LineColor);
        Assert.Equal("2", Host.Find("DotCount#1").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new Color(0.2f, 0.4f, 0.8f), Host.Find("LineColor#2").GetComponent<UnityEngine.UI.Image>().color);
        // The settings panel of the removed line is gone, so the lookup throws.
        Assert.Throws<ArgumentException>(() => Host.Find("LineSetting(Clone)#3"));

        // After the first removal one line is left, and Assert.Single expects it to survive the
        // second removal too. Dragging from x 640 to 340 moves the view towards positive x.
        Play.More("click RemoveLineButton#2\nwait 0.1\nclick RemoveLineButton#1\nwait 0.1\npinch 640 360 2\ndrag 640 360 340 360");
        Assert.Single(Lines);
        Camera camera = Camera.main;
        Assert.InRange(camera.orthographicSize, 4.8f, 60f);
        Assert.True(camera.transform.position.x > 20f);
        Assert.True(Lines[0].DrawBtnSet[0].transform.localScale.x > 1.4f);
        Assert.Equal(2, Lines[0].DrawBtnSet.Count);
    }

    [Fact]
    public void SavedStageLoadsBackAndPlaysToItsClearInTheGame()
    {
        // One data copy is shared by the saving run, the loading run and the game run, so each
        // reads the file the previous one wrote.
        string data = Play.CopyData();
        Play.Run("Admin", "wait 0.1\ntapat -20 -10\ntapat 0 10\nkey A\ntapat 20 -10\nclick NewLineButton\ntype LineColorInput#2 3366CC\n"
            + "click ColorLineButton#2\ntapat 30 20\nkey W\ntapat 40 30\ntype KeyInput 1001\ntype FrameInput 3\ntype OrderInput 0,1,2\n"
            + "type StartInput 1\ntype DirInput 1\ntype NameEn Roof\ntype NameKr 지붕\ntype NameJa 屋根\ntype NameDe Dach\ntype NameFr Toit\n"
            + "type NameEs Techo\ntype NameRu Крыша\nclick SaveButton", data: data);
        XmlElement saved = Stages(data).Single(s => s.GetAttribute("key") == "1001");
        // dotNumber counts the dots of both lines, 3 + 2 = 5, and lineSize the two lines.
        Assert.Equal("house 5 2 3", saved.GetAttribute("imagename") + " " + saved.GetAttribute("dotNumber") + " " + saved.GetAttribute("lineSize") + " " + saved.GetAttribute("frame"));

        // A fresh Admin run on the same data starts the editor over, so what follows comes only
        // from the load.
        Play.Run("Admin", "wait 0.1\ntype KeyInput 1001\nclick LoadButton\nwait 0.1", data: data);
        Assert.Equal("-20,-10#1 Right 0,10#2 Left 20,-10#3 Right", Dots(Lines[0]));
        Assert.Equal("30,20#1 Up 40,30#2 Right", Dots(Lines[1]));
        Assert.Equal(new Color(0.2f, 0.4f, 0.8f), Lines[1].LineColor);
        string[] fields = { "FrameInput", "OrderInput", "StartInput", "DirInput", "NameEn", "NameKr", "NameRu" };
        Assert.Equal("3|0,1,2|1|1|Roof|지붕|Крыша", string.Join("|", fields.Select(f => Host.Find(f).GetComponent<UnityEngine.UI.InputField>().text)));
        // Two loaded lines leave two settings panels, so the load replaces the starting line
        // rather than adding to it.
        Assert.Equal(2, Engine.Objects.Count(go => go.name == "LineSetting(Clone)"));

        // a key that is not there leaves one new line to draw on
        Play.More("type KeyInput 9999\nclick LoadButton\nwait 0.1\ntapat 10 10");
        Assert.Equal("10,10#1 Right", Dots(Lines.Single()));

        string taps = "tapat 40 30\nwait 3\ntapat 0 10\nwait 3\ntapat 20 -10\nwait 3\n";
        Play.Run("Game", "wait 6\n" + taps + taps + "wait 3", data: data);
        Assert.True(PlayerPrefs.HasKey("1001"));
        Assert.Equal("Roof", DataBase.GetInstance.StageDataSet["1001"].NameLanguageSet[0]);
    }

    [Fact]
    public void AnimationTestPlaysTheFramesInOrderAndSaysWhatIsWrong()
    {
        // Stage 1002 is loaded so its saved frames and order fill the animation fields before the
        // test is started.
        Play.Run("Admin", "wait 0.1\ntype KeyInput 1002\nclick LoadButton\ntype DirInput 1\nclick AnimationTestButton", data: Play.CopyData());
        SpriteRenderer clear = Host.Find("ClearAnimation").GetComponent<SpriteRenderer>();
        // The sprite is sampled at the start and after each 0.1 s step, giving the frame order
        // stored for 1002.
        List<string> frames = new List<string> { clear.sprite.name };
        for (int i = 0; i < 3; i++)
        {
            Play.More("wait 0.1");
            frames.Add(clear.sprite.name);
        }
        Assert.Equal(new[] { "bird_1", "bird_2", "bird_3", "bird_2" }, frames);
        // The picture stays hidden while the animation plays and comes back once it ends.
        Assert.Equal(0f, Host.Find("Picture").GetComponent<SpriteRenderer>().color.a);
        Play.More("wait 0.2");
        Assert.Equal(190f, clear.transform.localPosition.x, 2);
        Play.More("wait 0.3");
        Assert.False(clear.gameObject.activeSelf);
        Assert.Equal(1f, Host.Find("Picture").GetComponent<SpriteRenderer>().color.a);

        // Three bad inputs in turn: an empty start field, a frame field that is not a number, and
        // a frame count of 0; each is expected to print its own Korean message.
        string output = Play.More("type StartInput\nclick AnimationTestButton\ntype StartInput 0\ntype FrameInput x\nclick AnimationTestButton\nwait 1\n"
            + "type FrameInput 0\nclick AnimationTestButton");
        Assert.Contains("AnimationStar에 대한 정보가 없거나 잘못되었습니다.", output);
        Assert.Contains("Error: 프레임 정보가 잘못되었습니다.", output);
        Assert.Contains("프레임이 0입니다.", output);
    }

    [Fact]
    public void InsertedDotsRenumberTheLineAndLaterDotsStillAppendInOrder()
    {
        // Dots 1 to 3 go down; NumberInput 3 puts (20,0) after dot 3 and NumberInput 1 puts
        // (-30,10) after dot 1. The tap at (40,0) still goes to the end as 6, the Alt tap removes
        // (-40,0) so every dot shifts down one, and (60,0) ends up as 6.
        Play.Run("Admin", "wait 0.1\ntapat -40 0\ntapat -20 0\ntapat 0 0\ntype NumberInput 3\ntapat 20 0\ntype NumberInput 1\ntapat -30 10\n"
            + "tapat 40 0\nhold LeftAlt\ntapat -40 0\nrelease LeftAlt\ntapat 60 0", data: Play.CopyData());

        Assert.Equal("-30,10#1 Right -20,0#2 Right 0,0#3 Right 20,0#4 Right 40,0#5 Right 60,0#6 Right", Dots(Lines[0]));
        // The renderer follows the renumbered dots, so its first segment now starts at the new dot
        // 1.
        Assert.Equal(new Vector3(-30f, 10f, 0f), Host.Find("LineRenderer(Clone)").GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>().Segments[0].Start);
    }

    [Fact]
    public void SaveReplacesTheSameKeyOnlyAndFixesTheAnimationFieldsFrom10001()
    {
        string data = Play.CopyData();
        // All three saves below use keys already in the file, so the total must not change.
        int count = Stages(data).Length;
        // Key 1003 is saved twice under different names, then key 10002 with order 1,0, start 1
        // and direction 3; FrameInput 2 carries over into that last save.
        Play.Run("Admin", "wait 0.1\ntapat 0 0\ntype KeyInput 1003\ntype NameEn First\nclick SaveButton\ntype NameEn Second\ntype FrameInput 2\n"
            + "click SaveButton\ntype KeyInput 10002\ntype OrderInput 1,0\ntype StartInput 1\ntype DirInput 3\nclick SaveButton", data: data);

        XmlElement[] stages = Stages(data);
        Assert.Equal(count, stages.Length);
        Assert.Equal("Second", stages.Single(s => s.GetAttribute("key") == "1003").GetAttribute("name_en"));
        // The neighbouring key 1002 keeps its name, so only the matching stage is replaced.
        Assert.Equal("Bird", stages.Single(s => s.GetAttribute("key") == "1002").GetAttribute("name_en"));
        XmlElement shape = stages.Single(s => s.GetAttribute("key") == "10002");
        // For key 10002 the typed order, start and direction are not kept: they are saved as 0 and
        // the frame as 1.
        Assert.Equal("0 0 0 1", string.Join(" ", new[] { "animationOrder", "animationStart", "animationDir", "frame" }.Select(shape.GetAttribute)));
    }

    [Fact]
    public void SavedLineStringIsReadBackByDataBaseAsTheEditorHoldsIt()
    {
        string data = Play.CopyData();
        Play.Run("Admin", "wait 0.1\ntap 700 400\nkey S\ntap 650.5 300.25\ntype LineColorInput 3366CC\nclick ColorLineButton\nclick NewLineButton\n"
            + "tapat 10 10\nkey A\ntype KeyInput 1010\nclick SaveButton", data: data);

        XmlElement saved = Stages(data).Single(s => s.GetAttribute("key") == "1010");
        Assert.Equal(Lines[0].GetAllLineInfo(), saved.GetAttribute("line0"));
        // Reloads the file so DataBase parses what the editor just wrote.
        DataBase.GetInstance.StageDataFileLoad();
        DataBase.LineData[] read = DataBase.GetInstance.StageDataSet["1010"].lineDataSet;
        Assert.Equal(2, read.Length);
        for (int i = 0; i < read.Length; i++)
        {
            Assert.Equal(Lines[i].LineColor, read[i].lineColor);
            // DataBase's z holds the dot's textPosition as a number, so each read position is the
            // local x and y plus that side.
            Assert.Equal(Lines[i].DrawBtnSet.Select(b => new Vector3(b.transform.localPosition.x, b.transform.localPosition.y, (int)Kit.Get(b, "textPosition"))), read[i].linePosition);
        }
        Assert.Equal(3f, read[0].linePosition[0].z);
        Assert.Equal(1f, read[1].linePosition[0].z);
        Assert.Equal(new Color(0.2f, 0.4f, 0.8f), read[0].lineColor);
    }
}
