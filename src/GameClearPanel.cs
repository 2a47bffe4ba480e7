/*
 * Runs the level-clear intro: the panel fades in over 1 s after a 3.5 s delay and then plays the
 * clear sound. The list and next buttons grow from zero at 4 s and 4.3 s and become clickable only
 * when their own tween finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameClearPanel : MonoBehaviour
{
    [SerializeField] private CanvasGroup clearPanelCanvasGroup;
    [SerializeField] private Button nextBtn;
    [SerializeField] private Button listBtn;
    [SerializeField] private RectTransform trophyRect;

    public void ClearEventStart()
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        clearPanelCanvasGroup.alpha = 0;
        clearPanelCanvasGroup.DOFade(1f, 1f).SetDelay(3.5f).OnComplete(delegate ()
        {
            Singleton<SoundManager>.GetInstance.playEFT(Singleton<SoundManager>.GetInstance.eft_Game_Clear);
        });
        
        nextBtn.interactable = false;
        listBtn.interactable = false;
        nextBtn.transform.localScale = Vector2.zero;
        listBtn.transform.localScale = Vector2.zero;

        listBtn.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(4f).OnComplete(delegate ()
        {
            listBtn.interactable = true;
        });

        nextBtn.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(4.3f).OnComplete(delegate ()
        {
            nextBtn.interactable = true;
        });
    }

    public void ClearEventPanelClose()
    {
        // Killing the fade first stops a pending delayed fade-in, and its sound callback, from
        // overriding this 0.3 s fade-out.
        clearPanelCanvasGroup.DOKill();
        clearPanelCanvasGroup.DOFade(0, 0.3f);
        
    }
}
