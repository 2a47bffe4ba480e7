/*
 * A numbered point button that a DrawLineManager creates, labels, colours and drives. The manager
 * sets whether it is clickable and whether it pulses as lines are drawn, and a click calls back
 * into the manager's DrawOneLine. Both the collider and the resting scale come from one size
 * value, and the collider collapses to zero above 0.25 or while the button is disabled. While
 * buttonAnimationCoroutine is non-null, a DOTween routine owns the scale, so ChangeBtnSize only
 * records mySize instead of writing localScale.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class DrawLineBtn : MonoBehaviour
{
    public  enum TEXTPOSITION { None=-1, Right, Left, Up, Down}

    /// <summary>
    /// Static, so this base edge length is shared by every button instance.
    /// </summary>
    private static float myColliderSize = 1;
    /// <summary>
    /// Stays None until a position is applied; ButtonSetting applies the Right default only while
    /// it is still None, so a chosen position survives re-numbering.
    /// </summary>
    private TEXTPOSITION textPosition = TEXTPOSITION.None;
    private bool isBtnOn = true;

    [SerializeField] private BoxCollider myCollider;
    [SerializeField] private TextMesh myText;
    [SerializeField] private TextMesh myOutLineText;
    [SerializeField] private SpriteRenderer myRenderer;
    [SerializeField] private Transform textBoxTransform;
    [SerializeField] private GameObject firstTutorialFingerObj;

    private DrawLineManager drawLineManager;
    private int buttonNumber;
    private Coroutine buttonAnimationCoroutine;
    private float mySize;
   
    private GameObject tutorialFingerObj;

    /// <summary>
    /// A negative size removes the hit area entirely; otherwise the edge is base * (1 + 4 *
    /// bgSize), e.g. bgSize 0.25 gives 1 + 1 = 2.
    /// </summary>
    private void SetColliderSize(float bgSize)
    {        
        if (bgSize < 0)
        {
            myCollider.size = new Vector3(0, 0, 0);
        }
        else
        {
            float newSize = myColliderSize + (bgSize * myColliderSize * 4);
            myCollider.size = new Vector3(newSize, newSize, 1);
        }
    }

    public bool onButtonInteractable {get{ return isBtnOn; }}

    /// <summary>
    /// The label is the zero-based index plus one, so index 0 shows "1"; the manager calls this
    /// again for every button when one is inserted.
    /// </summary>
    public void ButtonSetting(int buttonNumber,DrawLineManager _drawLineManager)
    {
        this.buttonNumber = buttonNumber;
        myText.text = (buttonNumber+1).ToString();
        myOutLineText.text = myText.text;
        drawLineManager = _drawLineManager;
        if (textPosition ==TEXTPOSITION.None)
        {
            ButtonTextPositionSetting(TEXTPOSITION.Right);
        }
    }

    public void TutorialFingerAdd()
    {
        // Parented to the button so it follows its position and scale; btnInteractableFalse
        // destroys it.
        tutorialFingerObj = Instantiate(firstTutorialFingerObj,gameObject.transform);
        tutorialFingerObj.transform.localPosition = new Vector3(0, 0, -1);
    }

    public void ButtonTextPositionSetting(TEXTPOSITION newPosition)
    {
        textPosition = newPosition;
        switch (newPosition)
        {
            case TEXTPOSITION.Right:
                textBoxTransform.localPosition = new Vector3(0.15f, 0, 0);
                myText.anchor = TextAnchor.MiddleLeft;
                myOutLineText.anchor = TextAnchor.MiddleLeft;
                break;
            case TEXTPOSITION.Left:
                textBoxTransform.localPosition = new Vector3(-0.15f, 0, 0);
                myText.anchor = TextAnchor.MiddleRight;
                myOutLineText.anchor = TextAnchor.MiddleRight;
                break;
            case TEXTPOSITION.Up:
                textBoxTransform.localPosition = new Vector3(0, 0.33f, 0);
                myText.anchor = TextAnchor.MiddleCenter;
                myOutLineText.anchor = TextAnchor.MiddleCenter;
                break;
            // Down and any other value, including None, use this below-centre layout.
            default:
                textBoxTransform.localPosition = new Vector3(0, -0.35f, 0);
                myText.anchor = TextAnchor.MiddleCenter;
                myOutLineText.anchor = TextAnchor.MiddleCenter;
                break;
        }
    }

    /// <summary>
    /// Only the sprite and main text are tinted; the outline text keeps its own colour.
    /// </summary>
    public void ButtonColorSetting(Color newColor)
    {
        myRenderer.color = newColor;
        myText.color = newColor;
    }

    public void ChangeBtnSize(float bgSize)
    {
        // Disabled buttons keep their zero collider, since it is only resized while interactable.
        if (isBtnOn)
        {
            if (bgSize > 0.25f)
            {
                SetColliderSize(-1f);
            }
            else
            {
                SetColliderSize(bgSize);
            }
        }
        
        if (bgSize > 0.25f)
        {
            mySize = 1f;
            if(buttonAnimationCoroutine == null)
            {
                gameObject.transform.localScale = Vector3.one;
            }            
        }
        else
        {
            // E.g. bgSize 0.2 gives scale 1.2; mySize is stored either way so the pulse and end
            // tweens scale relative to it.
            mySize = 1f + (bgSize * 1f);
            if(buttonAnimationCoroutine == null)
            {
                gameObject.transform.localScale = new Vector3(mySize, mySize, 1);
            }            
        }
    }

    public void OnClick()
    {
        // Button 0 is the starting point and never draws a line.
        if(buttonNumber == 0)
        {
            return;
        }
        Singleton<SoundManager>.GetInstance.ButtonClick();
        drawLineManager.DrawOneLine();
    }

    public void btnInteractableFalse()
    {
        // A zero-size collider is what makes the button unclickable.
        isBtnOn = false;
        myCollider.size = Vector3.zero;
        if(tutorialFingerObj != null)
        {
            Destroy(tutorialFingerObj);
        }
    }

    public void btnInteractableTrue(float size)
    {
        isBtnOn = true;
        SetColliderSize(size);
    }

    /// <summary>
    /// Once every line is drawn no pulse starts and the handle is cleared, so later size changes
    /// write the scale directly.
    /// </summary>
    public void btnAnimationStart()
    {
        if(buttonAnimationCoroutine != null)
        {
            StopCoroutine(buttonAnimationCoroutine);
        }

        if (drawLineManager.DrawAllLineCheck())
        {
            buttonAnimationCoroutine = null;
            return;
        }
        buttonAnimationCoroutine = StartCoroutine(btnAnimationRoutine());
    }

    /// <summary>
    /// Runs even on buttons that were not pulsing, tweening each back to mySize.
    /// </summary>
    public void btnAnimationEnd()
    {
        if(buttonAnimationCoroutine != null)
        {
            StopCoroutine(buttonAnimationCoroutine);
        }

        buttonAnimationCoroutine = StartCoroutine(btnAnimationEndRoutine());
    }

    private IEnumerator btnAnimationEndRoutine()
    {
        // Killing the running scale tween first keeps two tweens from fighting over the same
        // transform.
        gameObject.transform.DOKill();
        gameObject.transform.DOScale(mySize, 0.9f).SetEase(Ease.InOutQuad);
        yield return new WaitForSeconds(1f);
        buttonAnimationCoroutine = null;
    }

    /// <summary>
    /// Loops until stopped: grows to mySize + 0.2 and back, each 0.9 s tween inside a 1 s wait.
    /// </summary>
    private IEnumerator btnAnimationRoutine()
    {
        while (true)
        {
            gameObject.transform.DOKill();
            gameObject.transform.DOScale(mySize + 0.2f, 0.9f).SetEase(Ease.InOutQuad);
            yield return new WaitForSeconds(1f);
            gameObject.transform.DOKill();
            gameObject.transform.DOScale(mySize, 0.9f).SetEase(Ease.InOutQuad);
            yield return new WaitForSeconds(1f);
        }
    }
}
