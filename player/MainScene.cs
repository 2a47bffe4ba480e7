// The Main scene as the Unity scene file holds it: the persistent managers, the camera, the menu (MainController, its three
// level tabs and their chapter lists), the stage list (ListController with its two stage-button prefabs), the sound, music and
// no-ads buttons, the rate popup, the loading overlay, the intro draw animations under the title letters, the new-puzzle badge,
// the background that follows the menu scroll and the FPS counter. Placeholder art throughout.
using UnityEngine;
using UnityEngine.UI;

namespace LineArtPlayer
{
    /// <summary>
    /// Builds the Main scene: the title and menu, the stage list, the overlays, and then the fields
    /// of the two controllers, which are filled last because they point into all of these.
    /// </summary>
    public static class MainScene
    {
        // each level tab's chapters (Resources/Xml/chapterInfo.xml)
        private static readonly string[][] TabChapters = { new[] { "1001", "1101" }, new[] { "2001" }, new[] { "3001", "10001" } };

        public static void Build()
        {
            Managers.Build();

            Kit.Camera(5f);

            // the list's background picture, faded out when a stage opens
            SpriteRenderer listBackGround = Kit.Obj("ListBackGround").AddComponent<SpriteRenderer>();
            listBackGround.sprite = Kit.Art("list_bg");

            // Both controller objects start bare. Their components are added by the first chapter
            // button that targets them, and every later GetComponent relies on that.
            GameObject controllers = Kit.Obj("Controllers");
            GameObject mainObj = Kit.Obj("MainController", controllers.transform);
            GameObject listObj = Kit.Obj("ListController", controllers.transform);

            Transform canvas = Kit.Ui("Canvas").transform;
            Image backGround = Kit.Image("BackGround", canvas, Kit.Art("main_bg"), 0f, -30f);

            // ---- menu: title with sound / music / no-ads, intro animations; level tabs and chapter lists ----
            GameObject upDeco = Kit.Ui("UpDeco", canvas, 0f, 340f);
            upDeco.SetActive(false);
            TextAnimation title = BuildTitle(upDeco.transform);
            BuildDrawAnimations(upDeco.transform, title);

            Button sound = Kit.Button("SoundButton", upDeco.transform);
            sound.transform.localPosition = new Vector3(-280f, -120f, 0f);
            // SoundBtn is added and set up inside the call, so the listener's target is that same
            // component, invoked with true. BgmBtn below is wired the same way.
            sound.onClick.AddPersistentListener(Kit.Add<SoundBtn>(sound.gameObject, "onSpr", Kit.Art("sound_on"), "offSpr", Kit.Art("sound_off")), "ModeSetting", true);
            Button bgm = Kit.Button("BgmButton", upDeco.transform);
            bgm.transform.localPosition = new Vector3(-180f, -120f, 0f);
            bgm.onClick.AddPersistentListener(Kit.Add<BgmBtn>(bgm.gameObject, "onSpr", Kit.Art("bgm_on"), "offSpr", Kit.Art("bgm_off")), "ModeSetting", true);
            Button noAds = Kit.Button("NoAdsButton", upDeco.transform);
            noAds.transform.localPosition = new Vector3(280f, -120f, 0f);
            noAds.GetComponent<Image>().sprite = Kit.Art("no_ads");
            noAds.onClick.AddPersistentListener(noAds.gameObject.AddComponent<BuyNoAdsItem>(), "BuyNoAdsItemBtn");

            GameObject menu = Kit.Ui("Menu", canvas, 0f, -250.5f);
            // The menu is a 720 by 900 area below the title, hidden at start.
            Kit.Rect(menu).sizeDelta = new Vector2(720f, 900f);
            menu.SetActive(false);
            GameObject contents = Kit.Ui("Contents", Kit.Ui("ScrollView", menu.transform).transform);
            // Stays null unless chapter 1001 is in the table, and MainController then gets that
            // null.
            GameObject tutorialFinger1 = null;
            // The background follows the Contents rect that the menu scrolls.
            Kit.Add<BackGroundMoveScript>(backGround.gameObject, "targetRect", Kit.Rect(contents), "myRect", Kit.Rect(backGround.gameObject));

            MainListBtn[] tabs = new MainListBtn[TabChapters.Length];
            for (int t = 0; t < tabs.Length; t++)
            {
                GameObject list = Kit.Ui("List" + t, contents.transform);
                // Each tab's chapter list starts hidden; the tab's MainListBtn receives it as
                // listObjSet.
                list.SetActive(false);
                string[] chapters = TabChapters[t];
                RectTransform[] chapterRects = new RectTransform[chapters.Length];
                Text[] chapterTexts = new Text[chapters.Length];
                for (int c = 0; c < chapters.Length; c++)
                {
                    // A chapter button first calls CloseMainScene and then gets OpenListScene with
                    // its chapter number, so one click leaves the menu and opens that chapter's
                    // stage list.
                    Button chapter = Kit.Button("Chapter" + chapters[c], list.transform, mainObj.AddComponentOnce<MainController>(), "CloseMainScene");
                    chapter.onClick.AddPersistentListener(listObj.AddComponentOnce<ListController>(), "OpenListScene", int.Parse(chapters[c]));
                    chapterRects[c] = Kit.Rect(chapter.gameObject);
                    chapterTexts[c] = Kit.Text("Name", chapter.transform);
                    if (chapters[c] == "1001")
                    {
                        tutorialFinger1 = Kit.Image("TutorialFinger1", chapter.transform, Kit.Art("finger"), 150f, 0f).gameObject;
                        tutorialFinger1.SetActive(false);
                    }
                }
                // The tab index is the argument, and the tabs stand at x -240, 0 and 240.
                Button tab = Kit.Button("Tab" + t, menu.transform, mainObj.GetComponent<MainController>(), "SelectedListBtnImageSetting", t);
                tab.transform.localPosition = new Vector3(-240f + 240f * t, 400f, 0f);
                // chapterNum receives the tab index t, not a chapter id. The chapter ids
                // themselves go in as listChapterNumSet.
                tabs[t] = Kit.Add<MainListBtn>(tab.gameObject, "listBtn", tab, "listBtnImg", tab.GetComponent<Image>(), "selectedBtnSpr", Kit.Art("tab" + t + "_on"),
                    "nonSelectedBtnSpr", Kit.Art("tab" + t + "_off"), "listObjSet", list, "chapterNum", t, "listObjChildRectSet", chapterRects,
                    "listObjTextSet", chapterTexts, "listChapterNumSet", chapters, "contentsBoxRect", Kit.Rect(contents));
            }
            // Built after the tabs, so the badge is a later child of the menu.
            BuildNewPuzzleBadge(menu.transform);

            // ---- stage list ----
            GameObject upMenu = Kit.Ui("UpMenu", canvas, 0f, 350f);
            upMenu.SetActive(false);
            Text chapterName = Kit.Text("ListChapterName", upMenu.transform);
            // The back button mirrors a chapter button: it closes the stage list and then opens
            // the menu again.
            Button listBack = Kit.Button("ListBackButton", upMenu.transform, listObj.GetComponent<ListController>(), "CloseListScene");
            listBack.onClick.AddPersistentListener(mainObj.GetComponent<MainController>(), "OpenMainScene");
            listBack.transform.localPosition = new Vector3(-300f, 0f, 0f);
            // The stage list starts hidden, placed far below the canvas centre at y -1450.
            GameObject scrollMenu = Kit.Ui("StageScrollView", canvas, 0f, -1450f);
            scrollMenu.SetActive(false);
            GameObject stageScroll = Kit.Ui("StageScroll", scrollMenu.transform);
            GameObject stageButtons = Kit.Ui("StageButtons", stageScroll.transform);
            // The tutorial finger is a sibling of StageButtons rather than a child of it.
            GameObject tutorialFinger = Kit.Image("TutorialFinger", stageScroll.transform, Kit.Art("finger"), 100f, -140f).gameObject;
            tutorialFinger.SetActive(false);

            // ---- overlays: rate popup, loading, FPS ----
            GameObject rate = Kit.Ui("RatePopup", canvas);
            Image rateBg = Kit.Image("RateBg", rate.transform, Kit.Art("popup_bg"));
            Image ratePanel = Kit.Image("RatePanel", rate.transform, Kit.Art("rate_popup"));
            Button rateButton = Kit.Button("RateButton", ratePanel.transform);
            rateButton.transform.localPosition = new Vector3(-120f, -150f, 0f);
            Button nextTime = Kit.Button("NextTimeButton", ratePanel.transform);
            nextTime.transform.localPosition = new Vector3(120f, -150f, 0f);
            RatePopUP ratePopUP = Kit.Add<RatePopUP>(rate, "rateObj", rate, "myImg", ratePanel, "bgImg", rateBg, "rateBtnImage", rateButton.GetComponent<Image>(),
                "nextTimeBtnImage", nextTime.GetComponent<Image>());
            // The rate popup's buttons target RatePopUP only after it has its fields, and the
            // popup is hidden once wired.
            rateButton.onClick.AddPersistentListener(ratePopUP, "GoRateBtn");
            nextTime.onClick.AddPersistentListener(ratePopUP, "NextTimeBtn");
            rate.SetActive(false);

            LoadingObj loading = BuildLoading(canvas);
            // Host.Show prints the last GUI label only while this FrameCount exists.
            Kit.Obj("FrameCount").AddComponent<FrameCount>();

            // ---- the two controllers ----
            Kit.Set(mainObj.GetComponent<MainController>(), "mainListBtnSet", tabs);
            SetFields(mainObj.GetComponent<MainController>(), "upDecoRect", Kit.Rect(upDeco), "menuRect", Kit.Rect(menu), "contentsRect", Kit.Rect(contents),
                "backGroundMoveScript", backGround.GetComponent<BackGroundMoveScript>(), "tutorialFinger1", tutorialFinger1,
                "listController", listObj.GetComponent<ListController>(), "loadingObj", loading, "ratePopupObj", rate);
            // Kit.Prefab's result is used directly as the field value. The two card templates
            // differ only in their name.
            SetFields(listObj.GetComponent<ListController>(), "upMenuRect", Kit.Rect(upMenu), "scrollMenuRect", Kit.Rect(scrollMenu),
                "stageScrollRect", Kit.Rect(stageScroll), "stageBtnParentRect", Kit.Rect(stageButtons),
                "stageBtnObj", Kit.Prefab(StageButtonPrefab("StageButton")), "stageBtnNoAnimationObj", Kit.Prefab(StageButtonPrefab("StageButtonNoAnimation")),
                "bgSpriteRenderer", listBackGround, "chapterNameText", chapterName, "tutorialFinger", tutorialFinger);
        }

