// The Game scene as the scene file holds it: camera, Fingers, GameManager with its UI, board parents and prefabs
// (line manager, dot button with its tutorial finger, line renderer, clear effect), hint button, fairy and clear panel.
using DigitalRuby.FastLineRenderer;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.UI;

namespace LineArtPlayer
{
    /// <summary>
    /// Builds the Game scene. GameManager is added early so that UI buttons can name it as their
    /// target, but its fields are filled only at the end, once every object they point to exists.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            Managers.Build();

            Camera cam = Kit.Camera(150f);

            Kit.Obj("FingersScript").AddComponent<FingersScript>();

            // the board: picture, clear animation, dot and line parents
            SpriteRenderer bg = Kit.Obj("Background").AddComponent<SpriteRenderer>();
            // The renderer is taken before the object is deactivated, so GameManager gets it as
            // clearAnimationSpriteRenderer while the object starts hidden.
            SpriteRenderer clearAnim = Kit.Obj("ClearAnimation").AddComponent<SpriteRenderer>();
            clearAnim.gameObject.SetActive(false);
            // Buttons and Lines become GameManager's btnParentTransform and lineParentTransform.
            Transform buttons = Kit.Obj("Buttons").transform;
            Transform lines = Kit.Obj("Lines").transform;

            // prefabs
            GameObject managerPrefab = Kit.Obj("DrawLineManager");
            managerPrefab.AddComponent<DrawLineManager>();
            Kit.Prefab(managerPrefab);

            // Built before the dot template because DrawLineBtn takes it as
            // firstTutorialFingerObj.
            GameObject fingerPrefab = Kit.Obj("TutorialFinger");
            fingerPrefab.AddComponent<SpriteRenderer>().sprite = Kit.Art("tutorial_finger");
            Kit.Prefab(fingerPrefab);

            GameObject dotPrefab = Kit.Obj("DrawLineBtn");
            // The same tag as the Admin scene's dot.
            dotPrefab.tag = "DrawLineBtn";
            BoxCollider collider = dotPrefab.AddComponent<BoxCollider>();
            SpriteRenderer dotSprite = dotPrefab.AddComponent<SpriteRenderer>();
            dotSprite.sprite = Kit.Art("dot");
            // The text box sits 0.15 to the side of the dot and holds both text meshes. Unlike the
            // Admin dot, the outline here is set to black.
            GameObject textBox = Kit.Obj("TextBox", dotPrefab.transform, 0.15f, 0f);
            TextMesh outline = Kit.Obj("OutLineText", textBox.transform).AddComponent<TextMesh>();
            outline.color = Color.black;
            TextMesh text = Kit.Obj("Text", textBox.transform).AddComponent<TextMesh>();
            Kit.Add<DrawLineBtn>(dotPrefab, "myCollider", collider, "myText", text, "myOutLineText", outline, "myRenderer", dotSprite,
                "textBoxTransform", textBox.transform, "firstTutorialFingerObj", fingerPrefab);
            Kit.Prefab(dotPrefab);

            GameObject linePrefab = Kit.Obj("LineRenderer");
            linePrefab.AddComponent<FastLineRenderer>();
            Kit.Prefab(linePrefab);

            // The clear effect template, which GameManager receives as gameClearEftObj.
            GameObject effectPrefab = Kit.Obj("GameClearEffect");
            effectPrefab.AddComponent<SpriteRenderer>().sprite = Kit.Art("clear_effect");
            Kit.Prefab(effectPrefab);

            GameObject gmObj = Kit.Obj("GameManager");
            // Added with no fields set. Kit.Set fills them at the end because several of the
            // objects they need are buttons that are built with gm as their target.
            GameManager gm = gmObj.AddComponent<GameManager>();

            // the UI
            Transform canvas = Kit.Ui("Canvas").transform;
            // TopUI sits at y 360 on the canvas and holds the back button, the chapter name and
            // the hint button.
            RectTransform topUI = Kit.Rect(Kit.Ui("TopUI", canvas, 0f, 360f));
            Kit.Button("BackButton", topUI, gm, "BackListSceneOpen");
            Text chapterName = Kit.Text("ChapterName", topUI);
            Button curPos = Kit.Button("CurrentPositionButton", canvas, gm, "MoveCameraToCurrentPointEvent");

