/*
 * Drives one numbered point of a line in the stage editor. It shows its 1-based number in a text
 * mesh and an outline copy, places that label on one of four sides and tints itself. It also
 * scales with zoom and turns its position and label side into text for saving. A point can be
 * switched off with a punch effect, after which its collider no longer catches raycasts.
 */
using System.Globalization;
using UnityEngine;
using DG.Tweening;

public class DrawLineAdminBtn : MonoBehaviour
{
    public bool onButtonInteractable { get { return isBtnOn; } }

    /// <summary>
    /// Values are written as integers by BtnInfoToString and cast back from ints by the admin code,
    /// so the order Right, Left, Up, Down matters.
    /// </summary>
    public enum TEXTPOSITION { None = -1, Right, Left, Up, Down }

    private int buttonNumber;
    [SerializeField] private BoxCollider myCollider;
    [SerializeField] private TextMesh myText;
    [SerializeField] private TextMesh myOutLineText;
    [SerializeField] private SpriteRenderer myRenderer;
    [SerializeField] private Transform textBoxTransform;

    private TEXTPOSITION textPosition = TEXTPOSITION.None;
    private bool isBtnOn = true;
    /// <summary>
    /// Stores the index and shows index + 1; the default side Right is applied only the first time,
    /// so renumbering keeps a side chosen earlier.
    /// </summary>
    public void ButtonSetting(int buttonNumber)
    {
        this.buttonNumber = buttonNumber;
        myText.text = (buttonNumber + 1).ToString();
        myOutLineText.text = myText.text;
        if (textPosition == TEXTPOSITION.None)
        {
            ButtonTextPositionSetting(TEXTPOSITION.Right);
        }
    }

    /// <summary>
    /// 0 : 오른쪽, 1 : 왼쪽, 2: 위 , 3: 아래
    /// </summary>
    /// <param name="newPosition"></param>
    public void ButtonTextPositionSetting(TEXTPOSITION newPosition)
    {
        textPosition = newPosition;
        // Down and any other value, including None, put the label below the point.
        switch (newPosition)
        {
            case TEXTPOSITION.Right:
                textBoxTransform.localPosition = new Vector3(0.15f, 0f, 0f);
                myText.anchor = TextAnchor.MiddleLeft;
                myOutLineText.anchor = TextAnchor.MiddleLeft;
                break;
            case TEXTPOSITION.Left:
                textBoxTransform.localPosition = new Vector3(-0.15f, 0f, 0f);
                myText.anchor = TextAnchor.MiddleRight;
                myOutLineText.anchor = TextAnchor.MiddleRight;
                break;
            case TEXTPOSITION.Up:
                textBoxTransform.localPosition = new Vector3(0f, 0.33f, 0);
                myText.anchor = TextAnchor.MiddleCenter;
                myOutLineText.anchor = TextAnchor.MiddleCenter;
                break;
            default:
                textBoxTransform.localPosition = new Vector3(0f, -0.35f, 0);
                myText.anchor = TextAnchor.MiddleCenter;
                myOutLineText.anchor = TextAnchor.MiddleCenter;
                break;
        }
    }

    /// <summary>
    /// Only the sprite and the main text take the color; the outline text keeps its own.
    /// </summary>
    public void ButtonColorSetting(Color newColor)
    {
        myRenderer.color = newColor;
        myText.color = newColor;
    }

    private static float myColliderSize = 1.0f;
    /// <summary>
    /// Rates above 0.9 keep scale 1, and lower rates scale to 1 + rate, so 0.5 gives 1.5 while 0.95
    /// gives 1.
    /// </summary>
    public void ChangeBtnSize(float bgSize)
    {
        if (bgSize > 0.9f)
        {
            gameObject.transform.localScale = Vector3.one;
        }
        else
        {
            float sizeRate = 1 + (bgSize * 1);   
            gameObject.transform.localScale = new Vector3(sizeRate, sizeRate, 1);
        }
    }

    /// <summary>
    /// Produces x,y,side with invariant culture so decimals always use a dot, e.g. 1.5,-2,0.
    /// </summary>
    public string BtnInfoToString()
    {
        string resultText = null;
        resultText += this.gameObject.transform.localPosition.x.ToString(CultureInfo.InvariantCulture);
        resultText += ",";
        resultText += this.gameObject.transform.localPosition.y.ToString(CultureInfo.InvariantCulture);
        resultText += ",";
        resultText += ((int)textPosition).ToString();
        return resultText;
    }

    /// <summary>
    /// Kills running tweens before punching the scale, and shrinks the collider to zero so raycasts
    /// stop hitting it.
    /// </summary>
    public void btnInteractableFalse()
    {
        gameObject.transform.DOKill(false);
        gameObject.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0), 0.5f, 10);
        isBtnOn = false;
        myCollider.size = Vector3.zero;
    }
}