        // the component of that type on go, added the first time
        private static T AddComponentOnce<T>(this GameObject go) where T : Component
        {
            // The first call adds the component and later calls return it, so all chapter buttons
            // share one MainController and one ListController.
            T found = go.GetComponent<T>();
            return found != null ? found : go.AddComponent<T>();
        }

        private static void SetFields(object target, params object[] fields)
        {
            // The pairs are read two at a time. A trailing name with no value after it is ignored:
            // with five items, pairs start at 0 and 2, and item 4 is dropped.
            for (int i = 0; i + 1 < fields.Length; i += 2) Kit.Set(target, (string)fields[i], fields[i + 1]);
        }

        // a stage card: picture, name, progress bar, dot-count badge, start / retry / play buttons (the no-animation one is the 10001+ card)
        private static GameObject StageButtonPrefab(string name)
        {
            GameObject card = Kit.Ui(name);
            Image picture = Kit.Image("AnimationImage", card.transform);
            Text nameText = Kit.Text("NameText", card.transform, "", 0f, -120f);
            GameObject bar = Kit.Ui("ProgressBar", card.transform, 0f, -100f);
            Image fill = Kit.Image("ProgressFill", bar.transform, Kit.Art("progress_fill"));
            Image dotNum = Kit.Image("DotNum", card.transform, null, 110f, 110f);
            Button start = Kit.Button("StartButton", card.transform);
            Button retry = Kit.Button("RetryButton", card.transform);
            // Retry sits at the lower right, play at the lower left and the dot badge at the upper
            // right. Start and retry share the same OnClick.
            retry.transform.localPosition = new Vector3(110f, -110f, 0f);
            Button play = Kit.Button("PlayButton", card.transform);
            play.transform.localPosition = new Vector3(-110f, -110f, 0f);
            StageButton stage = Kit.Add<StageButton>(card, "myRect", Kit.Rect(card), "nameText", nameText, "progressBarObj", bar, "progressImg", fill,
                "animationImg", picture, "animationPlayBtn", play, "gameStartBtn", start, "retryBtn", retry, "dotNumImg", dotNum,
                "dotNumSprSet", new[] { Kit.Art("dot_100"), Kit.Art("dot_200"), Kit.Art("dot_300") });
            start.onClick.AddPersistentListener(stage, "OnClick");
            retry.onClick.AddPersistentListener(stage, "OnClick");
            play.onClick.AddPersistentListener(stage, "AnimationPlay");
            return card;
        }

