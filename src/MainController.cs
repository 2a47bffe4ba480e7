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

    DataBase.Level curSelectedLevel = DataBase.Level.None;                                  // 현재 선택된 level 상황을 정보로 가짐

    public void SelectedListBtnImageSetting(int selectedLevelNum) {

        if ((int)DataBase.GetInstance.CurrentLevel != selectedLevelNum)
        {
            DataBase.GetInstance.CurrentLevel = (DataBase.Level)selectedLevelNum;
        }

        if (DataBase.GetInstance.CurrentLevel != curSelectedLevel)
        {
            curSelectedLevel = DataBase.GetInstance.CurrentLevel;

            for (int i = 0; i < mainListBtnSet.Length; ++i)
            {
                mainListBtnSet[i].ButtonActiveSetting(i == selectedLevelNum);
            }
        }
    }

    public void OpenMainScene()
    {

        upDecoRect.gameObject.SetActive(true);
        menuRect.gameObject.SetActive(true);

        DOTween.Kill(upDecoRect);
        upDecoRect.anchoredPosition = new Vector2(0, 340);

        float recordScrollRectPosY = PlayerPrefs.GetFloat("MainScroll");
        upDecoRect.DOAnchorPosY(-30 + recordScrollRectPosY, 0.5f).SetEase(Ease.OutQuad).SetDelay(0.5f).OnComplete(() => {
            backGroundMoveScript.enabled = true;
        });

        DOTween.Kill(menuRect);
        menuRect.anchoredPosition = new Vector2(0, -(menuRect.sizeDelta.y + 1000));
        menuRect.DOAnchorPosY(-250.5f, 0.5f).SetEase(Ease.OutQuad).SetDelay(0.5f);

        if (!PlayerPrefs.HasKey("CurrentLevel")) {
            SelectedListBtnImageSetting(0);
        }
        else {
            SelectedListBtnImageSetting(PlayerPrefs.GetInt("CurrentLevel"));
        }

        if (PlayerPrefs.GetInt("FirstStart") == 0)
        {
            tutorialFinger1.SetActive(true);
            PlayerPrefs.SetInt("FirstStart", 1);
        }
        else
        {
            tutorialFinger1.SetActive(false);
        }
        contentsRect.anchoredPosition = new Vector2(0, recordScrollRectPosY);
        PlayerPrefs.SetFloat("MainScroll", 0);
    }


    public void CloseMainScene()
    {
        if (contentsRect.anchoredPosition.y != 0)
        {
            PlayerPrefs.SetFloat("MainScroll", contentsRect.anchoredPosition.y);
        }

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
