/*
 * Shows the rating popup as a staged fade-in and closes it with a fade-out. Start raises
 * ClearCount by one and sets RatePopupOn, the key MainController checks so the popup appears only
 * once. Start also registers NextTimeBtn as DataBase's popup-dismiss handler. Both buttons, and
 * that handler, end in ClosePopupEvent, which runs only once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RatePopUP : MonoBehaviour
{
    public GameObject rateObj;                        // 평점 팝업 object

    [SerializeField]
    Image myImg;                                      // 팝업 img
    [SerializeField]
    Image bgImg;                                      // 배경 img
    [SerializeField]
    Image rateBtnImage;                               // 별점주러가기
    [SerializeField]
    Image nextTimeBtnImage;                           // 다음에

    RectTransform myTransform;                        // rectTransfrom
    bool isPopupOn = true;


    void Start()
    {
        DataBase.GetInstance.popupOffDelegate = this.NextTimeBtn;

        bgImg.color = new Color(0, 0, 0, 0);
        myImg.color = new Color(1, 1, 1, 0);
        rateBtnImage.color = new Color(1, 1, 1, 0);
        nextTimeBtnImage.color = new Color(1, 1, 1, 0);

        bgImg.DOFade(0.8f, 1.0f);
        // Timeline: background 0–1 s, panel 1–2 s, rate button 2–3 s, later button 3–4 s.
        myImg.DOFade(1, 1.0f).SetEase(Ease.OutQuad).SetDelay(1.0f);

        rateBtnImage.DOFade(1, 1.0f).SetEase(Ease.OutQuad).SetDelay(2.0f);
        nextTimeBtnImage.DOFade(1, 1.0f).SetEase(Ease.OutQuad).SetDelay(3.0f);

        int count = PlayerPrefs.GetInt("ClearCount");
        count++;
        PlayerPrefs.SetInt("ClearCount", count);
        PlayerPrefs.SetInt("RatePopupOn", 1);
    }


    //별점주러가기 누르면
    public void GoRateBtn()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.alnodex.lineart");
        ClosePopupEvent();
    }

    // 다음에 누르면
    public void NextTimeBtn()

    {
        ClosePopupEvent();
    }

    // 팝업창 연출
    void ClosePopupEvent() {

        // Ignores repeat calls, such as a button tap after the back key already dismissed the
        // popup.
        if (isPopupOn)
        {
            // Unregisters itself so the back key stops targeting a closing popup.
            DataBase.GetInstance.popupOffDelegate = null;

            DOTween.Kill(rateBtnImage);
            DOTween.Kill(nextTimeBtnImage);

            DOTween.Kill(bgImg);
            DOTween.Kill(myImg);

            isPopupOn = false;

            rateBtnImage.DOFade(0, 0.9f);
            nextTimeBtnImage.DOFade(0, 0.9f);
            bgImg.DOFade(0, 0.9f);

            // Deactivation hangs on the panel fade, the longest at 1.0 s against 0.9 s, so every
            // fade has finished first.
            myImg.DOFade(0, 1.0f).OnComplete(() => {
                rateObj.SetActive(false);
            });
        }
        
    }
}
