/*
 * Plays a timed intro with a swinging drawer graphic when the object is enabled, then hands off to
 * nextAnimationObj. OnEnable runs StartAnimation, which reactivates and repositions the drawer,
 * line and image, then starts LoopAnimationStart. After eight seconds the isAnimationEnd flag is
 * raised. The loop then completes its current pass, swings and slides the drawer away, plays the
 * frames once more and disables the object. Unlike the fixed-count variants, every pass walks the
 * whole of animationSprSet.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HardDrawAnimation : MonoBehaviour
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
    private RectTransform drawerRect;
    [SerializeField]
    private Sprite[] animationSprSet;
    [SerializeField]
    private Sprite[] lineSprSet;

    [SerializeField]
    private GameObject nextAnimationObj;

    private RectTransform animationImgRect;
    private RectTransform lineImgRect;
    private Coroutine animationRoutine;

    /// <summary>
    /// Seconds per frame. With 10 sprites, for example, one pass lasts 1.3 s.
    /// </summary>
    private float animationTime = 0.13f;
    private bool isAnimationEnd;

    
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
        // The drawer and line are hidden at the end of a run, so they are shown again here.
        drawerRect.gameObject.SetActive(true);
        lineImg.gameObject.SetActive(true);
        animationImgRect = animationImg.GetComponent<RectTransform>();
        lineImgRect = lineImg.GetComponent<RectTransform>();
        animationImgRect.DOKill();
        lineImgRect.DOKill();

        bgImg.DOKill();
        bgImg.DOFade(1, 2);

        // Stops any tweens that target textImg before its color is changed.
        textImg.DOKill();
        textImg.ChangeImageColor(new Color32(180, 62, 205, 255));

        drawerRect.anchoredPosition = new Vector2(396, -260);
        // Clears the rotation left by the endless swing of the previous run.
        drawerRect.localRotation = Quaternion.Euler(0, 0, 0);

        animationImgRect.anchoredPosition = new Vector2(517, -337);
        lineImgRect.anchoredPosition = new Vector2(604, -257);

        animationRoutine = StartCoroutine(LoopAnimationStart());

    }

    public void EndAnimation()
    {
        isAnimationEnd = true;
    }

    IEnumerator LoopAnimationStart()
    {
        int curPlayNum = 0;
        
        drawerRect.DOKill();
        animationImgRect.DOKill();
        lineImgRect.DOKill();

        // All three move 400 units left from their reset positions over 3 s.
        drawerRect.DOAnchorPosX(-400, 3).SetRelative();
        animationImgRect.DOAnchorPosX(-400, 3).SetRelative();
        lineImgRect.DOAnchorPosX(-400, 3).SetRelative();
        

        // Loops forever, swinging between 0 and -20 degrees for 2 s each way, until it is killed
        // during the exit.
        drawerRect.DORotate(new Vector3(0, 0, -20), 2).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        do
        {
            for(int i = 0; i < animationSprSet.Length; i ++)
            {
                animationImg.sprite = animationSprSet[i];
                // lineSprSet must be at least as long as animationSprSet, because both are read
                // with the same index.
                lineImg.sprite = lineSprSet[i];

                yield return new WaitForSeconds(animationTime);

                curPlayNum = i + 1;

                if (isAnimationEnd)
                {
                    break;
                }
            }
        }
        while (!isAnimationEnd);


        isAnimationEnd = false;

        // Plays the rest of the pass that was under way when the flag was seen.
        for(int i = curPlayNum; i < animationSprSet.Length; i ++)
        {
            animationImg.sprite = animationSprSet[i];
            lineImg.sprite = lineSprSet[i];

            yield return new WaitForSeconds(animationTime);
        }

        
        // Killing the drawer's tweens stops the endless swing before the exit rotation starts.
        drawerRect.DOKill();
        drawerRect.DORotate(new Vector3(0, 0, -70), animationTime * 8);
        // The duration matches the final frame loop: with 10 sprites, 1.3 s.
        drawerRect.DOAnchorPos(new Vector2(-130, -130), animationTime * animationSprSet.Length).SetEase(Ease.OutQuad);
        
        lineImg.sprite = lineSprSet[lineSprSet.Length - 1];

        lineImgRect.DOKill();
        // The line moves to the absolute X 530 over 1.3 s.
        lineImgRect.DOAnchorPosX(530, animationTime * 10).SetEase(Ease.Linear);

        animationImgRect.DOKill();
        animationImgRect.DOAnchorPosX(-425, animationTime * animationSprSet.Length).SetEase(Ease.OutQuad);

        for(int i = 0; i < animationSprSet.Length; i ++)
        {
            animationImg.sprite = animationSprSet[i];

            yield return new WaitForSeconds(animationTime);
        }

        nextAnimationObj.SetActive(true);

        bgImg.DOKill();
        bgImg.DOFade(0, 2);

        // Both are hidden here and shown again by StartAnimation.
        drawerRect.gameObject.SetActive(false);
        lineImgRect.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }
}
