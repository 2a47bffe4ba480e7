// Tests of DataBase's loading of the stage and chapter data, as the game starts it.
using System.Linq;
using UnityEngine;
using Xunit;

public class DataBaseTests
{
    [Fact]
    public void LoadsStagesAsTheEditorWritesThemAndChapterNamesInTheSystemLanguage()
    {
        // An empty script just starts Main, which is expected to load the stage and chapter data.
        Play.Run("Main", "");
        DataBase db = DataBase.GetInstance;

        Assert.Contains("10001", db.StageDataSet.Keys);
        DataBase.StageData stage = db.StageDataSet["1001"];
        Assert.Equal(1001, stage.key);
        Assert.Equal(2, stage.lineDataSet.Length);
        Assert.Equal(new Color(0.9f, 0.1f, 0.1f), stage.lineDataSet[1].lineColor);
        // The z of each loaded position carries the dot's label side.
        Assert.Equal(new Vector3(-20f, 5f, 2f), stage.lineDataSet[0].linePosition[1]);
        Assert.Equal("Caterpillar", stage.NameLanguageSet[0]);
        Assert.Equal(new[] { "bird_1", "bird_2", "bird_3", "bird_2" }, db.StageDataSet["1002"].animationSprSet.Select(s => s.name));
        Assert.Null(db.StageDataSet["1003"].animationSprSet);
        Assert.Equal("Animals", db.ChapterDataSet["1001"].GetCurrentLanguageText());

        // Switching the language after loading changes the returned name, so the text is chosen at
        // call time.
        Application.systemLanguage = SystemLanguage.Korean;
        Assert.Equal("동물", db.ChapterDataSet["1001"].GetCurrentLanguageText());
    }
}
