/*
 * Plays a looping loading animation: seven letter images hop one after another while the lower
 * image cycles through sprite frames. CloseLoadingImg shrinks the object and then hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class LoadingObj : MonoBehaviour
{
    public RectTransform img_L;
    public RectTransform img_O;
    public RectTransform img_A;
    public RectTransform img_D;
    public RectTransform img_I;
    public RectTransform img_N;
    public RectTransform img_G;

    public Image loadingImg;              // 로딩 이미지 (하단)
    public Sprite[] loadingImgAnimationSprSet;

    // Use this for initialization
    IEnumerator Start()
    {
        LoadingAniStart();           // 상단 이미지 애니메이션
        StartCoroutine(LoadingAnimationPlayRoutine()); // 하단 이미지 루틴애니메이션
        // Start ends after this wait, but the started coroutine and tweens keep running.
        yield return new WaitForSeconds(0.5f);
    }

    /* 로딩 이미지 애니메이션 루틴 */
    IEnumerator LoadingAnimationPlayRoutine() {

        while (true) {
            // 루틴 애니메이션
            for (int i = 0; i < loadingImgAnimationSprSet.Length; i++) {
                loadingImg.sprite = loadingImgAnimationSprSet[i];

                yield return new WaitForSeconds(0.1f);

            }
        }
    }

    void LoadingAniStart() {
        // Each letter jumps 20 units and lands back at its current position in 0.5 s. Each one
        // starts 0.2 s after the previous letter.
        img_L.DOJumpAnchorPos(img_L.anchoredPosition, 20, 1, 0.5f);
        img_O.DOJumpAnchorPos(img_O.anchoredPosition, 20, 1, 0.5f).SetDelay(0.2f);
        img_A.DOJumpAnchorPos(img_A.anchoredPosition, 20, 1, 0.5f).SetDelay(0.4f);
        img_D.DOJumpAnchorPos(img_D.anchoredPosition, 20, 1, 0.5f).SetDelay(0.6f);
        img_I.DOJumpAnchorPos(img_I.anchoredPosition, 20, 1, 0.5f).SetDelay(0.8f);
        img_N.DOJumpAnchorPos(img_N.anchoredPosition, 20, 1, 0.5f).SetDelay(1f);
        // The last letter runs from 1.2 s to 1.7 s, and its completion restarts the whole
        // sequence.
        img_G.DOJumpAnchorPos(img_G.anchoredPosition, 20, 1, 0.5f).SetDelay(1.2f).OnComplete(delegate () {
            LoadingAniStart();
        });
    }

    public void CloseLoadingImg() {
        // The 0.5 s InBack shrink finishes before deactivation, which also stops the sprite
        // coroutine.
        this.gameObject.GetComponent<RectTransform>().DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(delegate () {
            this.gameObject.SetActive(false);
        });

    }

}
