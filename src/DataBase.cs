/*
 * Loads stage and chapter data from XML text assets under Resources when the live singleton
 * instance wakes, then starts the GPGSMng sign-in and ad loading in Start. Play progress lives in
 * PlayerPrefs under two kinds of key per stage: a "Progress_"-prefixed string of per-line counts
 * plus a selected key, and the bare stage key as a clear mark. GetStageProgress combines both with
 * the line counts read from the XML. GameDataToString and StringToGameData turn those same entries
 * into newline-separated text and back, and loading replaces the local entries of every stage
 * known from the XML.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// 스테이지/챕터 데이터와 저장 정보를 씬 사이에서 들고 있는 매니저 (TotalManager 오브젝트에 부착)
/// </summary>
public class DataBase : Singleton<DataBase>
{
    public enum Scene { Main, Game }
    /// <summary>
    /// CurrentLevel reads PlayerPrefs.GetInt, which gives 0 for a missing key, so before anything
    /// is saved the level reads as Easy, not None.
    /// </summary>
    public enum Level { None = -1, Easy, Normal, Hard }                       // 0, 1, 2 = 메인 화면의 세 탭
    public enum Language { en, kr, ja, de, fr, es, ru }                       // NameLanguageSet 순서

    public class LineData
    {
        public Color lineColor;
        public Vector3[] linePosition;                                          // x, y, z = 번호 위치(TEXTPOSITION)
    }

    public class StageData
    {
        public int key;
        public string imageName;
        public int dotNumber;
        public LineData[] lineDataSet;
        public string[] NameLanguageSet = new string[7];
        public Sprite[] animationSprSet;                                        // 프레임이 없으면 null
        public int animationDir;
        public int animationStartNum;
    }

    public class ChapterData
    {
        public string[] NameLanguageSet = new string[7];

        public string GetCurrentLanguageText()
        {
            // Unlisted system languages map to en. A name attribute missing from the XML yields an
            // empty string here, with no fallback to English.
            return NameLanguageSet[(int)DataBase.GetInstance.SystemLanguage];
        }
    }

    /// <summary>
    /// ReadNames fills NameLanguageSet in this order and GetCurrentLanguageText indexes it by
    /// (int)Language, so this array and the Language enum must stay in the same order.
    /// </summary>
    static readonly string[] languageNames = { "en", "kr", "ja", "de", "fr", "es", "ru" };

    public Dictionary<string, StageData> StageDataSet { get; private set; } = new Dictionary<string, StageData>();
    public Dictionary<string, ChapterData> ChapterDataSet { get; private set; } = new Dictionary<string, ChapterData>();

    /// <summary>
    /// Holds a key string in the same form as the XML "key" attribute, which is also the key of
    /// StageDataSet and of the progress entries in PlayerPrefs.
    /// </summary>
    public string currentStage = string.Empty;
    public int currentChapter;
    public ChapterData CurrentChapterData { get; set; }
    public Scene curScene;
    public Scene CurScene { get { return curScene; } set { curScene = value; } }
    public bool gameClear;
    public int GameCount { get; set; }
    public bool isTestMode;

    public System.Action popupOffDelegate;                                      // 팝업이 열려 있을 때 뒤로가기
    public System.Action backButtonDelegate;                                    // 현재 화면의 뒤로가기

    // 광고, 요정 타이머 (실행할 때마다 0부터)
    public int GetCoinNum { get { return 3; } }
    public int CurrentAdCountTime { get; set; }
    public int ShowAdCount { get { return 60; } }
    public int currentRewardTime;
    public int RewardShowTime { get { return 60; } }

    public Level CurrentLevel
    {
        get { return (Level)PlayerPrefs.GetInt("CurrentLevel"); }
        set { PlayerPrefs.SetInt("CurrentLevel", (int)value); }
    }

    public int Coin
    {
        get { return PlayerPrefs.GetInt("Coin"); }
        set { PlayerPrefs.SetInt("Coin", value); }
    }

    public Language SystemLanguage
    {
        get
        {
            // Only these six languages are matched; any other value of Application.systemLanguage,
            // including English, falls to the default.
            switch (Application.systemLanguage)
            {
                case UnityEngine.SystemLanguage.Korean: return Language.kr;
                case UnityEngine.SystemLanguage.Japanese: return Language.ja;
                case UnityEngine.SystemLanguage.German: return Language.de;
                case UnityEngine.SystemLanguage.French: return Language.fr;
                case UnityEngine.SystemLanguage.Spanish: return Language.es;
                case UnityEngine.SystemLanguage.Russian: return Language.ru;
                default: return Language.en;
            }
        }
    }

    void Awake()
    {
        // 씬마다 있는 복사본은 스스로 지워지므로 살아있는 인스턴스만 로드
        if (GetInstance != this) return;
        StageDataFileLoad();
        ChapterDataFileLoad();
    }

    void Start()
    {
        // Copies that are about to destroy themselves return here, so GPGS initialisation and the
        // ad loads run once, on the surviving instance.
        if (GetInstance != this) return;
        GPGSMng gpgs = Singleton<GPGSMng>.GetInstance;
        // Initialisation comes before login, and login before the banner, interstitial and reward
        // ad loads.
        gpgs.InitializeGPGS();
        gpgs.LoginGPGS();
        gpgs.LoadBannerAd();
        gpgs.LoadInterstitialAd();
        gpgs.LoadRewardAd();
    }

    public void AdCountReset()
    {
        CurrentAdCountTime = 0;
    }

    public void RewardShowTimeReset()
    {
        currentRewardTime = 0;
    }

    /// <summary> 뒤로가기: 팝업이 열려 있으면 팝업을 닫고, 아니면 현재 화면의 뒤로가기 </summary>
    public void BackButtonClick(bool isBackKey)
    {
        // An open popup takes precedence, so the back key closes the popup before it leaves the
        // screen. With both delegates null, nothing happens.
        if (popupOffDelegate != null)
        {
            popupOffDelegate();
        }
        else if (backButtonDelegate != null)
        {
            backButtonDelegate();
        }
    }

    #region Xml 로드

    static XmlNodeList LoadXmlElements(string path, string rootName, string elmName)
    {
        // Resources.Load returns null for a missing asset, and the ToString call below would then
        // throw.
        TextAsset xmlAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the parser does not fetch external DTDs or entities that the text
        // refers to.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlAsset.ToString());
        // The indexer picks the first child element with rootName. GetElementsByTagName matches
        // elements at any depth below the root, not only its direct children.
        return xmlDoc[rootName].GetElementsByTagName(elmName);
    }

    static string[] ReadNames(XmlNode elmData)
    {
        string[] names = new string[languageNames.Length];
        for (int i = 0; i < names.Length; i++)
        {
            XmlAttribute attr = elmData.Attributes["name_" + languageNames[i]];
            // A missing attribute becomes an empty string. For example, a node with only name_en
            // gives { "Apple", "", "", "", "", "", "" }.
            names[i] = attr != null ? attr.Value : string.Empty;
        }
        return names;
    }

    static float ParseFloat(string text)
    {
        // The invariant culture keeps "0.5" parsing the same on devices whose locale uses a comma
        // as the decimal separator.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary> Resources/Xml/stageInfo.xml 을 읽어 StageDataSet 구성 (AdminManager.SaveStageData 형식) </summary>
    public void StageDataFileLoad()
    {
        StageDataSet = new Dictionary<string, StageData>();
        foreach (XmlNode elmData in LoadXmlElements("Xml/stageInfo", "stageinfo", "stage"))
        {
            StageData data = new StageData();
            // The raw string stays the dictionary key, and its parsed value fills data.key. A
            // non-integer key makes int.Parse throw.
            string key = elmData.Attributes["key"].Value;
            data.key = int.Parse(key);
            data.imageName = elmData.Attributes["imagename"].Value;
            data.dotNumber = int.Parse(elmData.Attributes["dotNumber"].Value);
            data.NameLanguageSet = ReadNames(elmData);

            // 라인: "r,g,b|x,y,pos|x,y,pos..."
            data.lineDataSet = new LineData[int.Parse(elmData.Attributes["lineSize"].Value)];
            // Each index from 0 to lineSize-1 needs its own "line" + i attribute; a missing one
            // makes the .Value access throw.
            for (int i = 0; i < data.lineDataSet.Length; i++)
            {
                // Example: "1,0,0|0,0,1|2,3,2" gives a red line (alpha defaults to 1) with
                // positions (0,0,1) and (2,3,2).
                string[] parts = elmData.Attributes["line" + i].Value.Split('|');
                string[] rgb = parts[0].Split(',');
                LineData line = new LineData();
                line.lineColor = new Color(ParseFloat(rgb[0]), ParseFloat(rgb[1]), ParseFloat(rgb[2]));
                // The first part is the colour, so a line has one position fewer than it has
                // parts.
                line.linePosition = new Vector3[parts.Length - 1];
                for (int j = 1; j < parts.Length; j++)
                {
                    string[] pos = parts[j].Split(',');
                    line.linePosition[j - 1] = new Vector3(ParseFloat(pos[0]), ParseFloat(pos[1]), ParseFloat(pos[2]));
                }
                data.lineDataSet[i] = line;
            }

            // 애니메이션 (AdminManager.ClearAnimationPlayRoutine 과 같은 방식)
            int.TryParse(elmData.Attributes["animationDir"].Value, out data.animationDir);
            // The attributes must exist, but unparsable values leave the fields at 0 rather than
            // throwing.
            int.TryParse(elmData.Attributes["animationStart"].Value, out data.animationStartNum);
            int frame;
            int.TryParse(elmData.Attributes["frame"].Value, out frame);
            string[] orderStr = elmData.Attributes["animationOrder"].Value.Split(',');
            // An order list with more than one entry gives the frame order. Otherwise the frames
            // run 0 to frame-1, so a single-entry order is ignored. Example: "2,0,1" loads frames
            // _3, _1, _2, while "0" with frame 3 loads _1, _2, _3.
            int[] orderSet = new int[orderStr.Length > 1 ? orderStr.Length : frame];
            for (int i = 0; i < orderSet.Length; i++)
            {
                if (orderStr.Length > 1) int.TryParse(orderStr[i], out orderSet[i]);
                else orderSet[i] = i;
            }
            Sprite[] sprSet = new Sprite[orderSet.Length];
            for (int i = 0; i < sprSet.Length; i++)
            {
                // Sprite names are 1-based, so order index 0 loads imageName_1.
                sprSet[i] = Resources.Load("Animation/" + data.imageName + "_" + (orderSet[i] + 1).ToString(), typeof(Sprite)) as Sprite;
            }
            // Only the first frame is checked: the set becomes null if that frame is missing,
            // while later missing frames stay as null entries in the array.
            data.animationSprSet = (sprSet.Length > 0 && sprSet[0] != null) ? sprSet : null;

            // A repeated key overwrites the earlier stage rather than throwing.
            StageDataSet[key] = data;
        }
    }

    /// <summary> Resources/Xml/chapterInfo.xml 에서 챕터 이름 로드 </summary>
    void ChapterDataFileLoad()
    {
        ChapterDataSet = new Dictionary<string, ChapterData>();
        foreach (XmlNode elmData in LoadXmlElements("Xml/chapterInfo", "chapterinfo", "chapter"))
        {
            ChapterData data = new ChapterData();
            data.NameLanguageSet = ReadNames(elmData);
            // Chapter keys are kept as raw strings and never parsed as numbers.
            ChapterDataSet[elmData.Attributes["key"].Value] = data;
        }
    }

    #endregion

    #region 진행 상황 저장 (PlayerPrefs)
    // "Progress_" + 스테이지 = "라인별 ClearButtonNum(,로 구분);선택된 라인 key"  예) "3,0;1"
    // 스테이지 번호 자체 key = 클리어 표시 (GameManager.GoNextStage 가 HasKey 로 확인)

    static string ProgressKey(string stage)
    {
        // The prefix keeps the progress entry apart from the clear mark, which uses the bare stage
        // string as its key.
        return "Progress_" + stage;
    }

    public void SaveStageDataInLocal(string stage, List<DrawLineManager> lines, int selectedKey)
    {
        string[] nums = new string[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            nums[i] = lines[i].ClearButtonNum.ToString();
        }
        // Counts follow the order of the lines list. For example, lines with ClearButtonNum 3 and
        // 0 and selectedKey 1 store "3,0;1".
        PlayerPrefs.SetString(ProgressKey(stage), string.Join(",", nums) + ";" + selectedKey);
    }

    public int[] LoadStageDataInLocal(string stage, out int selectedKey)
    {
        selectedKey = -1;
        // A stage that was never saved returns null, with selectedKey set to -1.
        if (!PlayerPrefs.HasKey(ProgressKey(stage))) return null;

        string[] parts = PlayerPrefs.GetString(ProgressKey(stage)).Split(';');
        string[] nums = parts[0].Split(',');
        int[] result = new int[nums.Length];
        for (int i = 0; i < nums.Length; i++)
        {
            // An unparsable count reads as 0.
            int.TryParse(nums[i], out result[i]);
        }
        // TryParse writes 0 when it fails, so the key is reset to -1. Text without ';' also leaves
        // -1.
        if (parts.Length > 1 && !int.TryParse(parts[1], out selectedKey)) selectedKey = -1;
        return result;
    }

    public void DeleteStageDataInLocal(string stage)
    {
        PlayerPrefs.DeleteKey(ProgressKey(stage));
    }

    public void SaveClearStageDataInLocal(string stage)
    {
        // Only the presence of this key matters (HasKey); the value 1 is never read here.
        PlayerPrefs.SetInt(stage, 1);
    }

    /// <summary> 스테이지 진행도 0~1 (클리어 = 1) </summary>
    public float GetStageProgress(string stage)
    {
        // A clear mark gives 1 even when a progress entry is still stored.
        if (PlayerPrefs.HasKey(stage)) return 1f;

        StageData data;
        int selectedKey;
        int[] nums = LoadStageDataInLocal(stage, out selectedKey);
        if (nums == null || !StageDataSet.TryGetValue(stage, out data)) return 0f;

        int drawn = 0;
        int all = 0;
        for (int i = 0; i < data.lineDataSet.Length; i++)
        {
            // Each line counts its positions minus one. Example: lines with 4 and 3 positions give
            // all = 5, and a saved "3,0" gives drawn = 3, so progress is 0.6. Saved counts beyond
            // the stage's lines are ignored.
            all += data.lineDataSet[i].linePosition.Length - 1;
            if (i < nums.Length) drawn += nums[i];
        }
        // A stage with no segments reads as 0 rather than dividing by zero.
        return all > 0 ? (float)drawn / all : 0f;
    }

    #endregion

    #region 클라우드 저장 문자열
    // 한 줄에 하나씩 (\n 구분, 칸은 공백):
    //   coin 5
    //   clear 1001
    //   progress 1002 3,0;1      (Progress_ 값 그대로)

    public string GameDataToString()
    {
        StringBuilder sb = new StringBuilder();
        // The coin line is always written, even when the value is 0.
        sb.Append("coin ").Append(Coin).Append('\n');
        // Only stages present in StageDataSet are exported; entries under other keys are left out.
        foreach (string stage in StageDataSet.Keys)
        {
            if (PlayerPrefs.HasKey(stage)) sb.Append("clear ").Append(stage).Append('\n');
            // The progress value holds no spaces, so StringToGameData can split the line on ' '
            // into exactly three words.
            if (PlayerPrefs.HasKey(ProgressKey(stage))) sb.Append("progress ").Append(stage).Append(' ').Append(PlayerPrefs.GetString(ProgressKey(stage))).Append('\n');
        }
        return sb.ToString();
    }

    public void StringToGameData(string data)
    {
        // Empty or null text leaves local data untouched. Any other text clears the stage entries
        // first, even if none of its lines is recognised.
        if (string.IsNullOrEmpty(data)) return;

        // 클라우드 데이터로 교체
        foreach (string stage in StageDataSet.Keys)
        {
            // Both keys are deleted for every known stage, so the incoming data replaces progress
            // rather than merging with it. Coin changes only if a coin line is present.
            PlayerPrefs.DeleteKey(stage);
            PlayerPrefs.DeleteKey(ProgressKey(stage));
        }
        foreach (string line in data.Split('\n'))
        {
            // Trim strips a trailing '\r' from "\r\n" text. An empty line splits to a single empty
            // word and matches no case.
            string[] words = line.Trim().Split(' ');
            if (words[0] == "coin" && words.Length > 1)
            {
                int coin;
                if (int.TryParse(words[1], out coin)) Coin = coin;
            }
            else if (words[0] == "clear" && words.Length > 1)
            {
                // The stage named in the line is marked clear even if it is not a key of
                // StageDataSet.
                SaveClearStageDataInLocal(words[1]);
            }
            else if (words[0] == "progress" && words.Length > 2)
            {
                // The stored text is not checked here; LoadStageDataInLocal reads bad counts as 0.
                PlayerPrefs.SetString(ProgressKey(words[1]), words[2]);
            }
        }
    }

    #endregion
}
