/*
 * A UI row that controls one LineManager. It shows the line's color and its button count, and
 * sends select, remove and recolor clicks to the AdminManager or LineManager. LineManagerSetting
 * binds the row and must be called before any click. It also starts a coroutine that refreshes the
 * count.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineManagerSettingButton : MonoBehaviour
{
    private AdminManager adminManager;
    private LineManager lineManager;

    [SerializeField]
    private Button SelectBtn;
    [SerializeField]
    private Button removeBtn;
    [SerializeField]
    private Button changeColorBtn;
    [SerializeField]
    private Image bgImg;
    [SerializeField]
    private Text myNumText;
    [SerializeField]
    private InputField changeColorInputField;

    public void LineManagerSetting(AdminManager _adminManager, LineManager _lineManager)
    {
        adminManager = _adminManager;
        lineManager = _lineManager;

        bgImg.color = lineManager.LineColor;

        // Listeners are cleared first, so binding the row again does not stack duplicate handlers.
        SelectBtn.onClick.RemoveAllListeners();
        SelectBtn.onClick.AddListener(() => 
        {
            SelectMyLineManager();
        });
        removeBtn.onClick.RemoveAllListeners();
        removeBtn.onClick.AddListener(() =>
        {
            RemoveLineManager();
        });
        changeColorBtn.onClick.RemoveAllListeners();
        changeColorBtn.onClick.AddListener(() =>
        {
            ChangeColorLineManager();
        });

        StartCoroutine(ShowCurrentDotNumCoroutine());
    }
    

    /// <summary>
    /// Two yields per pass, so the count text refreshes every other frame.
    /// </summary>
    System.Collections.IEnumerator ShowCurrentDotNumCoroutine()
    {
        while (true)
        {
            yield return null;

            myNumText.text = lineManager.DrawBtnSet.Count.ToString();
            if(lineManager == null)
            {
                Destroy(gameObject);
            }

            yield return null;
        }
    }
    


    public void SelectMyLineManager()
    {
        adminManager.ChangeSelectedLineManager(lineManager);
    }
    public void RemoveLineManager()
    {
        // The manager and this row are destroyed only when the AdminManager accepts the removal.
        // Otherwise nothing changes.
        if (adminManager.RemoveLineManager(lineManager))
        {
            lineManager.RemoveManager();
            Destroy(gameObject);
        }
    }
    public void ChangeColorLineManager()
    {
        Color newColor;

        // The text is expected without '#': "FF0000" becomes "#FF0000", which parses to red. Text
        // that does not parse leaves both colors unchanged.
        string newColorString = "#" + changeColorInputField.text;
        if (ColorUtility.TryParseHtmlString(newColorString, out newColor))
        {
            bgImg.color = newColor;

            lineManager.ChangeLineColor(newColor);
        }
    }
}
