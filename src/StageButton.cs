using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageButton : MonoBehaviour
{
    [SerializeField]
    RectTransform myRect;                                                            // 스테이지 버튼 rect
    [SerializeField]
    Text nameText;                                                                   // 스테이지 버튼 text
    [SerializeField]
    GameObject progressBarObj;                                                       // 진행도를 보여줄 object
    [SerializeField]
    Image progressImg;                                                               // 진행도 이미지
    [SerializeField]
    Image animationImg;                                                              // 플레이시 클리어된 그림을 애니메이션으로 보여줄 이미지
    [SerializeField]
    Button animationPlayBtn;                                                         // 애니메이션 재생 버튼
    [SerializeField] Button gameStartBtn;                                                            // 게임 실제 시작 버튼
    [SerializeField]
    Button retryBtn;                                                                 // 다시하기 버튼
    [SerializeField]
    Image dotNumImg;                                                                 // dot 몇개인지 알려줄 이미지
    [SerializeField]
    Sprite[] dotNumSprSet;                                                           // dot 몇개짜리 이미지인지 종류들
    RectTransform animationImgRect;                                                  // 애니메이션 실제 움직일 rect
    DataBase.StageData myStageData = null;                                           // 담고 있는 스테이지 데이터
    int stageKey = 0;                                                                // 스테이지 번호
    public UnityEngine.Events.UnityAction gameSceneLoadEvent = null;                 // 특정 스테이지 버튼을 눌렀을 때 게임 씬 오픈 함수


    // 버튼 초기 세팅
    public void ButtonSetting(int _stageKey, float _xPos, float _yPos, DataBase.StageData _myStageData, UnityEngine.Events.UnityAction _gameSceneLoadEvent)
    {
        this.stageKey = _stageKey;
        this.myStageData = _myStageData;
        gameSceneLoadEvent = _gameSceneLoadEvent;
        // This is cached here for the coroutine, so ButtonSetting must run before AnimationPlay.
        animationImgRect = this.animationImg.gameObject.GetComponent<RectTransform>();
        this.myRect.localScale = Vector3.one;
        myRect.anchoredPosition = new Vector3(_xPos, _yPos, 0);

        if (dotNumImg != null) {
            // Under 200 dots uses the first sprite, 200 to 299 the second, and 300 or more the
            // third, so dotNumSprSet needs three entries.
            if (myStageData.dotNumber < 200) {
                this.dotNumImg.sprite = dotNumSprSet[0];
            }
            else if (myStageData.dotNumber >= 200 && myStageData.dotNumber < 300) {
                this.dotNumImg.sprite = dotNumSprSet[1];
            }
            else
            {
                this.dotNumImg.sprite = dotNumSprSet[2];
            }
        }

        ProgressSetting();
    }

    // 스테이지 진행도에 따른 버튼들의 셋팅 - 이전 스테이지를 클리어했는지 여부
    void ProgressSetting()
    { 
        if (myStageData == null) {
            return;
        }

        progressImg.fillAmount = DataBase.GetInstance.GetStageProgress(stageKey.ToString());

        // 진행도가 1이면 done
        if (progressImg.fillAmount == 1 || DataBase.GetInstance.isTestMode) 
        {

            // Without animation frames, the picture is loaded from Resources/Pictures by
            // imageName.
            if (myStageData.animationSprSet == null)
            {
                this.animationImg.sprite = Resources.Load("Pictures/" + myStageData.imageName, typeof(Sprite)) as Sprite;            // 결과 그림
            }
            else
            {
                this.animationImg.sprite = myStageData.animationSprSet[0];            // 결과 그림
            }

            // NameLanguageSet is indexed by the SystemLanguage value, so its order must follow
            // that enum.
            this.nameText.text = myStageData.NameLanguageSet[(int)DataBase.GetInstance.SystemLanguage];                       // 결과 그림이 나타내는 한글 이름
            
            
            // Below 10000 a finished stage cannot be started from the main button, only through
            // retry. At 10000 and above it stays startable.
            if (stageKey < 10000)
            {
                gameStartBtn.enabled = false;
            }
            retryBtn.gameObject.SetActive(true);                                         // 다시하기버튼 on
            progressBarObj.SetActive(false);                                             // 진행도바 off
            animationPlayBtn.gameObject.SetActive(true);                                 // 애니메이션 재생 버튼 on
        }

        // 진행도가 1이 아니면 not done
        else
        { 
            this.animationImg.sprite = Resources.Load("Pictures/" + myStageData.imageName, typeof(Sprite)) as Sprite;          // 컬러링용 그림
            this.nameText.text = "?";                                                // 스테이지 이름
            retryBtn.gameObject.SetActive(false);                                    // 다시하기버튼 off

            gameStartBtn.enabled = true;
            // 진행도가 0 초과면
            if (progressImg.fillAmount != 0)
            {
                progressBarObj.SetActive(true);                                      // 진행도바 on
            }

            // 진행도가 0이면
            else
            {
                progressBarObj.SetActive(false);                                     // 진행도바 off
            }
            animationPlayBtn.gameObject.SetActive(false);                            // 애니메이션 재생 버튼 off
        }
    }


    // 애니메이션 재생하는 버튼 클릭 -> 애니메이션 재생 코루틴 콜
    public void AnimationPlay()
    {
        if (myStageData.animationSprSet == null)
        {
            return;
        }

        SoundManager.GetInstance.ButtonClick();
        StartCoroutine(AnimationPlayRoutine());

    }

    // 실제로 애니메이션을 재생하는 함수
    IEnumerator AnimationPlayRoutine()
    {
        // The play button is hidden during playback so a second coroutine cannot start on the same
        // rect.
        animationPlayBtn.gameObject.SetActive(false);

        DOTween.Kill(animationImgRect);
        animationImgRect.anchoredPosition = Vector2.zero;

        // 애니메이션 방향
        if (myStageData.animationDir != 0)
        {

            // Motion starts after animationStartNum frames at 0.1 s each and lasts for the
            // remaining frames. For 12 frames starting at 4, delay is 0.4 s and play is 0.8 s.
            float delay = myStageData.animationStartNum * 0.1f;
            float playTime = (myStageData.animationSprSet.Length - myStageData.animationStartNum) * 0.1f;

            // 오른쪽으로 이동
            if (myStageData.animationDir == 1)
            {
                animationImgRect.DOAnchorPosX(530, playTime).SetEase(Ease.InQuad).SetDelay(delay);
            }
            // 왼쪽으로 이동
            else if (myStageData.animationDir == 2)
            {
                animationImgRect.DOAnchorPosX(-530, playTime).SetEase(Ease.InQuad).SetDelay(delay);

                // 몸통 스테이지의 경우엔 몰래 팔애니를 추가함.
                if (myStageData.key == 1001)
                {
                    // For stage 1001 the image rises and tilts over the first 40% of playTime.
                    // After a further 30% wait it returns over 20%, finishing at 90% of playTime
                    // after the delay.
                    animationImgRect.DOAnchorPosY(20, playTime * 0.4f).SetEase(Ease.OutQuad).SetDelay(delay);

                    // 맨 밑의 SetDelay는 wave 애니메이션 느낌 주려고 넣은 것.
                    animationImgRect.DOLocalRotate(new Vector3(0, 0, -20), playTime * 0.4f).SetEase(Ease.OutQuad).SetDelay(delay).OnComplete(()=> {
                        animationImgRect.DOAnchorPosY(0, playTime * 0.2f).SetEase(Ease.InQuad).SetDelay(playTime * 0.3f);

                        // 맨 밑의 SetDelay는 wave 애니메이션 느낌 주려고 넣은 것.
                        animationImgRect.DOLocalRotate(new Vector3(0, 0, 0), playTime * 0.2f).SetEase(Ease.InQuad).SetDelay(playTime * 0.3f);
                    });
                }
                
            }
            // 위로 이동
            else if (myStageData.animationDir == 3)
            {
                animationImgRect.DOAnchorPosY(-280, playTime).SetEase(Ease.InQuad).SetDelay(delay);
            }
            // 아래로 이동
            else if (myStageData.animationDir == 4)
            {
                animationImgRect.DOAnchorPosY(280, playTime).SetEase(Ease.InQuad).SetDelay(delay);
            }
        }

        // 실제 그림 바꾸는 부분
        for (int i = 0; i < myStageData.animationSprSet.Length; ++i)
        {
            // Each frame shows for 0.1 s, matching the per-frame time used for the motion above.
            animationImg.sprite = myStageData.animationSprSet[i];

            yield return new WaitForSeconds(0.1f);

        }

        // The last frame holds 0.5 s. Then the first frame and the position are restored, so the
        // button returns to its still image.
        yield return new WaitForSeconds(0.5f);
        animationImg.sprite = myStageData.animationSprSet[0];

        DOTween.Kill(animationImgRect);
        animationImgRect.anchoredPosition = Vector2.zero;

        animationPlayBtn.gameObject.SetActive(true);
    }

    // 스테이지 버튼 누르면 게임 씬 오픈 연출 및 데이터 세팅
    public void OnClick()
    {
        // This is set before the load event runs. MainController treats a non-empty value as the
        // cue to reopen this chapter's list.
        DataBase.GetInstance.currentStage = stageKey.ToString(); // 여기서 다른 씬에 현재 스테이지의 데이터벨류 전달

        if (gameSceneLoadEvent != null)
        {
            SoundManager.GetInstance.ButtonClick();
            gameSceneLoadEvent();                                   // ListController.GameSceneOpen()
        }
    }

}
