/*
 * Manages one coloured polyline: a list of buttons and a parallel list of their world positions,
 * plus its own FastLineRenderer. LineManagerSetting must run first, since it creates the renderer
 * and resets state; CreateButton then appends or inserts points. ClearButtonNum counts segments
 * drawn, so the button at that index is the current point and only the one after it is clickable.
 * DrawOneLine advances one segment with an animation, while DrawSavedLine replays saved progress
 * instantly.
 */
using DigitalRuby.FastLineRenderer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrawLineManager : MonoBehaviour
{
    /// <summary>
    /// Static and set only by the first LineManagerSetting call; every later manager reuses it and
    /// ignores its own argument.
    /// </summary>
    private static GameManager gameManager = null;
    private FastLineRenderer lineRenderer;
    private FastLineRendererProperties props;
    private FastLineRendererProperties animationProps;
    private Color lineColor;

    /// <summary>
    /// Count of created buttons; it supplies the next label and marks completion in
    /// DrawAllLineCheck.
    /// </summary>
    private int currentButtonNum;
    public Color LineColor { get { return lineColor; } }
    private List<Vector3> linePositionSet = new List<Vector3>();
    private List<DrawLineBtn> drawBtnSet = new List<DrawLineBtn>();
    public List<DrawLineBtn> DrawBtnSet{get{return drawBtnSet;} }
    public int ClearButtonNum { get; private set; }


    public void LineManagerSetting(GameManager _gameManager, Color _color)
    {
        if (gameManager == null)
        {
            gameManager = _gameManager;
        }
        GameObject lineObj = Instantiate(gameManager.LineRendererObj, gameManager.LineParentTransform);
        lineObj.transform.localPosition = Vector3.zero;
        lineObj.transform.localScale = Vector3.one;
        lineRenderer = lineObj.GetComponent<FastLineRenderer>();

        ClearButtonNum = 0;
        ResetLine(_color);
    }
    /// <summary>
    /// An index of 0 always appends, so nothing can be inserted in front of the first point; any
    /// other index inserts into both lists and relabels every button, e.g. inserting at 1 among
    /// three makes the new one "2" and the old "2" and "3" become "3" and "4".
    /// </summary>
    public void CreateButton(Vector2 createBtnPosition, int addButtonNumber)
    {
        Transform btn = Instantiate(gameManager.DrawLineBtnObj, gameManager.BtnParentTransform).transform;
        btn.localScale = Vector2.one;
        btn.position = new Vector3(createBtnPosition.x, createBtnPosition.y, 0);
        if (addButtonNumber == 0)
        {
            drawBtnSet.Add(btn.GetComponent<DrawLineBtn>());
            linePositionSet.Add(btn.position);
            drawBtnSet[drawBtnSet.Count - 1].ButtonSetting(currentButtonNum, this);
            drawBtnSet[drawBtnSet.Count - 1].ButtonColorSetting(lineColor);
        }
        else
        {
            drawBtnSet.Insert(addButtonNumber, btn.GetComponent<DrawLineBtn>());
            linePositionSet.Insert(addButtonNumber, btn.position);
            for (int i = 0; i < drawBtnSet.Count; i++)
            {
                drawBtnSet[i].ButtonSetting(i, this);
                drawBtnSet[i].ButtonColorSetting(lineColor);
            }
        }
        currentButtonNum++;
    }
    /// <summary>
    /// buttonNum is one-based, matching the visible labels.
    /// </summary>
    public void ButtonTextPositionSetting(int buttonNum,DrawLineBtn.TEXTPOSITION textPosition)
    {
        drawBtnSet[buttonNum - 1].ButtonTextPositionSetting(textPosition);
    }

    /// <summary>
    /// Enables only index ClearButtonNum + 1, sized from ViewSize, and disables all others; the
    /// current point pulses and the rest settle. After the last point, no index matches and nothing
    /// is enabled.
    /// </summary>
    public void ActiveNextButton()
    {
        for (int i = 0; i < DrawBtnSet.Count; i++)
        {
            if (i == ClearButtonNum + 1)
            {
                DrawBtnSet[i].btnInteractableTrue(gameManager.ViewSize);
            }
            else
            {
                DrawBtnSet[i].btnInteractableFalse();
            }

            if (i == ClearButtonNum)
            {
                DrawBtnSet[i].btnAnimationStart();
            }
            else
            {
                DrawBtnSet[i].btnAnimationEnd();
            }
        }
    }
    public void ButtonSizeSetting(float size)
    {
        for (int i=0;i< drawBtnSet.Count;i++)
        {
            drawBtnSet[i].ChangeBtnSize(size);
        }
    }
    public Vector3 GetCurrentButtonPosition()
    {
        return linePositionSet[ClearButtonNum];
    }

    /// <summary>
    /// Returns false with a zero vector once complete, so callers never read past the last point.
    /// </summary>
    public bool GetNextButtonPosition(out Vector3 nextPosition)
    {
        nextPosition = Vector3.zero;

        if(DrawAllLineCheck())
        {
            return false;
        }
        nextPosition = linePositionSet[ClearButtonNum+ 1];
        return true;
    }

    public void TutorialFingerSetting(int btnNum)
    {
        drawBtnSet[btnNum].TutorialFingerAdd();
    }

    /// <summary>
    /// Complete when the last index is reached; a single button is complete at once (0 == 1 - 1),
    /// and with no buttons this is false.
    /// </summary>
    public bool DrawAllLineCheck()
    {
        if (ClearButtonNum == currentButtonNum - 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void DrawOneLine()
    {
        // The counter moves first so ActiveNextButton shifts the enable and pulse forward, and the
        // save call already sees this segment.
        ClearButtonNum++;
        gameManager.ChangeSelectedLineManager(this);
        ActiveNextButton();
        Vector3 startPos = linePositionSet[ClearButtonNum - 1];
        Vector3 endPos = linePositionSet[ClearButtonNum];
        gameManager.SaveGameInfomation();
        StartCoroutine(LineAnimation(startPos, endPos));
        if (DrawAllLineCheck())
        {
            gameManager.ClearSelectedLineManager();
        }
    }
    /// <summary>
    /// Adds clearNum segments without animation from the current counter, with one Apply and a
    /// single button refresh at the end.
    /// </summary>
    public void DrawSavedLine(int clearNum)
    {
        for(int i = 0; i < clearNum;i++)
        {
            ClearButtonNum++;
            props.Start = linePositionSet[ClearButtonNum - 1];
            props.End = linePositionSet[ClearButtonNum];
            lineRenderer.AddLine(props,false,false);
        }
        lineRenderer.Apply();
        ActiveNextButton();
    }

    /// <summary>
    /// Shared across calls so quick clicks queue up: each animation waits for the total time still
    /// pending from earlier ones.
    /// </summary>
    private float animationDelayTime = 0f;
    private float animationTime = 0.2f;
    private int animationFrame = 50;
    private IEnumerator LineAnimation(Vector3 startPos, Vector3 endPos)
    {
        // Seconds per step; with 0.2 s and 50 frames this is 0.004, giving 51 points at t = i / 50
        // from start to end.
        float LerpNum = animationTime / animationFrame;
        float curDelayTime = animationDelayTime;
        animationDelayTime += animationTime;

        while (curDelayTime > 0f)
        {
            curDelayTime -= Time.deltaTime;
            yield return null;
        }

        List<Vector3> animationList = new List<Vector3>();
        for (int i = 0; i <= animationFrame; i++)
        {
            animationList.Add(Vector3.Lerp(startPos, endPos, i * LerpNum * (1 / animationTime)));
        }

        animationProps = new FastLineRendererProperties();
        animationProps.Color = props.Color;
        animationProps.Radius = props.Radius;
        animationProps.LineJoin = props.LineJoin;
        animationProps.LifeTime.x = Time.timeSinceLevelLoad;
        int currentFrame = 0;
        lineRenderer.AddLine(animationProps, animationList, (_props) =>
        {
            // Each piece's creation time is pushed later by one step and its LifeTime.z shortened,
            // so the temporary line grows along the path.
            animationProps.AddCreationTimeSeconds(LerpNum);
            animationProps.LifeTime.z = animationTime - (LerpNum * currentFrame);
            currentFrame++;
        },false,false);

        props.Start = startPos;
        props.End = endPos; 
        props.LifeTime.x = Time.timeSinceLevelLoad;
        // The permanent segment appears just after the animated pieces finish.
        props.AddCreationTimeSeconds(animationTime + LerpNum);
        lineRenderer.AddLine(props, false, false);
        lineRenderer.Apply();

        float myAnimationTime = animationTime;
        // Drains the shared delay for this animation's duration, then clamps it so it never goes
        // below zero.
        while (myAnimationTime > 0f && animationDelayTime > 0f)
        {
            animationDelayTime -= Time.deltaTime;
            myAnimationTime -= Time.deltaTime;
            yield return null;
        }
        
        if(animationDelayTime < 0f)
        {
            animationDelayTime = 0f;
        }

    }

    /// <summary>
    /// Destroys the buttons before clearing the lists, and rebuilds the base line properties at
    /// radius 0.1 with no joins in the line colour.
    /// </summary>
    private void ResetLine(Color newColor)
    {
        lineColor = newColor;
        currentButtonNum = 0;
        ClearButtonNum = 0;
        DestroyAllButton();
        linePositionSet.Clear();
        lineRenderer.Reset();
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

    public void RemoveManager()
    {
        DestroyAllButton();
        lineRenderer.Reset();
        Destroy(lineRenderer.gameObject);
        Destroy(gameObject);
    }
}