        // the title "LINEART", letter by letter
        private static TextAnimation BuildTitle(Transform parent)
        {
            GameObject title = Kit.Ui("Title", parent, 0f, -40f);
            string letters = "LINEART";
            Image[] images = new Image[letters.Length];
            // Letters are spaced 60 apart from x -180, so L sits at -180 and T at 180. Each sprite
            // name is "title_" plus the letter.
            for (int i = 0; i < letters.Length; i++) images[i] = Kit.Image("Title" + letters[i], title.transform, Kit.Art("title_" + letters[i]), -180f + 60f * i, 0f);
            // The img_ fields are filled by index in the order of "LINEART", so index 4 is A and
            // index 6 is T. Changing the word changes this mapping.
            return Kit.Add<TextAnimation>(title, "img_L", Kit.Rect(images[0].gameObject), "img_I", Kit.Rect(images[1].gameObject), "img_N", Kit.Rect(images[2].gameObject),
                "img_E", Kit.Rect(images[3].gameObject), "img_A", Kit.Rect(images[4].gameObject), "img_R", Kit.Rect(images[5].gameObject),
                "img_T", Kit.Rect(images[6].gameObject), "textImgSet", images);
        }

        // Easy -> Normal -> Hard -> Easy; only Easy active at start. Sprite sets as long as their loops index:
        // Easy frames 0..6 then 7..end (10), lines 0..6 and last (8); Normal frames 0..7 (8), lines 0..7 and last (9);
        // Hard frames 0..end (6), lines as many as frames and last (7).
        private static void BuildDrawAnimations(Transform parent, TextAnimation title)
        {
            // All three objects are made before any component is added, because each animation
            // takes the next one as nextAnimationObj, and Hard points back to Easy.
            GameObject easy = DrawAnimationObject("EasyDrawAnimation", parent, out Image easyBg, out Image easyPicture, out Image easyLine);
            GameObject normal = DrawAnimationObject("NormalDrawAnimation", parent, out Image normalBg, out Image normalPicture, out Image normalLine);
            GameObject hard = DrawAnimationObject("HardDrawAnimation", parent, out Image hardBg, out Image hardPicture, out Image hardLine);
            // The drawer lives under the Hard animation, starts hidden, and Hard receives its
            // RectTransform as drawerRect.
            GameObject drawer = Kit.Image("Drawer", hard.transform, Kit.Art("drawer")).gameObject;
            drawer.SetActive(false);
            Kit.Add<EasyDrawAnimation>(easy, "bgImg", easyBg, "textImg", title, "animationImg", easyPicture, "lineImg", easyLine,
                "animationSprSet", Kit.Arts("easy_draw", 10), "lineSprSet", Kit.Arts("easy_line", 8), "nextAnimationObj", normal);
            Kit.Add<NormalDrawAnimation>(normal, "bgImg", normalBg, "textImg", title, "animationImg", normalPicture, "lineImg", normalLine,
                "animationSprSet", Kit.Arts("normal_draw", 8), "lineSprSet", Kit.Arts("normal_line", 9), "nextAnimationObj", hard);
            Kit.Add<HardDrawAnimation>(hard, "bgImg", hardBg, "textImg", title, "animationImg", hardPicture, "lineImg", hardLine,
                "drawerRect", Kit.Rect(drawer), "animationSprSet", Kit.Arts("hard_draw", 6), "lineSprSet", Kit.Arts("hard_line", 7),
                "nextAnimationObj", easy);
            // Normal and Hard are hidden only after all three components hold their fields.
            normal.SetActive(false);
            hard.SetActive(false);
        }

