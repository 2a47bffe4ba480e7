/*
 * Plays a timed frame-and-slide intro when the object is enabled, then hands off to
 * nextAnimationObj. OnEnable starts AnimationRoutine, which calls StartAnimation to reset
 * positions, fade the background in and launch LoopAnimationStart. Eight seconds later
 * EndAnimation sets isAnimationEnd, the flag the loop coroutine polls after every frame. The loop
 * then finishes its current cycle, plays a closing sequence, fades the background out, activates
 * the next object and disables itself.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EasyDrawAnimation : MonoBehaviour, IDrawAnimation
{
    [SerializeField]
    private Image bgImg;
    [SerializeField]
    private TextAnimation textImg;
    [SerializeField]
    private Image animationImg;
    [SerializeField]
    private Image lineImg;
    [SerializeField]
    private Sprite[] animationSprSet;
    [SerializeField]
    private Sprite[] lineSprSet;
    [SerializeField]
    private GameObject nextAnimationObj;
    

    private RectTransform animationImgRect;
    private RectTransform lineImgRect;


    /// <summary>
    /// Seconds each frame is held, so one 7-frame cycle lasts 0.91 s.
    /// </summary>
    private float animationTime = 0.13f;
    private bool isAnimationEnd = false;

    private Coroutine animationRoutine;

    private void OnEnable()
    {
        StartCoroutine(AnimationRoutine());
    }


    IEnumerator AnimationRoutine()
    {
        StartAnimation();

        yield return new WaitForSeconds(8);

        EndAnimation();
    }

    public void StartAnimation()
    {
        lineImg.gameObject.SetActive(true);
        // The rects are cached here because LoopAnimationStart uses them, so StartAnimation must
        // run before the loop.
        animationImgRect = animationImg.GetComponent<RectTransform>();
        lineImgRect = lineImg.GetComponent<RectTransform>();
        animationImgRect.DOKill();
        lineImgRect.DOKill();

        bgImg.DOKill();
        bgImg.DOFade(1, 2);

        textImg.ChangeImageColor(new Color32(80, 117, 255, 255));

        // Positions are reset on every start because the slide tweens are relative and a previous
        // run leaves the images shifted.
        animationImgRect.anchoredPosition = new Vector2(512, -198.5f);
        lineImgRect.anchoredPosition = new Vector2(650, -225f);

        animationRoutine = StartCoroutine(LoopAnimationStart());
    }

    public void EndAnimation()
    {
        isAnimationEnd = true;
    }


    IEnumerator LoopAnimationStart()
    {
        int curPlayNum = 0;

        animationImgRect.DOKill();
        lineImgRect.DOKill();

        // Relative tween, so the image goes from X 512 to 112 over 3 s.
        animationImgRect.DOAnchorPosX(-400, 3).SetRelative();
        lineImgRect.DOAnchorPosX(-400, 3).SetRelative();

        do
        {
            // animationSprSet and lineSprSet each need at least 7 entries.
            for (int i = 0; i < 7; i++)
            {
                animationImg.sprite = animationSprSet[i];
                lineImg.sprite = lineSprSet[i];

                yield return new WaitForSeconds(animationTime);

                curPlayNum = i + 1;

                // The break leaves only the for loop, and the do-while condition then ends the
                // looping; curPlayNum already counts the frame just shown.
                if (isAnimationEnd)
                {
                    break;
                }
            }
        }
        while (!isAnimationEnd);


        // The flag is cleared so the next enable loops again instead of stopping at once.
        isAnimationEnd = false;

        // Finishes the interrupted cycle: for example, curPlayNum 4 plays frames 4 to 6.
        for (int i = curPlayNum; i < 7; i++)
        {
            animationImg.sprite = animationSprSet[i];
            lineImg.sprite = lineSprSet[i];

            yield return new WaitForSeconds(animationTime);
        }

        for (int i = 0; i < 7; i++)
        {
            animationImg.sprite = animationSprSet[i];
            lineImg.sprite = lineSprSet[i];

            yield return new WaitForSeconds(animationTime);
        }

        lineImg.sprite = lineSprSet[lineSprSet.Length - 1];

        // These are absolute targets: the line reaches X 530 in 1.3 s and the image reaches X -425
        // in 2.6 s.
        lineImgRect.DOAnchorPosX(530, animationTime * 10).SetEase(Ease.Linear);
        animationImgRect.DOAnchorPosX(-425, animationTime * 20).SetEase(Ease.OutQuad);

        // Frames from index 7 onward play once, as the closing part.
        for (int i = 7; i < animationSprSet.Length; i++)
        {
            animationImg.sprite = animationSprSet[i];

            yield return new WaitForSeconds(animationTime);
        }

        bgImg.DOKill();
        bgImg.DOFade(0, 2);
        nextAnimationObj.SetActive(true);

        lineImgRect.gameObject.SetActive(false);

        // Disabling stops this object's coroutines, and the next enable starts the whole sequence
        // again through OnEnable.
        gameObject.SetActive(false);
    }
}
