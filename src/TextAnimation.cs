/*
 * Animates a row of seven letter images. After a five-second pause, each letter bobs up 5 units
 * and back in turn, and then the cycle repeats. ChangeImageColor fades the text images to a new
 * color one after another.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TextAnimation : MonoBehaviour
{
    public RectTransform img_L;
    public RectTransform img_I;
    public RectTransform img_N;
    public RectTransform img_E;
    public RectTransform img_A;
    public RectTransform img_R;
    public RectTransform img_T;

    public Image[] textImgSet;


    // Use this for initialization
    void Start()
    {
        LoadingAniStart();
    }

    /// <summary>
    /// Running color tweens are killed first, so a new call overrides them. With i * 0.3 s delays,
    /// the fourth image starts at 0.9 s and finishes at 2.4 s.
    /// </summary>
    public void ChangeImageColor(Color newColor) {

        /* 각 목표 이미지마다 애니메이션 실행 */
        for (int i = 0; i < textImgSet.Length; i++) {

            /* 현재 실행하는 애니메이션이 있다면 종료 */
            textImgSet[i].DOKill();

            /* 변수에 따라 애니메이션 실행 */
            textImgSet[i].DOColor(newColor, 1.5f).SetDelay(i * 0.3f);

        }

    }



    void LoadingAniStart() {
        // The two-loop yoyo moves up for 0.5 s and back for 0.5 s, ending at the start position.
        img_L.DOAnchorPosY(img_L.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(5);
        img_I.DOAnchorPosY(img_I.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(5.2f);
        img_N.DOAnchorPosY(img_N.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(5.4f);
        img_E.DOAnchorPosY(img_E.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(5.6f);
        img_A.DOAnchorPosY(img_A.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(6);
        img_R.DOAnchorPosY(img_R.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(6.2f);
        // The last letter runs from 6.4 s to 7.4 s. Its completion calls this method again, which
        // rereads the restored positions and waits another five seconds.
        img_T.DOAnchorPosY(img_T.anchoredPosition.y + 5, 0.5f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(6.4f).OnComplete(delegate () {
            LoadingAniStart();
        });
    }
}
