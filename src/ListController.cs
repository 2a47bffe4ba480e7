/*
 * Slides a chapter's stage list onto the screen and off again, and fills it with one StageButton
 * per stage found in DataBase. Each button gets this class's GameSceneOpen as its click handler.
 * OpenListScene records the chapter in the DataBase singleton and then rebuilds the buttons. The
 * scroll offset goes through PlayerPrefs key ListScroll: GameSceneOpen saves it before loading the
 * Game scene, and the next rebuild restores it once. The FirstStart key, which MainController sets
 * to 1, drives the second tutorial step here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ListController : MonoBehaviour {
    [SerializeField] RectTransform upMenuRect;                                      // 리스트 화면의 layout - upMenuBg
    [SerializeField] RectTransform scrollMenuRect;                                  // 리스트 화면의 layout - stageScrollView
    [SerializeField] RectTransform stageScrollRect;                                 // stage버튼들 담아둔 scrollview의 rect
    [SerializeField] RectTransform stageBtnParentRect;                              // stage버튼들 담아둘 rect
    [SerializeField] GameObject stageBtnObj;                                        // stage버튼 prefab
    [SerializeField] GameObject stageBtnNoAnimationObj;                             // stage버튼 prefab
    [SerializeField] SpriteRenderer bgSpriteRenderer;                               // background SpriteRenderer
    [SerializeField] Text chapterNameText;                                          // 챕터 명
    [SerializeField] GameObject tutorialFinger;                                     // 튜토리얼 손가락
    List<GameObject> stageBtnSet = new List<GameObject>();                          // stage버튼 gameobject set

    // 챕터 리스트를 눌렀을 때 리스트들을 게임화면으로 올리는 함수
    public void OpenListScene(int listChapterNum) {

        upMenuRect.gameObject.SetActive(true);
        scrollMenuRect.gameObject.SetActive(true);
        // Kills running tweens first, so a close tween still in flight cannot deactivate a panel
        // that is being reopened in its OnComplete.
        DOTween.Kill(upMenuRect);
        DOTween.Kill(scrollMenuRect);

        // Both panels snap off-screen, then slide in together after a 0.5 s delay.
        upMenuRect.anchoredPosition = new Vector2(0, 350);
        scrollMenuRect.anchoredPosition = new Vector2(0, -1450);

        upMenuRect.DOAnchorPosY(140, 0.5f).SetDelay(0.5f);                                        // up화면 초기화
        scrollMenuRect.DOAnchorPosY(-79, 0.5f).SetDelay(0.5f);                                     // scroll화면 초기화

        DataBase.GetInstance.currentChapter = listChapterNum;
        DataBase.GetInstance.CurrentChapterData = DataBase.GetInstance.ChapterDataSet[listChapterNum.ToString()];
        chapterNameText.text = DataBase.GetInstance.CurrentChapterData.GetCurrentLanguageText();

        CreateStageButton(listChapterNum);
    }

    // stage버튼 생성함수
    void CreateStageButton(int listChapterNum) {


        // 스테이지 버튼 초기화
        if (stageBtnSet != null) {
            // Destroys the previous chapter's buttons, so reopening a list does not stack old
            // buttons under the new ones.
            for (int i = 0; i < stageBtnSet.Count; ++i) {
                Destroy(stageBtnSet[i]);
            }
        }
        stageBtnSet.Clear();

        int recordStageNum = 0;

        // Stage keys are consecutive integers that start at the chapter number itself. Chapter
        // 1001 scans keys 1001, 1002 and so on up to 1099, and the first missing key ends the
        // list.
        for (int i = listChapterNum; i < listChapterNum + 99; ++i) {
            // 데이터셋에 스테이지 데이터가 있으면
            if (DataBase.GetInstance.StageDataSet.ContainsKey(i.ToString())) {


                // Chapters below 10000 use one column with rows 310 units apart; stage index 2
                // sits at y = -140 - 310*2 = -760.
                if (listChapterNum < 10000)
                {
                    stageBtnSet.Add(Instantiate(stageBtnObj, stageBtnParentRect));           // 스테이지 버튼 생성
                    stageBtnSet[stageBtnSet.Count - 1].GetComponent<StageButton>().ButtonSetting(i, 0, -140 - 310 * (i - listChapterNum), DataBase.GetInstance.StageDataSet[i.ToString()], GameSceneOpen);       // 스테이지 버튼 세팅

                    // 불러온 챕터 클리어 스테이지 세팅
                    if (i.ToString() == DataBase.GetInstance.currentStage)
                    {
                        // Remembers the row of the last played stage, so the list can scroll back
                        // to it after a clear.
                        recordStageNum = i - listChapterNum;
                    }
                } else
                {
                    stageBtnSet.Add(Instantiate(stageBtnNoAnimationObj, stageBtnParentRect));           // 스테이지 버튼 생성
                    // Chapters from 10000 up use two columns: even indexes go to x = -150, odd
                    // ones to x = 150, and the row is index/2. Index 3 lands at x 150, y -140 -
                    // 310 = -450.
                    int dir = (i - listChapterNum) % 2;
                    int num = (i - listChapterNum) / 2;
                    int x;

                    if (dir == 0)
                    {
                        x = -150;
                    }
                    else
                    {
                        x = 150;
                    }

                    stageBtnSet[stageBtnSet.Count - 1].GetComponent<StageButton>().ButtonSetting(i, x, -140 - 310 * num, DataBase.GetInstance.StageDataSet[i.ToString()], GameSceneOpen);       // 스테이지 버튼 세팅

                    // 불러온 챕터 클리어 스테이지 세팅
                    if (i.ToString() == DataBase.GetInstance.currentStage)
                    {
                        recordStageNum = i - listChapterNum;
                    }
                }

            }
            else {
                if (listChapterNum < 10000)
                {
                    // Sizes the content from the first missing index: with stages 0 to 3 present,
                    // the height is 1200 + 310*4 = 2440. In the two-column branch, integer
                    // division turns index 5 into 2 rows, or 1820.
                    stageScrollRect.sizeDelta = new Vector2(0, 1200 + 310 * (i - listChapterNum));            // scrollview 기본 length 설정
                }
                else
                {
                    stageScrollRect.sizeDelta = new Vector2(0, 1200 + 310 * ((i - listChapterNum)/2));
                }

                // After a clear the list scrolls to the played stage's row. Otherwise it returns
                // to the offset GameSceneOpen saved.
                if (DataBase.GetInstance.gameClear) {
                    if (listChapterNum < 10000)
                    {
                        stageScrollRect.anchoredPosition = new Vector2(0, recordStageNum * 310);
                    }
                    else
                    {
                        stageScrollRect.anchoredPosition = new Vector2(0, recordStageNum/2 * 310);
                    }
                } else {
                    stageScrollRect.anchoredPosition = new Vector2(0, PlayerPrefs.GetFloat("ListScroll"));    
                }
                

                // Both values are reset, so the scroll is restored only on the first list build
                // after returning.
                DataBase.GetInstance.gameClear = false;
                PlayerPrefs.SetFloat("ListScroll", 0);


                // Step two of the tutorial: it shows only on chapter 1001 after the main screen
                // has set FirstStart to 1, and moving the key to 2 keeps it from showing again.
                if (PlayerPrefs.GetInt("FirstStart") == 1 && listChapterNum == 1001)
                {
                    tutorialFinger.SetActive(true);
                    PlayerPrefs.SetInt("FirstStart", 2);
                }
                else
                {
                    tutorialFinger.SetActive(false);
                }
                return;                                                             // 스테이지 버튼 생성 함수 강제 종료
            }
        }
    }


    // 리스트씬 화면 종료함수
    public void CloseListScene() {

        DOTween.Kill(upMenuRect);
        DOTween.Kill(scrollMenuRect);
        // Slides both panels back to the off-screen positions OpenListScene starts from, and
        // deactivates each one when its tween finishes.
        upMenuRect.DOAnchorPosY(350, 0.5f).OnComplete(() => {
            upMenuRect.gameObject.SetActive(false);
        });                                        // up화면 초기화

        scrollMenuRect.DOAnchorPosY(-1450, 0.5f).OnComplete(() => {
            scrollMenuRect.gameObject.SetActive(false);
        });                                        // scroll화면 초기화

    }

    public void GameSceneOpen()
    {
        DOTween.Kill(upMenuRect);
        DOTween.Kill(scrollMenuRect);
        DOTween.Kill(bgSpriteRenderer);
        bgSpriteRenderer.DOFade(0, 1.0f);                                                      // FadeImage fade in

        // This exit takes 1.0 s rather than 0.5 s, to match the background fade.
        upMenuRect.DOAnchorPosY(350, 1.0f).OnComplete(() => {
            upMenuRect.gameObject.SetActive(false);
        });                                        // up화면 초기화

        scrollMenuRect.DOAnchorPosY(-1450, 1.0f).OnComplete(() => {
            // The offset is saved, and the scene is loaded, only once the slide-out finishes.
            // CreateStageButton reads it back when the list is rebuilt.
            PlayerPrefs.SetFloat("ListScroll", stageScrollRect.anchoredPosition.y);
            SceneManager.LoadScene("Game");
        });                                        // scroll화면 초기화
    }
}
