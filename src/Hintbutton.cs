/*
 * Shows the player's coin count on a bubble button, wires the button's click to the game manager's
 * hint event, and plays a coin-pickup effect that adds coins and then refreshes the button. With
 * zero coins, the button stays clickable only while a reward video is ready; otherwise it is
 * dimmed and gets no listener. A refresh is either immediate or animated (shrink, swap image,
 * regrow), and the button is disabled until the regrow finishes. GetHintCoinEvent credits the
 * coins at once, runs a timed coin animation, then does an animated refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 힌트(코인) 버튼 관리
/// </summary>
public class HintButton : MonoBehaviour {

    [SerializeField]
    private GameManager gameManager;

    [SerializeField]
    private Button hintButton;              // 힌트(코인) 버튼

    [SerializeField]
    private Image bubbleImg;                // 힌트(코인) 스프라이트

    [SerializeField]
    private Text coinNumText;               // 힌트(코인)별 보유 갯수 표시

    [SerializeField]
    private Sprite hintOnBubbleSpr;         // 힌트 표시 스프라이트

    [SerializeField]
    private Sprite hintOffBubbleSpr;        // 힌트 미표시 스프라이트

    [SerializeField]
    private GameObject getCoinEventPanel;   // 코인획득시 이펙트 출력을 위한 패널

    [SerializeField]
    private RectTransform getCoinEventEftRect;     // 코인획득시 출력되는 이펙트 스프라이트


    /// <summary>
    /// With animationOn, the swap happens after a 0.35s shrink, and the button is re-enabled after
    /// a further 0.4s delay plus a 0.35s regrow, about 1.1s in all; without it, the image is
    /// swapped immediately.
    /// </summary>
    public void HintButtonSetting(bool animationOn)
    {
        if (animationOn)
        {
            hintButton.enabled = false;
            // Killing earlier bubble tweens and resetting the scale makes a second call start from
            // full size instead of a half-finished shrink.
            bubbleImg.transform.DOKill();
            bubbleImg.transform.localScale = Vector3.one;

            // 힌트(코인) 클릭 시 버튼 이미지 변경 연출 시작
            bubbleImg.transform.DOScale(0f, 0.35f).SetEase(Ease.InBack).OnComplete(() =>
            {
                CoinButtonImageSetting();

                // 힌트(코인) 클릭 시 버튼 이미지 변경 연출 끝
                bubbleImg.transform.DOScale(1f, 0.35f).SetEase(Ease.OutBack).SetDelay(0.4f).OnComplete(() =>
                {
                    hintButton.enabled = true;
                });
            });
        }
        else
        {
            CoinButtonImageSetting();
        }
    }

    /// <summary>
    /// 보유한 코인 갯수에 따른 힌트(코인) 버튼 이미지 설정.
    /// </summary>
    private void CoinButtonImageSetting()
    {
        // Clearing listeners first keeps repeated refreshes from stacking several HintEvent calls
        // on one click.
        hintButton.onClick.RemoveAllListeners();
        int coinCount = Singleton<DataBase>.GetInstance.Coin;
        // Both colors are reset on every refresh because the no-coin, no-video branch dims them,
        // and a later refresh would otherwise keep that look.
        bubbleImg.color = new Color(1f, 1f, 1f, 1f);
        hintButton.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

        if (coinCount == 0)
        {
            if (Singleton<GPGSMng>.GetInstance.GetRewardVideoReady())
            {
                bubbleImg.sprite = hintOffBubbleSpr;
                coinNumText.text = string.Empty;
                hintButton.onClick.AddListener(() =>
                {
                    gameManager.HintEvent();
                });
            }
            else
            {
                bubbleImg.sprite = hintOffBubbleSpr;
                coinNumText.text = string.Empty;
                // The bubble becomes fully transparent and the button half-gray; no listener is
                // added, so clicks do nothing.
                bubbleImg.color = new Color(1f, 1f, 1f, 0f);
                hintButton.gameObject.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }
        else
        {
            bubbleImg.sprite = hintOnBubbleSpr;
            coinNumText.text = coinCount.ToString();
            hintButton.onClick.AddListener(() =>
            {
                gameManager.HintEvent();
            });
        }
    }

    /// <summary>
    /// 힌트보기로 코인 획득 시 효과 연출
    /// </summary>
    public void GetHintCoinEvent()
    {
        StartCoroutine(GetCoinEvent());
    }
    private IEnumerator GetCoinEvent()
    {
        // Coins are credited before any animation, so the stored count is already updated even if
        // the coroutine is stopped early.
        Singleton<DataBase>.GetInstance.Coin += Singleton<DataBase>.GetInstance.GetCoinNum;
        getCoinEventEftRect.DOKill();
        getCoinEventPanel.SetActive(true);
        getCoinEventEftRect.localScale = Vector3.zero;
        getCoinEventEftRect.anchoredPosition = Vector3.zero;

        // The waits match the tween lengths: 0.5 + 0.6 + 0.8 = 1.9s before the sound and the
        // refresh.
        getCoinEventEftRect.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
        // 동전 크기 조정
        yield return new WaitForSeconds(0.5f);

        getCoinEventEftRect.DOKill();
        getCoinEventEftRect.DOPunchRotation(new Vector3(0f, 0f, 25f), 0.6f, 10, 1f);
        // 동전 좌우 흔들기
        yield return new WaitForSeconds(0.6f);

        getCoinEventEftRect.DOScale(0f, 0.8f).SetEase(Ease.Linear);
        // The coin shrinks while moving to this button's world position, so it appears to fly into
        // the button.
        getCoinEventEftRect.DOMove(this.gameObject.transform.position, 0.8f);
        // 동전 사라지기
        yield return new WaitForSeconds(0.8f);


        Singleton<SoundManager>.GetInstance.playEFT(Singleton<SoundManager>.GetInstance.eft_GetCoin);
        // The animated refresh shows the new count only after the bubble regrows.
        HintButtonSetting(true);
        getCoinEventPanel.SetActive(false);
    }
}
