/*
 * Runs the main menu scene. Start plays the list music, hides the loading image and makes
 * BackButtonEvent the handler for DataBase's back button. It then reopens the chapter list of the
 * last played stage, or shows the menu when no stage was played. OpenMainScene and CloseMainScene
 * slide the title and bottom menu in and out. They keep the menu scroll offset in PlayerPrefs key
 * MainScroll across these transitions. The selected level tab and the first tutorial step
 * (FirstStart 0 to 1) are also set on each menu open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class MainController : MonoBehaviour
{

    [SerializeField]
    MainListBtn[] mainListBtnSet;                                                           // 상단에 위치할 리스트 버튼 배열

    [SerializeField]
    RectTransform upDecoRect;                                                               // 상단 타이틀 rect

    [SerializeField]
    RectTransform menuRect;                                                                 // 하단 메뉴 rect

    [SerializeField]
    RectTransform contentsRect;                                                             // 손가락을 움직일 contentRect

    [SerializeField]
    BackGroundMoveScript backGroundMoveScript;                                              // 배경 움직이는 스크립트

    [SerializeField]
    GameObject tutorialFinger1;                                                             // 메인 화면 튜토리얼1

    [SerializeField]
    ListController listController;                                                          // 스테이지 리스트 화면

    [SerializeField]
    LoadingObj loadingObj;                                                                  // 로딩 화면

    [SerializeField]
    GameObject ratePopupObj;                                                                // 평점 팝업 (처음엔 꺼져 있음)

    /// <summary>
    /// Starts as None, so the first real level chosen differs from it and the tab buttons get
    /// refreshed.
    /// </summary>
    DataBase.Level curSelectedLevel = DataBase.Level.None;                                  // 현재 선택된 level 상황을 정보로 가짐

    void Start()
    {
        SoundManager.GetInstance.playBGM(SoundManager.GetInstance.bgm_List);
        loadingObj.CloseLoadingImg();

        // Clears any popup-dismiss handler left from an earlier scene; RatePopUP installs its own
        // when it starts.
        DataBase.GetInstance.popupOffDelegate = null;
        DataBase.GetInstance.backButtonDelegate = this.BackButtonEvent;

        // 첫 클리어 후 돌아왔으면 평점 팝업 (OpenListScene 이 gameClear 를 지우기 전에 확인)
        bool ratePopupOn = DataBase.GetInstance.gameClear && !PlayerPrefs.HasKey("RatePopupOn");

        // 스테이지에서 돌아왔으면 그 챕터 리스트, 아니면 메뉴
        if (DataBase.GetInstance.currentStage != string.Empty)
        {
            listController.OpenListScene(DataBase.GetInstance.currentChapter);
        }
        else
        {
            OpenMainScene();
        }

        if (ratePopupOn)
        {
            ratePopupObj.SetActive(true);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The Escape key, which is also Unity's Android back key, is passed to DataBase, the
            // holder of the current back-button handler.
            DataBase.GetInstance.BackButtonClick(true);
        }
    }

    // 뒤로가기: 리스트 화면이면 메뉴로
    void BackButtonEvent()
    {
        // An inactive bottom menu means the stage list is on screen, so back closes the list and
        // shows the menu; on the menu itself it does nothing.
        if (!menuRect.gameObject.activeSelf)
        {
            listController.CloseListScene();
            OpenMainScene();
        }
    }

    public void SelectedListBtnImageSetting(int selectedLevelNum) {

        if ((int)DataBase.GetInstance.CurrentLevel != selectedLevelNum)
        {
            DataBase.GetInstance.CurrentLevel = (DataBase.Level)selectedLevelNum;
        }

        // Tabs are refreshed only when the level differs from the one shown last, so tapping the
        // current tab does not replay the chapter slide-in.
        if (DataBase.GetInstance.CurrentLevel != curSelectedLevel)
        {
            curSelectedLevel = DataBase.GetInstance.CurrentLevel;

            for (int i = 0; i < mainListBtnSet.Length; ++i)
            {
                // Assumes the array order matches level numbers: only the button whose index
                // equals selectedLevelNum is marked selected.
                mainListBtnSet[i].ButtonActiveSetting(i == selectedLevelNum);
            }
        }
    }

    public void OpenMainScene()
    {

        upDecoRect.gameObject.SetActive(true);
        menuRect.gameObject.SetActive(true);

        DOTween.Kill(upDecoRect);
        // The title snaps up to 340, then slides to -30 plus the saved scroll offset to line up
        // with the restored content position. Background motion resumes only after the slide ends.
        upDecoRect.anchoredPosition = new Vector2(0, 340);

        float recordScrollRectPosY = PlayerPrefs.GetFloat("MainScroll");
        upDecoRect.DOAnchorPosY(-30 + recordScrollRectPosY, 0.5f).SetEase(Ease.OutQuad).SetDelay(0.5f).OnComplete(() => {
            backGroundMoveScript.enabled = true;
        });

        DOTween.Kill(menuRect);
        // Parks the menu its own height plus 1000 units below its slot, so it starts fully hidden
        // whatever its size.
        menuRect.anchoredPosition = new Vector2(0, -(menuRect.sizeDelta.y + 1000));
        menuRect.DOAnchorPosY(-250.5f, 0.5f).SetEase(Ease.OutQuad).SetDelay(0.5f);

        // Without a stored level, the first tab (level 0) is selected.
        if (!PlayerPrefs.HasKey("CurrentLevel")) {
            SelectedListBtnImageSetting(0);
        }
        else {
            SelectedListBtnImageSetting(PlayerPrefs.GetInt("CurrentLevel"));
        }

        // FirstStart is 0 on a fresh install, so the first tutorial step shows once, and the value
        // 1 enables the stage-list step in ListController.
        if (PlayerPrefs.GetInt("FirstStart") == 0)
        {
            tutorialFinger1.SetActive(true);
            PlayerPrefs.SetInt("FirstStart", 1);
        }
        else
        {
            tutorialFinger1.SetActive(false);
        }
        // Restores the scroll, then zeroes the stored value so it is used only once.
        contentsRect.anchoredPosition = new Vector2(0, recordScrollRectPosY);
        PlayerPrefs.SetFloat("MainScroll", 0);
    }


    public void CloseMainScene()
    {
        // Only a nonzero offset is written, so closing at the top keeps the 0 that OpenMainScene
        // stored.
        if (contentsRect.anchoredPosition.y != 0)
        {
            PlayerPrefs.SetFloat("MainScroll", contentsRect.anchoredPosition.y);
        }

        // Stops background motion during the slide-out; OpenMainScene enables it again when its
        // title tween completes.
        backGroundMoveScript.enabled = false;

        DOTween.Kill(upDecoRect);
        upDecoRect.DOAnchorPosY(340, 0.5f).SetEase(Ease.OutQuad).OnComplete(() => {
            upDecoRect.gameObject.SetActive(false);
        });

        DOTween.Kill(menuRect);
        menuRect.DOAnchorPosY(-(menuRect.sizeDelta.y + 1000), 0.5f).SetEase(Ease.OutQuad).OnComplete(() => {
            menuRect.gameObject.SetActive(false);
        });

    }
}