            // CoinEffect is made while the panel is still active, and then the panel is hidden.
            // HintButton receives both the panel and the effect's RectTransform.
            GameObject coinPanel = Kit.Ui("GetCoinEventPanel", canvas);
            RectTransform coinEffect = Kit.Rect(Kit.Image("CoinEffect", coinPanel.transform, Kit.Art("coin")).gameObject);
            coinPanel.SetActive(false);

            Button hintBtn = Kit.Button("HintButton", topUI);
            Image bubble = Kit.Image("Bubble", hintBtn.transform);
            Text coinText = Kit.Text("CoinText", bubble.transform);
            // HintButton takes gm, so it must come after GameManager. The fairy below takes this
            // HintButton, so it must come after this line.
            HintButton hint = Kit.Add<HintButton>(hintBtn.gameObject, "gameManager", gm, "hintButton", hintBtn, "bubbleImg", bubble, "coinNumText", coinText,
                "hintOnBubbleSpr", Kit.Art("hint_on"), "hintOffBubbleSpr", Kit.Art("hint_off"), "getCoinEventPanel", coinPanel, "getCoinEventEftRect", coinEffect);

            GameObject fairyObj = Kit.Ui("Fairy", canvas, 450f, -130f);
            Image fairyImg = fairyObj.AddComponent<Image>();
            // The fairy's Image and Button are added straight onto its object instead of going
            // through Kit.Button, so its click listener is registered by hand below.
            Button fairyBtn = fairyObj.AddComponent<Button>();
            ShowRewarFairy fairy = Kit.Add<ShowRewarFairy>(fairyObj, "myButton", fairyBtn, "animationImg", fairyImg, "animationSprSet", Kit.Arts("fairy", 4),
                "animationRect", Kit.Rect(fairyObj), "hintButton", hint);
            // Registered after Kit.Add so that the listener's target is the ShowRewarFairy
            // component that already holds its fields.
            fairyBtn.onClick.AddPersistentListener(fairy, "ShowRewardAd");

            // Hidden at start. GameManager gets its GameObject as animationPlayButtonObj.
            Button replay = Kit.Button("ReplayButton", canvas, gm, "ClearAnimationReplay");
            replay.gameObject.SetActive(false);

            GameObject clearObj = Kit.Ui("ClearPanel", canvas);
            CanvasGroup group = clearObj.AddComponent<CanvasGroup>();
            RectTransform trophy = Kit.Rect(Kit.Image("Trophy", clearObj.transform, Kit.Art("trophy"), 0f, 100f).gameObject);
            Button next = Kit.Button("NextButton", clearObj.transform, gm, "NextStageOpen");
            Button list = Kit.Button("ListButton", clearObj.transform, gm, "ClearListSceneOpen");
            GameClearPanel clearPanel = Kit.Add<GameClearPanel>(clearObj, "clearPanelCanvasGroup", group, "nextBtn", next, "listBtn", list, "trophyRect", trophy);
            // Deactivated only after GameClearPanel has its CanvasGroup, buttons and trophy.
            clearObj.SetActive(false);

            // A plain image on the canvas that starts hidden. GameManager receives it as
            // noTouchPanel.
            GameObject noTouch = Kit.Image("NoTouchPanel", canvas).gameObject;
            noTouch.SetActive(false);

            // Each Kit.Set fills one GameManager field by name. Objects used as rects are passed
            // as RectTransforms, for example the current-position button as curPositionBtnRect.
            Kit.Set(gm, "topUIRect", topUI);
            Kit.Set(gm, "curPositionBtnRect", Kit.Rect(curPos.gameObject));
            Kit.Set(gm, "hintButton", hint);
            Kit.Set(gm, "mainCamera", cam);
            Kit.Set(gm, "drawLineManagerObj", managerPrefab);
            Kit.Set(gm, "drawLineBtnObj", dotPrefab);
            Kit.Set(gm, "lineRendererObj", linePrefab);
            Kit.Set(gm, "btnParentTransform", buttons);
            Kit.Set(gm, "lineParentTransform", lines);
            Kit.Set(gm, "noTouchPanel", noTouch);
            Kit.Set(gm, "bgImageSpriteRenderer", bg);
            Kit.Set(gm, "clearAnimationSpriteRenderer", clearAnim);
            Kit.Set(gm, "gameClearPanel", clearPanel);
            Kit.Set(gm, "chapterNameText", chapterName);
            Kit.Set(gm, "animationPlayButtonObj", replay.gameObject);
            Kit.Set(gm, "showRewardfairy", fairy);
            Kit.Set(gm, "gameClearEftObj", effectPrefab);
        }
    }
}