        private static GameObject DrawAnimationObject(string name, Transform parent, out Image bg, out Image picture, out Image line)
        {
            GameObject go = Kit.Ui(name, parent);
            // The background sprite is named after the object, for example "EasyDrawAnimation_bg".
            // It is white with zero alpha, so it starts invisible.
            bg = Kit.Image("Bg", go.transform, Kit.Art(name + "_bg"));
            bg.color = new Color(1f, 1f, 1f, 0f);
            picture = Kit.Image("Picture", go.transform);
            line = Kit.Image("Line", go.transform);
            line.gameObject.SetActive(false);
            return go;
        }

        // "N new puzzles": shown once, scaled in after delayTime, hidden when clicked
        private static void BuildNewPuzzleBadge(Transform parent)
        {
            GameObject eventObj = Kit.Ui("NewPuzzleEvent", parent, 300f, 440f);
            Button badge = Kit.Button("NewPuzzleBadge", eventObj.transform);
            Text num = Kit.Text("NewPuzzleNum", badge.transform);
            badge.gameObject.SetActive(false);
            // The component sits on the parent, which stays active, while the badge it scales
            // starts hidden. Its settings are 2 puzzles, a 1 second delay, and the prefs key given
            // here.
            GetNewPuzzleEvent newPuzzle = Kit.Add<GetNewPuzzleEvent>(eventObj, "playerPrefStr", "NewPuzzle_3001", "newPuzzleTextObj", Kit.Rect(badge.gameObject),
                "newPuzzleNumText", num, "newPuzzleNum", 2, "delayTime", 1.0f);
            badge.onClick.AddPersistentListener(newPuzzle, "OnClick");
        }

        // the loading overlay: the letters L O A D I N G that jump in turn and the looping picture below them
        private static LoadingObj BuildLoading(Transform canvas)
        {
            GameObject loading = Kit.Ui("Loading", canvas);
            Kit.Image("LoadingBg", loading.transform, Kit.Art("loading_bg"));
            string letters = "LOADING";
            RectTransform[] rects = new RectTransform[letters.Length];
            // The letters are spaced 60 apart from x -180 at y 60, with the picture below them at
            // y -80.
            for (int i = 0; i < letters.Length; i++) rects[i] = Kit.Rect(Kit.Image("Loading" + letters[i], loading.transform, Kit.Art("loading_" + letters[i]), -180f + 60f * i, 60f).gameObject);
            Image picture = Kit.Image("LoadingImage", loading.transform, null, 0f, -80f);
            // The overlay is left active here, unlike the rate popup. MainController receives it
            // as loadingObj.
            return Kit.Add<LoadingObj>(loading, "img_L", rects[0], "img_O", rects[1], "img_A", rects[2], "img_D", rects[3], "img_I", rects[4], "img_N", rects[5],
                "img_G", rects[6], "loadingImg", picture, "loadingImgAnimationSprSet", Kit.Arts("loading_picture", 4));
        }
    }
}
