/*
 * Runs an in-scene stage editor. Touch or mouse gestures pan and zoom an orthographic camera. A
 * finished tap adds a numbered point to the selected line, or, with Left Alt held, removes the
 * point under the pointer, and keyboard keys choose which side a point's label sits on. Lines are
 * LineManager instances kept in lineManagerSet, and selectedLineManager receives each create,
 * delete and label edit. Zooming and point creation rescale all points through SizeSetting. Stages
 * are written to and read back from an XML resource keyed by the stage-key input field, and a
 * coroutine previews the clear animation from the animation input fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdminManager : MonoBehaviour
{
    [SerializeField] private Camera mainCamera;
    public GameObject DrawLineBtnObj { get { return drawLineBtnObj; } }
    [SerializeField] private GameObject lineManagerObj;
    [SerializeField] private GameObject drawLineBtnObj;
    [SerializeField] private GameObject lineRendererObj;
    public GameObject LineRendererObj { get { return lineRendererObj; } }
    [SerializeField] private Transform btnParentTransform;
    public Transform BtnParentTransform { get { return btnParentTransform; } }
    [SerializeField] private Transform lineParentTransform;
    public Transform LineParentTransform { get { return lineParentTransform; } }

    [SerializeField] private GameObject lineManagerOptionBtnObj;
    [SerializeField] private RectTransform lineManagerOptionBtnParentObj;
    [SerializeField] private SpriteRenderer bgImageSpriteRenderer;
    [SerializeField] private SpriteRenderer clearAnimationSpriteRenderer;
    [SerializeField] private InputField addButtonNumberInputField;
    [SerializeField] private InputField currentStageKeyInPutField;

    /// <summary>
    /// Orthographic size bounds for the camera: 100 is fully zoomed out and is also the divisor in
    /// SizeSetting, while 4.8 is the closest zoom allowed.
    /// </summary>
    private float maxZoomOutSize = 100f;
    private float maxZoomInSize = 4.8f;
    /// <summary>
    /// Screen-space focus captured when a pinch begins; each later zoom step keeps the world point
    /// under this spot fixed, not the pinch's current focus.
    /// </summary>
    private Vector2 startZoomPos = Vector2.zero;

    private DigitalRubyShared.PanGestureRecognizer panGesture;
    private DigitalRubyShared.ScaleGestureRecognizer scaleGesture;
    private DigitalRubyShared.TapGestureRecognizer tapGesture;

    /// <summary>
    /// Every line in the stage; SaveStageData writes one attribute per entry in list order, so
    /// index i becomes attribute "line" + i.
    /// </summary>
    private List<LineManager> lineManagerSet = new List<LineManager>();
    /// <summary>
    /// Target of point creation, deletion and label moves; it is switched by creating a line, by
    /// ChangeSelectedLineManager or by RemoveLineManager.
    /// </summary>
    private LineManager selectedLineManager;

    void Start()
    {
        // Zoom gesture: the tiny threshold lets pinches register almost at once, and its updates
        // go to Scale_Updated.
        scaleGesture = new DigitalRubyShared.ScaleGestureRecognizer();
        scaleGesture.ZoomSpeed = 2.0f;
        scaleGesture.StateUpdated += Scale_Updated;
        scaleGesture.ScaleThresholdPercent = 0.001f;
        DigitalRubyShared.FingersScript.Instance.AddGesture(scaleGesture);

        // One or two fingers pan, so a two-finger pinch also drives Pan_Updated while it zooms.
        panGesture = new DigitalRubyShared.PanGestureRecognizer();
        panGesture.MinimumNumberOfTouchesToTrack = 1;
        panGesture.MaximumNumberOfTouchesToTrack = 2;
        panGesture.StateUpdated += Pan_Updated;
        DigitalRubyShared.FingersScript.Instance.AddGesture(panGesture);

        tapGesture = new DigitalRubyShared.TapGestureRecognizer();
        DigitalRubyShared.FingersScript.Instance.AddGesture(tapGesture);
        tapGesture.StateUpdated += TapGestureCallback;
        // Outside the Windows editor the mouse pointer is not treated as a finger, so only real
        // touches drive the gestures there.
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            DigitalRubyShared.FingersScript.Instance.TreatMousePointerAsFinger = false;
        }
        // Lets the gesture library ask whether UI has captured the active touches before it treats
        // them as stage input.
        DigitalRubyShared.FingersScript.Instance.CaptureGestureHandler = CaptureGestureHandler;

        // Sets the UI drag threshold to half a centimetre in pixels: at 160 dpi, 0.5 * 160 / 2.54
        // gives 31 pixels. Screen.dpi reports 0 when unknown, which makes the threshold 0.
        EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);

        // Starts with an empty stage holding one black line.
        CreateStage();
    }

    /// <summary>
    /// Total point count across all lines, saved as dotNumber; lines holding 5 and 3 points give 8.
    /// </summary>
    private int GetAllDotNumber()
    {
        int resultNumber = 0;
        for (int i = 0; i < lineManagerSet.Count; i++)
        {
            resultNumber += lineManagerSet[i].DrawBtnSet.Count;
        }
        return resultNumber;
    }

    #region ChangeToBM 버튼 위치 설정

    /// <summary>
    /// Editor shortcuts: D, A, S and W put a label right, left, below or above its point, with the
    /// target point chosen as in ButtonPositionSetting.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            ButtonPositionSetting((int)DrawLineAdminBtn.TEXTPOSITION.Right);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            ButtonPositionSetting((int)DrawLineAdminBtn.TEXTPOSITION.Left);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            ButtonPositionSetting((int)DrawLineAdminBtn.TEXTPOSITION.Down);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            ButtonPositionSetting((int)DrawLineAdminBtn.TEXTPOSITION.Up);
        }
    }

    #endregion

    public void ChangeSelectedLineManager(LineManager selectLineManager)
    {
        selectedLineManager = selectLineManager;
    }

    /// <summary>
    /// Refuses to remove the last remaining line and returns false; otherwise it drops the line
    /// from the list and selects the first line left. The line's objects are not destroyed here.
    /// </summary>
    public bool RemoveLineManager(LineManager lineManager)
    {
        if (lineManagerSet.Count == 1)
        {
            return false;
        }
        lineManagerSet.Remove(lineManager);
        selectedLineManager = lineManagerSet[0];
        return true;
    }

    /// <summary>
    /// Converts zoom into a rate passed to every line: orthographic size 50 gives 0.5, and the
    /// clamps keep the rate between 0.048 and 1.
    /// </summary>
    private void SizeSetting()
    {
        float sizeRate = mainCamera.orthographicSize / maxZoomOutSize;

        if (lineManagerSet != null)
        {
            for (int i = 0; i < lineManagerSet.Count; i++)
            {
                lineManagerSet[i].ButtonSizeSetting(sizeRate);
            }
        }
    }

    /// <summary>
    /// Adds a point at a world position to the selected line. An empty insert field passes 0.
    /// Otherwise the field is parsed, with text that doesn't parse also yielding 0, and is then
    /// cleared so the number applies to one point only. Sizes are refreshed so the new point
    /// matches the current zoom.
    /// </summary>
    private void CreateButton(Vector2 createBtnPosition)
    {
        if (addButtonNumberInputField.text == string.Empty)
        {
            selectedLineManager.CreateButton(createBtnPosition, 0);
        }
        else
        {
            int insertNum = 0;
            int.TryParse(addButtonNumberInputField.text, out insertNum);
            selectedLineManager.CreateButton(createBtnPosition, insertNum);
            addButtonNumberInputField.text = string.Empty;
        }
        SizeSetting();
    }


    #region index 정보 받는 파트
    /// <summary>
    /// Removes the point under the pointer only if it is tagged DrawLineBtn and belongs to the
    /// selected line; points of other lines are ignored.
    /// </summary>
    private void DeleteButton()
    {
        GameObject resultObj = GetClickedObject();
        if (resultObj == null)
        {
            return;
        }

        if (resultObj.tag == "DrawLineBtn")
        {
            for (int i = 0; i < selectedLineManager.DrawBtnSet.Count; ++i)
            {
                if (selectedLineManager.DrawBtnSet[i].gameObject == resultObj)
                {
                    selectedLineManager.RemoveButton(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Casts a 3D physics ray from the camera through the first touch, or through the mouse in the
    /// Windows editor, and returns the hit collider's object, or null when nothing is hit.
    /// </summary>
    private GameObject GetClickedObject()
    {
        RaycastHit hit;
        Ray ray;

        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }

        if (Physics.Raycast(ray.origin, ray.direction * 100, out hit))
        {
            return hit.collider.gameObject;
        }
        else
        {
            return null;
        }
    }

    #endregion

    /// <summary>
    /// Resets to a fresh stage: the camera and lines are cleared first, then one default line is
    /// added and sized for the reset zoom.
    /// </summary>
    private void CreateStage()
    {
        RemoveAllStageInfomation();
        CreateLineManager();
        SizeSetting();
    }


    #region StageManger

    /// <summary>
    /// 스테이지에 저장된 정보 전부 제거
    /// </summary>
    private void RemoveAllStageInfomation()
    {
        // Fully zoomed out and centred on the origin at z -10.
        mainCamera.orthographicSize = maxZoomOutSize;
        mainCamera.transform.position = new Vector3(0, 0, -10f);
        addButtonNumberInputField.text = string.Empty;
        // Each line tears down its own objects through RemoveManager before the list is emptied;
        // selectedLineManager keeps pointing at a removed line until a new one is created.
        if (lineManagerSet != null)
        {
            for (int i = 0; i < lineManagerSet.Count; ++i)
            {
                lineManagerSet[i].RemoveManager();
            }
            lineManagerSet.Clear();
        }
    }

    /// <summary>
    /// 기본 라인 생성
    /// </summary>
    private void CreateLineManager()
    {
        // The new line becomes the selected one at once, so the CreateButton calls that follow go
        // to it.
        selectedLineManager = Instantiate(lineManagerObj).GetComponent<LineManager>();
        selectedLineManager.LineManagerSetting(this, Color.black);
        lineManagerSet.Add(selectedLineManager);

        // Each line gets a matching option button under the option-button panel, and its local
        // scale is reset to one after parenting.
        LineManagerSettingButton curSettingButton = Instantiate(lineManagerOptionBtnObj, lineManagerOptionBtnParentObj).GetComponent<LineManagerSettingButton>();
        curSettingButton.gameObject.transform.localScale = Vector3.one;
        curSettingButton.LineManagerSetting(this, selectedLineManager);
    }

    /// <summary>
    /// 라인 생성하는데 색깔 설정
    /// </summary>
    /// <param name="lineColor"></param>
    private void CreateLineManager(Color lineColor)
    {
        // Same as the overload above but with a caller-chosen color; LoadStageData uses it to
        // rebuild saved lines.
        selectedLineManager = Instantiate(lineManagerObj).GetComponent<LineManager>();
        selectedLineManager.LineManagerSetting(this, lineColor);
        lineManagerSet.Add(selectedLineManager);

        LineManagerSettingButton curSettingButton = Instantiate(lineManagerOptionBtnObj, lineManagerOptionBtnParentObj).GetComponent<LineManagerSettingButton>();
        curSettingButton.gameObject.transform.localScale = Vector3.one;
        curSettingButton.LineManagerSetting(this, selectedLineManager);
    }

    #endregion

    /// <summary>
    /// Reports true when the pointer is over a UI object, checking touch id 0 and then the mouse
    /// pointer. It never returns null.
    /// </summary>
    private static bool? CaptureGestureHandler(GameObject obj)
    {
        // called to check if a UI component has captured the active touches
        return EventSystem.current.IsPointerOverGameObject(0) || EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Moves the camera by the world-space distance between the previous and the current focus
    /// point, so the content stays under the finger. It also runs during a pinch because of the
    /// two-finger pan.
    /// </summary>
    private void Pan_Updated(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (scaleGesture.State == DigitalRubyShared.GestureRecognizerState.Executing || panGesture.State == DigitalRubyShared.GestureRecognizerState.Executing)
        {
            Vector3 prevWorldPos = Camera.main.ScreenToWorldPoint(new Vector2((panGesture.FocusX - panGesture.DeltaX), (panGesture.FocusY - panGesture.DeltaY)));
            Vector3 nextWorldPos = Camera.main.ScreenToWorldPoint(new Vector2(panGesture.FocusX, panGesture.FocusY));
            mainCamera.transform.position = mainCamera.transform.position + (prevWorldPos - nextWorldPos);
        }
    }

    /// <summary>
    /// On pinch start the focus is remembered. During the pinch the size is divided by the scale
    /// multiplier, so a multiplier of 2 turns size 40 into 20 and zooms in. The size is clamped to
    /// 4.8..100, and the camera is shifted by how far the world point under the start focus moved,
    /// so the zoom centres on where the pinch began. Point sizes are refreshed afterwards.
    /// </summary>
    private void Scale_Updated(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (scaleGesture.State == DigitalRubyShared.GestureRecognizerState.Began)
        {
            startZoomPos = new Vector2(scaleGesture.FocusX, scaleGesture.FocusY);
        }
        else if (scaleGesture.State == DigitalRubyShared.GestureRecognizerState.Executing)
        {
            Vector3 oldWorldPos = Camera.main.ScreenToWorldPoint(startZoomPos);
            mainCamera.orthographicSize *= (1.0f / scaleGesture.ScaleMultiplier);
            if (mainCamera.orthographicSize > maxZoomOutSize)
            {
                mainCamera.orthographicSize = maxZoomOutSize;
            }
            else if (mainCamera.orthographicSize < maxZoomInSize)
            {
                mainCamera.orthographicSize = maxZoomInSize;
            }
            Vector3 newWorldPos = Camera.main.ScreenToWorldPoint(startZoomPos);
            Vector3 delta = oldWorldPos - newWorldPos;
            mainCamera.transform.position = mainCamera.transform.position + delta;
            SizeSetting();
        }
    }

    /// <summary>
    /// Acts only once a tap has ended: with Left Alt held it deletes the point under the pointer,
    /// otherwise it converts the tap's screen position to world space and adds a point there.
    /// </summary>
    private void TapGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == DigitalRubyShared.GestureRecognizerState.Ended)
        {
            if (Input.GetKey(KeyCode.LeftAlt))
            {
                DeleteButton();
            }
            else
            {
                CreateButton(Camera.main.ScreenToWorldPoint(new Vector2(gesture.FocusX, gesture.FocusY)));
            }
        }
    }

    /// <summary>
    /// Keeps two preview coroutines from running at once; each exit path of
    /// ClearAnimationPlayRoutine clears it again.
    /// </summary>
    private bool isAnimationStart = false;
    public void AnimationTestRoutineStart()
    {
        if (isAnimationStart == false)
        {
            isAnimationStart = true;
            StartCoroutine(ClearAnimationPlayRoutine());
        }
    }

    [Header("애니메이션 관련 인풋필드")]
    [SerializeField] private InputField input_animationFrame;
    [SerializeField] private InputField input_animationOrder;
    [SerializeField] private InputField input_animationStartNum;
    [SerializeField] private InputField input_animationDir;
    /// <summary>
    /// Previews the clear animation. The background is hidden and the animation sprite is shown at
    /// full opacity. Frames are loaded by name from Resources and shown 0.1 s each while DOTween
    /// moves the sprite, and after a 0.2 s pause everything is reset and hidden again.
    /// </summary>
    private IEnumerator ClearAnimationPlayRoutine()
    {
        #region 배경 및 변수 초기화
        mainCamera.orthographicSize = maxZoomOutSize;
        mainCamera.transform.position = new Vector3(0, 0, -10f);
        bgImageSpriteRenderer.DOKill(false);
        bgImageSpriteRenderer.color = new Color(1, 1, 1, 0);
        Transform animationImgRect = clearAnimationSpriteRenderer.gameObject.transform;
        animationImgRect.gameObject.SetActive(true);
        animationImgRect.DOKill(false);
        animationImgRect.localPosition = new Vector3(0, 0, -4f);
        animationImgRect.localRotation = Quaternion.Euler(0, 0, 0);
        clearAnimationSpriteRenderer.DOFade(1, 0);
        #endregion

        #region Sprite 정보 받아오기

        // A missing or non-numeric start frame aborts the preview before any sprite is loaded.
        int animationStartNum;
        if (!(int.TryParse(input_animationStartNum.text, out animationStartNum)))
        {
            Debug.Log("AnimationStar에 대한 정보가 없거나 잘못되었습니다.");
            isAnimationStart = false;
            yield break;
        }

        // If the frame field doesn't parse, this one-element array with no sprite is what gets
        // played.
        Sprite[] animationSprSet = new Sprite[1];
        int animationLength;
        if (int.TryParse(input_animationFrame.text, out animationLength)) 
        {
          
            // Zero frames aborts the preview with a log message.
            if (animationLength == 0)
            {
                animationSprSet = null;
                Debug.Log("프레임이 0입니다. 채워넣어야 합니다.");
                isAnimationStart = false;
                yield break;
            }
            // An order list with more than one comma-separated entry replaces the natural order,
            // while a single entry or empty text falls back to 0..frame-1. Entries that don't
            // parse are logged and left as 0.
            string[] spriteOrderStr = input_animationOrder.text.Split(',');
            
            int[] orderSet;
            if (spriteOrderStr.Length > 1)
            {
                orderSet = new int[spriteOrderStr.Length];
                for (int i = 0; i< orderSet.Length; i++)
                {
                    if (int.TryParse(spriteOrderStr[i], out orderSet[i]) == false)
                    {
                        Debug.LogError("에니메이션 순서 정보가 잘못되었습니다.");
                    }
                }
            }
            else
            {
                orderSet = new int[animationLength];
                for (int i = 0; i < orderSet.Length; i++)
                {
                    orderSet[i] = i;
                }
            }

            // Frame count follows the order list, and names are the background sprite's name plus
            // a 1-based index: order 2,0,1 on a background named cat loads Animation/cat_3, cat_1
            // and cat_2.
            animationSprSet = new Sprite[orderSet.Length];
            for (int i = 0; i < animationSprSet.Length; i++)
            {
                //Sprite 이름만 바꾸면 됨
                animationSprSet[i] = Resources.Load("Animation/"+ bgImageSpriteRenderer.sprite.name + "_" + (orderSet[i] + 1).ToString(), typeof(Sprite)) as Sprite;
            }
        }
        else
        {
            Debug.LogError("프레임 정보가 잘못되었습니다.");
        }
        #endregion
      
        #region 오브젝트 이동 설정
        // Direction "0" plays the frames in place; 1 and 2 slide the sprite to x 190 or -190, and
        // 3 and 4 to y -160 or 160. Movement waits start * 0.1 s and lasts the remaining frames at
        // 0.1 s each, so 10 frames with start 3 give a 0.3 s delay and 0.7 s of motion that ends
        // with the last frame.
        if (input_animationDir.text != "0")
        {
            float delayTime = animationStartNum * 0.1f;
            float playTime = (animationSprSet.Length - animationStartNum) * 0.1f;

            if (input_animationDir.text == "1")
            {
                animationImgRect.DOLocalMoveX(190, playTime).SetEase(Ease.Linear).SetDelay(delayTime);
            }
            else if (input_animationDir.text == "2")
            {
                animationImgRect.DOLocalMoveX(-190, playTime).SetEase(Ease.Linear).SetDelay(delayTime);
                // Stage 1001 adds a hop while sliding left. The sprite rises to y 5 and tilts to
                // -20 degrees over 40% of the move, then waits another 30% and settles back over
                // 20%, finishing at 90% of the move.
                if (Singleton<DataBase>.GetInstance.currentStage == "1001")
                {
                    animationImgRect.DOLocalMoveY(5, playTime * 0.4f).SetEase(Ease.OutQuad).SetDelay(delayTime);
                    animationImgRect.DOLocalRotate(new Vector3(0, 0, -20f), playTime * 0.4f).SetEase(Ease.OutQuad).SetDelay(delayTime).OnComplete(()=> {
                        animationImgRect.DOLocalMoveY(0, playTime * 0.2f).SetEase(Ease.Linear).SetDelay(playTime * 0.3f);
                        animationImgRect.DOLocalRotate(new Vector3(0, 0, 0), playTime * 0.2f).SetEase(Ease.Linear).SetDelay(playTime * 0.3f);
                    });
                }
            }
            else if (input_animationDir.text == "3")
            {
                animationImgRect.DOLocalMoveY(-160, playTime).SetEase(Ease.Linear).SetDelay(delayTime);
            }
            else if (input_animationDir.text == "4")
            {
                animationImgRect.DOLocalMoveY(160, playTime).SetEase(Ease.Linear).SetDelay(delayTime);
            }
        }
        #endregion

        #region 애니메이션 재생
        // Frames step every 0.1 s, matching the timing used for the movement above.
        for (int i = 0; i< animationSprSet.Length; i++)
        {
            clearAnimationSpriteRenderer.sprite = animationSprSet[i];
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.2f);
        #endregion

        #region 초기화
        // Restores the editor view: tweens are killed before the reset so none keeps moving the
        // sprite, the background turns opaque and the animation object is hidden.
        clearAnimationSpriteRenderer.DOKill(false);
        clearAnimationSpriteRenderer.DOFade(0, 0);
        bgImageSpriteRenderer.DOKill(false);
        bgImageSpriteRenderer.color = new Color(1, 1, 1, 1);
        animationImgRect.DOKill(false);
        animationImgRect.localPosition = new Vector3(0, 0, -4f);
        animationImgRect.localRotation = Quaternion.Euler(0, 0, 0);
        isAnimationStart = false;
        animationImgRect.gameObject.SetActive(false);
        #endregion
    }
    #region 각 언어 인풋필드
    /// <summary>
    /// Localized stage names, saved as name_xx attributes and filled back in on load.
    /// </summary>
    [Header("각 언어 인풋필드")]
    [SerializeField] private InputField input_kr;
    [SerializeField] private InputField input_en;
    [SerializeField] private InputField input_ja;
    [SerializeField] private InputField input_de;
    [SerializeField] private InputField input_es;
    [SerializeField] private InputField input_fr;
    [SerializeField] private InputField input_ru;
    #endregion


    #region 기타 버튼 기능
    /// <summary>
    /// Checks the insert-number field: a number above the selected line's point count, or equal to
    /// 0, is logged and cleared. Negative or unparsable text is left as is.
    /// </summary>
    public void ButtonNumberSetting()
    {
        int insertNum;
        if (int.TryParse(addButtonNumberInputField.text, out insertNum))
        {
            if (insertNum > selectedLineManager.DrawBtnSet.Count)
            {
                Debug.LogError("현재 라인 개수보다 더 큰 수를 삽입하였습니다. Error!!!");
                addButtonNumberInputField.text = string.Empty;
            }
            else if (insertNum == 0)
            {
                Debug.LogError("0은 삽입할 수 없습니다. 숫자가 1부터 시작하는데 왠 0?");
                addButtonNumberInputField.text = string.Empty;
            }
        }
    }
    #endregion

    /// <summary>
    /// Adds another default black line and selects it.
    /// </summary>
    public void CreateNewLineManager()
    {
        CreateLineManager();
    }

    /// <summary>
    /// 0 -> 오른쪽, 1 -> 왼쪽, 2 -> 위, 3 -> 아래
    /// </summary>
    /// <param name="nextPos"></param>
    public void ButtonPositionSetting(int nextPos)
    {
        // With no number typed, the selected line's point count is passed as the target. Otherwise
        // the typed number is used, 0 if it doesn't parse, and the field is cleared. nextPos is
        // cast straight to TEXTPOSITION, so 0..3 mean Right, Left, Up and Down.
        if (addButtonNumberInputField.text == string.Empty)
        {
            selectedLineManager.ButtonTextPositionSetting(selectedLineManager.DrawBtnSet.Count, (DrawLineAdminBtn.TEXTPOSITION)nextPos);
        }
        else
        {
            int insertNum;
            int.TryParse(addButtonNumberInputField.text, out insertNum);
            selectedLineManager.ButtonTextPositionSetting(insertNum, (DrawLineAdminBtn.TEXTPOSITION)nextPos);
            addButtonNumberInputField.text = string.Empty;
        }

    }

    /// <summary>
    /// 현재 에디터 상에 등록된 스테이지 정보들을 Xml파일에 등록
    /// </summary>
    public void SaveStageData()
    {
        // Nothing is written for a stage with no lines.
        if (lineManagerSet.Count == 0)
        {
            return;
        }
        // Reads the current stage list from the Resources copy; XmlResolver is null, so no
        // external entities or DTDs are fetched while parsing.
        TextAsset xmlAsset = Resources.Load("Xml/stageInfo", typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlAsset.ToString());
        XmlElement elmRoot = xmlDoc["stageinfo"];
        
        string elmName = "stage";
        XmlNodeList elmChilds = elmRoot.GetElementsByTagName(elmName);
        //현재 저장하고자 하는 key 옵션과 일치하는 스테이지 정보가 있다면 지워주는 파트
        for (int i = 0; i < elmChilds.Count; ++i)
        {
            XmlNode elmData = elmChilds[i];
            if (elmData.Attributes["key"].Value == currentStageKeyInPutField.text)
            {
                XmlNode parentData = elmData.ParentNode;
                parentData.RemoveChild(elmData);
            }
        }

        // The new stage element records the key, the background sprite name, the total point count
        // and the line count.
        XmlElement newStageElm = xmlDoc.CreateElement(elmName);
        newStageElm.SetAttribute("key", currentStageKeyInPutField.text);
        newStageElm.SetAttribute("imagename", bgImageSpriteRenderer.sprite.name);
        newStageElm.SetAttribute("dotNumber", GetAllDotNumber().ToString());
        newStageElm.SetAttribute("lineSize", lineManagerSet.Count.ToString());

        #region 애니메이션 정보 저장하기
        // Keys below 10001 keep the typed animation fields, including keys that don't parse and so
        // read as 0. Higher keys get fixed values: order 0, start 0, dir 0 and frame 1.
        int currentStageKey = 0;
        int.TryParse(currentStageKeyInPutField.text, out currentStageKey);
        if (currentStageKey < 10001)
        {
            newStageElm.SetAttribute("animationOrder", input_animationOrder.text);
            newStageElm.SetAttribute("animationStart", input_animationStartNum.text);
            newStageElm.SetAttribute("animationDir", input_animationDir.text);
            newStageElm.SetAttribute("frame", input_animationFrame.text);
        }
        else
        {
            newStageElm.SetAttribute("animationOrder", "0");
            newStageElm.SetAttribute("animationStart", "0");
            newStageElm.SetAttribute("animationDir", "0");
            newStageElm.SetAttribute("frame", "1");
        }
        #endregion

        #region 각 국가별 언어설정
        newStageElm.SetAttribute("name_en", input_en.text);
        newStageElm.SetAttribute("name_kr", input_kr.text);
        newStageElm.SetAttribute("name_ja", input_ja.text);
        newStageElm.SetAttribute("name_de", input_de.text);
        newStageElm.SetAttribute("name_fr", input_fr.text);
        newStageElm.SetAttribute("name_es", input_es.text);
        newStageElm.SetAttribute("name_ru", input_ru.text);
        #endregion

        #region 라인 설정
        // Each line is serialized by its LineManager into attributes line0, line1 and so on.
        for (int i = 0; i < lineManagerSet.Count; i++)
        {
            string lineElmName = "line" + i.ToString();
            newStageElm.SetAttribute(lineElmName, lineManagerSet[i].GetAllLineInfo());
        }
        #endregion

        // The element is appended at the end of the root, and the file is written to
        // Application.dataPath + /Resources/Xml/stageInfo.xml.
        elmRoot.AppendChild(newStageElm);
        string destination = Application.dataPath + "/Resources/Xml/stageInfo.xml";
        xmlDoc.Save(destination);
    }
    
    public void LoadStageData()
    {
        // Clears the editor, then has DataBase reload its stage file before looking up the typed
        // key; an unknown key leaves a single default line.
        RemoveAllStageInfomation();
        Singleton<DataBase>.GetInstance.StageDataFileLoad();
        DataBase.StageData curStageData;
        if (!Singleton<DataBase>.GetInstance.StageDataSet.TryGetValue(currentStageKeyInPutField.text, out curStageData))
        {
            CreateLineManager();
            return;
        }

        // Lines are rebuilt in saved order, and each new line becomes selected so its points go to
        // it. The insert field is empty after the reset, so CreateButton passes 0. Each saved z,
        // cast to TEXTPOSITION, is then applied with the line's current point count as the target.
        for (int i = 0; i < curStageData.lineDataSet.Length; i++)
        {
            CreateLineManager(curStageData.lineDataSet[i].lineColor);
            for (int j = 0; j < curStageData.lineDataSet[i].linePosition.Length; j++)
            {
                CreateButton(new Vector2(curStageData.lineDataSet[i].linePosition[j].x, curStageData.lineDataSet[i].linePosition[j].y));
                selectedLineManager.ButtonTextPositionSetting(selectedLineManager.DrawBtnSet.Count, (DrawLineAdminBtn.TEXTPOSITION)curStageData.lineDataSet[i].linePosition[j].z);
            }
        }

        // The background is loaded from Resources/Pictures by the saved image name, and the names
        // fill the language fields by Language index.
        bgImageSpriteRenderer.sprite = Resources.Load("Pictures/" + curStageData.imageName, typeof(Sprite)) as Sprite;
        input_kr.text = curStageData.NameLanguageSet[(int)DataBase.Language.kr];
        input_en.text = curStageData.NameLanguageSet[(int)DataBase.Language.en];
        input_ja.text = curStageData.NameLanguageSet[(int)DataBase.Language.ja];
        input_de.text = curStageData.NameLanguageSet[(int)DataBase.Language.de];
        input_es.text = curStageData.NameLanguageSet[(int)DataBase.Language.es];
        input_fr.text = curStageData.NameLanguageSet[(int)DataBase.Language.fr];
        input_ru.text = curStageData.NameLanguageSet[(int)DataBase.Language.ru];

        #region 애니메이션 설정 정보 받아와서 설정
        
        // Animation settings are read straight from the stage XML element whose key matches. The
        // first match wins, and the fields are left unchanged when none matches.
        TextAsset xmlAsset = Resources.Load("Xml/stageInfo", typeof(TextAsset)) as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlAsset.ToString());

        XmlElement elmRoot = xmlDoc["stageinfo"];
        XmlNodeList elmChilds = elmRoot.GetElementsByTagName("stage");

        for (int i = 0; i < elmChilds.Count; ++i)
        {
            XmlNode elmData = elmChilds[i];
            if (elmData.Attributes["key"].Value == currentStageKeyInPutField.text)
            {
                input_animationDir.text = elmData.Attributes["animationDir"].Value;
                input_animationFrame.text = elmData.Attributes["frame"].Value;
                input_animationOrder.text = elmData.Attributes["animationOrder"].Value;
                input_animationStartNum.text = elmData.Attributes["animationStart"].Value;
                break;
            }
        }
        #endregion
    }
}
