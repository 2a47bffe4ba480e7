/*
 * Manages one editable polyline made of placeable point buttons. LineManagerSetting must be called
 * first: it records the AdminManager, which all instances share, creates a FastLineRenderer under
 * the admin's parent, and resets the state. CreateButton and RemoveButton keep two lists in step,
 * the button components and their positions, and renumber the buttons by index. Every change
 * rebuilds the whole line from consecutive position pairs. GetAllLineInfo writes the color and
 * each button's own string into one text.
 */
using DigitalRuby.FastLineRenderer;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LineManager : MonoBehaviour
{
    /// <summary>
    /// Static, so all managers share it. Only the first LineManagerSetting call sets it, and later
    /// arguments are ignored.
    /// </summary>
    private static AdminManager adminManager = null;
  
    private FastLineRenderer lineRenderer;
    private FastLineRendererProperties props;
    private Color lineColor = new Color();

    /// <summary>
    /// Parallel to drawBtnSet: index i in both lists refers to the same button, so every insert and
    /// remove touches both.
    /// </summary>
    private List<Vector3> linePositionSet = new List<Vector3>();
    private List<DrawLineAdminBtn> drawBtnSet = new List<DrawLineAdminBtn>();

    private int prevLinePositionNum;
    private int currentLinePositionNum;
    /// <summary>
    /// A count of the buttons made. It gives the number of an appended button and matches
    /// drawBtnSet.Count while the two stay in step.
    /// </summary>
    private int currentButtonNum;
    
    public Color LineColor
    {
        get
        {
            return lineColor;
        }
    }
    public List<DrawLineAdminBtn> DrawBtnSet
    {
        get
        {
            return drawBtnSet;
        }
    }
    

    public void LineManagerSetting(AdminManager _adminManager, Color _color)
    {
        if (adminManager == null)
        {
            adminManager = _adminManager;
        }

        // Needs adminManager to be set, so the first call must pass a non-null admin.
        GameObject lineObj = Instantiate(adminManager.LineRendererObj, adminManager.LineParentTransform);
        lineObj.transform.localPosition = Vector3.zero;
        lineObj.transform.localScale = Vector3.one;
        lineRenderer = lineObj.GetComponent<FastLineRenderer>();

        ResetLine(_color);
    }

    
    public void CreateButton(Vector2 createBtnPosition, int addButtonNumber)
    {
        Transform newBtn = Instantiate(adminManager.DrawLineBtnObj, adminManager.BtnParentTransform).transform;
        newBtn.localScale = Vector2.one;
        newBtn.position = new Vector3(createBtnPosition.x, createBtnPosition.y , 0);

        // 0 means append at the end, not insert at the front. Other values insert at that index
        // and renumber every button: with 3 buttons, 2 puts the new one between the old indices 1
        // and 2, and the buttons become 0 to 3.
        if (addButtonNumber == 0)
        {
            drawBtnSet.Add(newBtn.GetComponent<DrawLineAdminBtn>());
            // The world position is stored, and the line is drawn from it.
            linePositionSet.Add(newBtn.position);

            drawBtnSet[drawBtnSet.Count - 1].ButtonSetting(currentButtonNum);
            drawBtnSet[drawBtnSet.Count - 1].ButtonColorSetting(lineColor);
        }
        else
        {
            drawBtnSet.Insert(addButtonNumber, newBtn.GetComponent<DrawLineAdminBtn>());
            linePositionSet.Insert(addButtonNumber, newBtn.position);

            for (int i = 0; i < drawBtnSet.Count; i++)
            {
                drawBtnSet[i].ButtonSetting(i);
                drawBtnSet[i].ButtonColorSetting(lineColor);
            }
        }
        
        currentButtonNum++;

        DrawLine();
    }
    public void RemoveButton(int buttonNum)
    {
        Destroy(drawBtnSet[buttonNum].gameObject);

        // Destroy takes effect at the end of the frame, so the reference can still be matched and
        // removed from the list.
        drawBtnSet.Remove(drawBtnSet[buttonNum]);
        linePositionSet.RemoveAt(buttonNum);
        currentButtonNum--;

        for (int i = 0; i < drawBtnSet.Count; i++)
        {
            drawBtnSet[i].ButtonSetting(i);
            drawBtnSet[i].ButtonColorSetting(lineColor);
        }

        DrawLine();
    }
    /// <summary>
    /// buttonNum is 1-based here, while CreateButton and RemoveButton use 0-based indices.
    /// </summary>
    public void ButtonTextPositionSetting(int buttonNum, DrawLineAdminBtn.TEXTPOSITION textPosition)
    {
        drawBtnSet[buttonNum - 1].ButtonTextPositionSetting(textPosition);
    }
    public void ButtonSizeSetting(float size)
    {
        for (int i = 0; i < drawBtnSet.Count; i++)
        {
            drawBtnSet[i].ChangeBtnSize(size);
        }
    }
    public void ChangeLineColor(Color newColor)
    {
        lineColor = newColor;

        if (drawBtnSet != null)
        {
            for (int i = 0; i < drawBtnSet.Count; i++)
            {
                drawBtnSet[i].ButtonColorSetting(newColor);
            }
        }
        

        DrawLine();
    }


    /// <summary>
    /// Rebuilds the line from scratch, one segment per adjacent pair: n points give n-1 segments,
    /// and 0 or 1 point leaves the line empty. props is created in ResetLine, so drawing needs
    /// LineManagerSetting first.
    /// </summary>
    private void DrawLine()
    {

        lineRenderer.Reset();

        for(int i = 1; i < linePositionSet.Count; i++)
        {
            props.Start = linePositionSet[i - 1];
            props.End = linePositionSet[i];
            props.Color = lineColor;

            lineRenderer.AddLine(props, false, false);
        }

        lineRenderer.Apply();
    }
    private void ResetLine(Color newColor)
    {
        lineColor = newColor;
        currentButtonNum = 0;
        prevLinePositionNum = 0;
        currentLinePositionNum = 0;

        DestroyAllButton();
        linePositionSet.Clear();
        lineRenderer.Reset();

        // Sets the defaults for every segment: radius 0.1 and no joins.
        props = new FastLineRendererProperties();
        props.Radius = 0.1f;
        props.LineJoin = FastLineRendererLineJoin.None;
        props.Color = lineColor;
    }
    private void DestroyAllButton()
    {
        if (drawBtnSet != null)
        {
            for (int i = 0; i < drawBtnSet.Count; i++)
            {
                Destroy(drawBtnSet[i].gameObject);
            }
        }
        drawBtnSet.Clear();
    }


    /// <summary>
    /// Format is "r,g,b|button0|button1...", so pure red with no buttons gives "1,0,0". Invariant
    /// culture keeps '.' as the decimal mark, so the commas stay unambiguous in any locale.
    /// </summary>
    public string GetAllLineInfo()
    {
        // Appending to a null string treats it as empty.
        string allBtnString = null;

        allBtnString += LineColor.r.ToString(CultureInfo.InvariantCulture) + ",";
        allBtnString += LineColor.g.ToString(CultureInfo.InvariantCulture) + ",";
        allBtnString += LineColor.b.ToString(CultureInfo.InvariantCulture);

        for (int i = 0; i < drawBtnSet.Count; i++)
        {
            allBtnString += "|";
            allBtnString += drawBtnSet[i].BtnInfoToString();
        }

        return allBtnString;
    }


    /// <summary>
    /// Destroys the buttons, the renderer object and this manager. After this call the instance can
    /// no longer be used.
    /// </summary>
    public void RemoveManager()
    {
        DestroyAllButton();
        lineRenderer.Reset();

        Destroy(lineRenderer.gameObject);
        Destroy(gameObject);
    }
}
