/*
 * Runs a rewarded-ad fairy. A countdown coroutine adds one to a shared reward timer each second;
 * at the show time, the fairy flies across the screen if a reward video is ready, and otherwise
 * AnimationEnd resets the timer and restarts the countdown. The two coroutine handles and
 * isAnimationStart are shared state, and each path stops the running handles before starting new
 * ones. Clicking the fairy shows the ad: completion grants coins through HintButton, cancel only
 * flies the fairy away, and both then restart the countdown. GameEndFunc resets the timer and
 * flies the fairy off without starting a new countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShowRewarFairy : MonoBehaviour  {

    [SerializeField]
    private Button myButton;

    [SerializeField]
    private Image animationImg;                         // 애니메이션 표시 이미지

    [SerializeField]
    private Sprite[] animationSprSet;                   // 애니메이션 표시용 스프라이트 목록

    [SerializeField]
    private RectTransform animationRect;                // 애니메이션 표시 이미지의 Rect

    [SerializeField]
    private HintButton hintButton;                      // 코인버튼 스크립트

    private Coroutine AnimationCoroutine;                // 게임 종료여부에 따른 조건 달성시까지 Delay
    private Coroutine SpriteAnimationRoutine;           // 요정 연출 Sprite 교체

    /// <summary>
    /// Set true by AnimationPlay and false by every end, reward, cancel and game-end path; exposed
    /// read-only through IsAnimationStart.
    /// </summary>
    private bool isAnimationStart;

    public bool IsAnimationStart
    {
        get { return isAnimationStart; }
    }

    // Use this for initialization
    void Start () {
        
        // Puts the fairy at its start position, then begins the countdown, stopping any one
        // already running.
        AnimationReset();

        if (AnimationCoroutine != null)
        {
            StopCoroutine(AnimationCoroutine);
            AnimationCoroutine = null;
        }
        AnimationCoroutine = StartCoroutine(AnimationStartTimeCount());
    }


    private void AnimationReset()
    {
        animationRect.DOKill();
        // Start position for the flight: AnimationPlay moves x from 450 to an absolute -450. The
        // button is re-enabled here because ShowRewardAd disables it.
        animationRect.anchoredPosition = new Vector2(450, -130);
        animationImg.sprite = animationSprSet[0];
        myButton.enabled = true;
    }


    private void AnimationEnd()
    {
        isAnimationStart = false;
        Singleton<DataBase>.GetInstance.RewardShowTimeReset();
        AnimationReset();

        if (AnimationCoroutine != null)
        {
            StopCoroutine(AnimationCoroutine);
            AnimationCoroutine = null;
        }
        if (SpriteAnimationRoutine != null)
        {
            StopCoroutine(SpriteAnimationRoutine);
            SpriteAnimationRoutine = null;
        }
        // AnimationEnd always starts a fresh countdown, so the appear and leave cycle repeats.
        AnimationCoroutine = StartCoroutine(AnimationStartTimeCount());
    }


    private void AnimationPlay()
    {
        if (AnimationCoroutine != null)
        {
            StopCoroutine(AnimationCoroutine);
            AnimationCoroutine = null;
        }
        isAnimationStart = true;
        SpriteAnimationRoutine = StartCoroutine(AnimationSpriteChange());

        // The Y move is relative and yoyo-looped forever, so the fairy bobs between its start
        // height and 50 units lower until killed. The X move is absolute and linear over 20s; if
        // it finishes without a click, AnimationEnd resets and restarts the cycle.
        animationRect.DOAnchorPosY(-50, 3f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetRelative(true);
        animationRect.DOAnchorPosX(-450, 20).SetEase(Ease.Linear).OnComplete(() => {
            AnimationEnd();
        });  
    }


    /// <summary>
    /// 요정 출현 및 광고 시청 버튼 클릭시 콜백 함수
    /// </summary>
    public void ShowRewardAd()
    {
        // In the Windows editor, the ad is skipped and the reward is granted directly.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            RewardFunc();
            return;
        }

        // If no video is ready, nothing happens: the fairy keeps flying and the button stays
        // enabled.
        if(Singleton<GPGSMng>.GetInstance.GetRewardVideoReady())
        {
            Singleton<GPGSMng>.GetInstance.ShowRewardBasedVideo(RewardFunc, CancelFunc);

            if (AnimationCoroutine != null)
            {
                StopCoroutine(AnimationCoroutine);
                AnimationCoroutine = null;
            }

            // Disabling the button blocks repeat clicks while the ad is shown; AnimationReset
            // enables it again.
            myButton.enabled = false;
        }
    }


    /// <summary>
    /// 광고 시청 완료 콜백 함수
    /// </summary>
    public void RewardFunc()
    {
        if (AnimationCoroutine != null)
        {
            StopCoroutine(AnimationCoroutine);
            AnimationCoroutine = null;
        }
        if (SpriteAnimationRoutine != null)
        {
            StopCoroutine(SpriteAnimationRoutine);
            SpriteAnimationRoutine = null;
        }

        isAnimationStart = false;
        // Killing the tweens removes the bob and the 20s flight, so that flight's AnimationEnd
        // callback cannot fire. The exit starts after 0.5s: y goes to an absolute 100, x moves 350
        // to the right, and the fairy spins once over 1s.
        animationRect.DOKill();
        animationRect.DOAnchorPosY(100f, 1f).SetDelay(0.5f);
        animationRect.DOAnchorPosX(350f, 1f).SetRelative(true).SetEase(Ease.InQuad).SetDelay(0.5f);
        animationRect.DORotate(new Vector3(0, 0, 360f), 1f, RotateMode.FastBeyond360).SetDelay(0.5f).OnComplete(() =>
        {
            // Coins are granted only after the exit spin completes; AnimationEnd then restarts the
            // countdown.
            hintButton.GetHintCoinEvent();
            AnimationEnd();
        });
    }


    /// <summary>
    /// 광고 시청 취소, 또는 광고 로드 실패시 콜백 함수
    /// </summary>
    public void CancelFunc()
    {
        if (AnimationCoroutine != null)
        {
            StopCoroutine(AnimationCoroutine);
            AnimationCoroutine = null;
        }
        if (SpriteAnimationRoutine != null)
        {
            StopCoroutine(SpriteAnimationRoutine);
            SpriteAnimationRoutine = null;
        }

        isAnimationStart = false;
        animationRect.DOKill();
        animationRect.DOAnchorPosY(100f, 1f).SetDelay(0.5f);
        animationRect.DOAnchorPosX(350f, 1f).SetRelative(true).SetEase(Ease.InQuad).SetDelay(0.5f);
        // Same exit as a completed ad, but no coins are granted.
        animationRect.DORotate(new Vector3(0, 0, 360f), 1f, RotateMode.FastBeyond360).SetDelay(0.5f).OnComplete(() =>
        {
            AnimationEnd();
        });
    }


    /// <summary>
    /// 새로운 판 진행시 콜백 함수
    /// </summary>
    public void GameEndFunc()
    {
        Singleton<DataBase>.GetInstance.RewardShowTimeReset();
        if (AnimationCoroutine != null)
        {
            StopCoroutine(AnimationCoroutine);
            AnimationCoroutine = null;
        }
        if (SpriteAnimationRoutine != null)
        {
            StopCoroutine(SpriteAnimationRoutine);
            SpriteAnimationRoutine = null;
        }

        isAnimationStart = false;
        animationRect.DOKill();
        animationRect.DOAnchorPosY(100f, 1f);
        // Unlike the ad paths, the moves start without delay and only the spin waits 0.5s, so the
        // callback runs at 1.5s.
        animationRect.DOAnchorPosX(350f, 1f).SetRelative(true).SetEase(Ease.InQuad);
        animationRect.DORotate(new Vector3(0, 0, 360f), 1f, RotateMode.FastBeyond360).SetDelay(0.5f).OnComplete(() =>
        {
            // The fairy is returned to its start position and both handles are cleared, but no new
            // countdown is started here.
            AnimationReset();

            if (AnimationCoroutine != null)
            {
                StopCoroutine(AnimationCoroutine);
                AnimationCoroutine = null;
            }
            if (SpriteAnimationRoutine != null)
            {
                StopCoroutine(SpriteAnimationRoutine);
                SpriteAnimationRoutine = null;
            }
        });
    }


    // 요정 애니메이션 스프라이트 변경
    private IEnumerator AnimationSpriteChange()
    {
        // Cycles every sprite in order at 0.1s per frame, looping until StopCoroutine stops it.
        while (true)
        {
            for (int i = 0; i < animationSprSet.Length; i++)
            {
                animationImg.sprite = animationSprSet[i];
                yield return new WaitForSeconds(0.1f);
            }
        }
    }


    // 광고 보기 버튼 활성화 조건 call back 함수
    private IEnumerator AnimationStartTimeCount()
    {
        // Counts in whole seconds on the stored DataBase value, so progress carries over between
        // countdowns until it is reset; for example, 0 against a show time of 30 takes about 30
        // one-second waits.
        while (Singleton<DataBase>.GetInstance.currentRewardTime < Singleton<DataBase>.GetInstance.RewardShowTime)
        {
            yield return new WaitForSeconds(1f);
            Singleton<DataBase>.GetInstance.currentRewardTime++;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            AnimationPlay();
            yield break;
        }

        if (Singleton<GPGSMng>.GetInstance.GetRewardVideoReady())
        {
            AnimationPlay();
        }
        else
        {
            // When no video is ready at the show time, the timer is reset and the countdown begins
            // again rather than showing the fairy.
            AnimationEnd();
        }
    }
}
