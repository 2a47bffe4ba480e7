/*
 * Runs the game scene of a line-drawing puzzle. Start registers pan, pinch and tap gestures with
 * FingersScript, builds the stage from the DataBase singleton's stage data with one
 * DrawLineManager per line group, restores saved progress, and plays the intro camera tween. Drags
 * move the camera and keep coasting in LateUpdate on an averaged velocity; pinches zoom around the
 * pinch point; taps raycast for buttons tagged DrawLineBtn. Most methods act on the shared
 * selectedLineManager: hints and camera jumps read its current and next button, and once its group
 * is finished ChangeSelectedLineManager picks an unfinished group or runs the clear sequence.
 * Leaving the scene goes through UIOnOffAnimation, which loads the Main or Game scene when the top
 * bar's exit tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;

/// <summary>
/// Passes itself to each DrawLineManager through LineManagerSetting, and exposes the button and
/// line prefabs and their parent transforms through the public properties below.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Top bar, slid by UIOnOffAnimation between anchored y 460 (hidden) and 360 (shown).
    /// </summary>
    [SerializeField] RectTransform topUIRect;
    /// <summary>
    /// Button scaled from 0 to 1 on entry and back to 0 on exit.
    /// </summary>
    [SerializeField] RectTransform curPositionBtnRect;
    [SerializeField] HintButton hintButton;
    [SerializeField] Camera mainCamera;

    [SerializeField] GameObject drawLineManagerObj; //비어있는 GameObject에 DrawLineManager.cs가 부착되어있는 형식을 저장
    [SerializeField] GameObject drawLineBtnObj; //버튼 프리팹
    [SerializeField] GameObject lineRendererObj; //빈 GameObject에 Line Renderer Component만 부착되어있는 형식의 프리팹
    [SerializeField] Transform btnParentTransform; //버튼들을 계층상 하위에 넣어두기 위한 변수
    [SerializeField] Transform lineParentTransform; //선들을 계층상 하위에 넣어두기 위한 변수

    /// <summary>
    /// Set active for the length of camera and UI tweens and set inactive again when they complete;
    /// while it is active, LateUpdate ignores Escape.
    /// </summary>
    [SerializeField] GameObject noTouchPanel;
    /// <summary>
    /// Its alpha follows ViewSize in SizeSetting, with a floor of maxFadeOutAlphaColor, so the
    /// picture fades as the player zooms in.
    /// </summary>
    [SerializeField] SpriteRenderer bgImageSpriteRenderer;
    [SerializeField] SpriteRenderer clearAnimationSpriteRenderer;
    [SerializeField] GameClearPanel gameClearPanel;
    [SerializeField] Text chapterNameText;

    /// <summary>
    /// Replay button, shown at the end of ClearAnimationPlayRoutine only for stages whose key is
    /// below 10000.
    /// </summary>
    [SerializeField] GameObject animationPlayButtonObj;


    private PanGestureRecognizer panGesture;
    private ScaleGestureRecognizer scaleGesture;
    private TapGestureRecognizer tapGesture;

    private DrawLineManager selectedLineManager = null; //현재 선택된 DrawLineManager.cs을 selectedLineManager변수에 저장
    private List<DrawLineManager> lineManagerSet = new List<DrawLineManager>();

    private bool enableHintButton = true; //힌트를 사용할 수 있는 상태인지 정하는 변수
    /// <summary>
    /// Set true by panning and by the non-tutorial intro, and reset by MoveCameraPosition. While it
    /// is false, MoveCameraToCurrentPoint first reselects a line group, which may run the clear
    /// event.
    /// </summary>
    private bool touchScreen;

    /// <summary>
    /// While true, LateUpdate keeps moving the camera by a decaying velocity. Any camera tween or
    /// new pan clears it.
    /// </summary>
    private bool onInertia = false;
    private Vector3 velocity;
    /// <summary>
    /// Ring of up to three recent per-frame pan deltas; currentVector counts how many slots are
    /// filled (0 to 3).
    /// </summary>
    private Vector3[] savedVectorSet = new Vector3[3];
    private int currentVector = 0;
    /// <summary>
    /// Filled by LoadStageData; the clear sequence reads its animation frames, direction, start
    /// frame and key.
    /// </summary>
    private DataBase.StageData curStageData;

    [SerializeField] private ShowRewarFairy showRewardfairy;

    /// <summary>
    /// Largest orthographic size, so ViewSize is size / 150. At the closest zoom of 9.6, ViewSize
    /// is 0.064.
    /// </summary>
    const float maxZoomOutSize = 150f;
    const float maxZoomInSize = 9.6f;
    /// <summary>
    /// Lowest background alpha. It applies whenever ViewSize drops below 0.17, that is, at sizes
    /// under 25.5.
    /// </summary>
    const float maxFadeOutAlphaColor = 0.17f;
    /// <summary>
    /// Screen point recorded when a pinch begins; the zoom keeps the world point under it fixed.
    /// </summary>
    Vector2 startZoomPos = Vector2.zero;

    [SerializeField] GameObject gameClearEftObj;

    public GameObject DrawLineBtnObj { get { return this.drawLineBtnObj; } }
    public GameObject LineRendererObj { get { return this.lineRendererObj; } }
    public Transform BtnParentTransform { get { return this.btnParentTransform; } }
    public Transform LineParentTransform { get { return this.lineParentTransform; } }
    /// <summary> 설정한 최대 화면 확대 값 대비 현재 화면 확대 비율값(min = 0, max = 1)을 뽑아내기 위한 변수 </summary>
    public float ViewSize { get { return this.mainCamera.orthographicSize / maxZoomOutSize; } }

    /// <summary>
    /// The order matters. Gestures are registered first, and CreateStage must run before
    /// LoadGameInfomation, because loading indexes lineManagerSet by saved position. The intro
    /// tween then decides between the tutorial and a jump to the current point.
    /// </summary>
    protected void Start()
    {
        //BGM           
        Singleton<SoundManager>.GetInstance.playBGM(Singleton<SoundManager>.GetInstance.bgm_Game);
        
        // Clears the popup-off delegate and registers BackListSceneOpen as the DataBase
        // back-button delegate.
        Singleton<DataBase>.GetInstance.popupOffDelegate = null;
        Singleton<DataBase>.GetInstance.backButtonDelegate = this.BackListSceneOpen;
        if(Singleton<DataBase>.GetInstance.curScene != DataBase.Scene.Game) Singleton<DataBase>.GetInstance.CurScene = DataBase.Scene.Game;

        //숏텝 줌 관리
        this.scaleGesture = new ScaleGestureRecognizer();
        this.scaleGesture.ZoomSpeed = 2f;
        this.scaleGesture.StateUpdated += Scale_Updated;
        this.scaleGesture.ScaleThresholdPercent = 0.001f; //최소값으로 줄이면 좀 과하게 줌 되는 경향이 있다
        FingersScript.Instance.AddGesture(scaleGesture); // add the gesture before adding any character controller so it gets priority to the top of the stack

        //드래그 관리
        this.panGesture = new PanGestureRecognizer();
        this.panGesture.MinimumNumberOfTouchesToTrack = 1; //1손가락 제스쳐로 인식
        this.panGesture.MaximumNumberOfTouchesToTrack = 2; //2손가락 제스쳐로 인식
        this.panGesture.ThresholdUnits = 0.1f;
        this.panGesture.StateUpdated += Pan_Updated;
        FingersScript.Instance.AddGesture(panGesture);


        this.tapGesture = new TapGestureRecognizer();
        FingersScript.Instance.AddGesture(tapGesture);
        this.tapGesture.StateUpdated += this.TapGestureCallback;

        // Mouse input counts as a finger, so mouse drags pan and the scroll wheel path works in
        // the editor.
        FingersScript.Instance.TreatMousePointerAsFinger = true;
        // Lets UI under the pointer claim gestures before they reach the camera handlers.
        FingersScript.Instance.CaptureGestureHandler = CaptureGestureHandler;

        // Converts half a centimetre to pixels: dpi / 2.54 is pixels per centimetre. At 320 dpi
        // this gives 0.5 * 320 / 2.54 ≈ 63.0, truncated to 62. A dpi of 0 gives a threshold of 0.
        EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);

        CreateStage();
        hintButton.HintButtonSetting(false); //힌트버튼 비활성화
        LoadGameInfomation();

        this.UIOnOffAnimation(true);
        // Starts the per-second ad timer; it stops by itself once the timer reaches ShowAdCount.
        StartCoroutine(AdCountRoutine());
    }



    /// <summary>
    /// Runs after gesture callbacks, so inertia is applied after any pan for the frame has been
    /// handled.
    /// </summary>
    protected void LateUpdate()
    {
        if (this.onInertia)
        {
            // A first touch in any phase except Ended means the player has grabbed the board
            // again, so coasting stops at once.
            if (Input.touchCount != 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase != TouchPhase.Ended)
                {
                    this.onInertia = false;
                    return;
                }
            }

            // Vector3.Lerp clamps t, so at 60 fps t ≈ 0.133 and about 87% of the velocity remains
            // each frame. A frame longer than 0.125 s zeroes it outright.
            this.velocity = Vector3.Lerp(this.velocity, Vector3.zero, Time.deltaTime * 8.0f);
            this.CameraMove(this.mainCamera.transform.position + this.velocity);

            // Below a magnitude of 0.001 the movement is invisible, so inertia ends.
            if (Vector3.Distance(this.velocity, Vector3.zero) < .001f)
            {
                this.onInertia = false;
            }
        }

        // Escape is ignored during tweens (noTouchPanel active) and while the clear panel is
        // shown.
        if(Input.GetKeyDown(KeyCode.Escape) && !this.noTouchPanel.activeSelf && !this.gameClearPanel.gameObject.activeSelf)
        {
            Singleton<DataBase>.GetInstance.BackButtonClick(true);
        }
    }

    /// <summary>
    /// With isOn, zooms in from orthographic size 5000 to 150 and drops in the top bar. It then
    /// runs the tutorial when PlayerPrefs FirstStart is 2 or less (0 when unset) and stores 3 so
    /// the tutorial plays once; otherwise it focuses the current point. With isOn false it zooms
    /// out to 5000 and raises the bar. When returnList is set, it loads the scene only for Main or
    /// Game, once the bar tween completes.
    /// </summary>
    private void UIOnOffAnimation(bool isOn, bool returnList = false, DataBase.Scene nextScene = DataBase.Scene.Main)
    {
        // Kills running tweens so an entry and an exit never drive the same targets at once.
        this.topUIRect.DOKill();
        this.curPositionBtnRect.DOKill();
        this.mainCamera.DOKill();

        if (isOn)
        {
            this.noTouchPanel.SetActive(true);

            this.topUIRect.anchoredPosition = new Vector2(0f, 460f);
            this.topUIRect.DOAnchorPosY(360f, .6f);

            this.curPositionBtnRect.localScale = Vector3.zero;
            this.curPositionBtnRect.DOScale(1f, .5f).SetEase(Ease.OutBack).SetDelay(.6f);

            this.mainCamera.orthographicSize = 5000;
            this.mainCamera.DOOrthoSize(maxZoomOutSize, .6f).OnComplete(() => 
            {
                if (PlayerPrefs.GetInt("FirstStart") > 2)
                {
                    touchScreen = true;
                    MoveCameraToCurrentPoint(.5f);
                }
                else
                {
                    MoveCameraToNextPointForTutorial();
                    PlayerPrefs.SetInt("FirstStart", 3);
                }                
                noTouchPanel.SetActive(false);
            });
        }
        else
        {
            this.noTouchPanel.SetActive(true);

            this.curPositionBtnRect.DOScale(0f, .6f).SetEase(Ease.InBack);
            this.mainCamera.DOOrthoSize(5000f, .6f).SetEase(Ease.InQuad);

            //보드판에서 나갈 때
            if(returnList)
            {
                if(this.gameClearPanel.gameObject.activeSelf)
                {
                    this.gameClearPanel.ClearEventPanelClose();
                }

                if(nextScene == DataBase.Scene.Main)
                {
                    this.topUIRect.DOAnchorPosY(460f, .6f).SetEase(Ease.InBack).OnComplete(() => 
                    {
                        SceneManager.LoadScene("Main");    
                    });
                }
                else if(nextScene == DataBase.Scene.Game)
                {
                    this.topUIRect.DOAnchorPosY(460f, .6f).SetEase(Ease.InBack).OnComplete(() => 
                    {
                        SceneManager.LoadScene("Game");    
                    });
                }
            }
            else
            {
                this.topUIRect.DOAnchorPosY(460f, .6f).SetEase(Ease.InBack);
            }
        }
    }

    /// <summary> 카메라 이동 관련 함수 </summary>
    private void CameraMove(Vector3 nextPos)
    {
        // Clamps the camera to x in [-75, 75] and y in [-40, 40] and keeps z. For example, (80,
        // -50, -10) becomes (75, -40, -10).
        if (nextPos.x < -75f) nextPos.x = -75f;
        if (nextPos.x > 75f) nextPos.x = 75f;
        if (nextPos.y < -40f) nextPos.y = -40f;
        if (nextPos.y > 40f) nextPos.y = 40f;

        this.mainCamera.transform.position = nextPos;
    }

    /// <summary> 관리중인 DrawLineManager.cs들 중 원하는 대상으로 변경해주기 위한 함수 </summary>
    public void ChangeSelectedLineManager(DrawLineManager selectLineManager)
    {
        this.selectedLineManager = selectLineManager;
    }

    /// <summary>
    /// Refuses to remove the last remaining group and returns false. Otherwise it removes the given
    /// manager and always selects the first one left.
    /// </summary>
    public bool RemoveLineManager(DrawLineManager lineManager)
    {
        if (this.lineManagerSet.Count == 1) return false;
        else
        {
            this.lineManagerSet.Remove(lineManager);
            this.selectedLineManager = this.lineManagerSet[0];

            return true;
        }
    }

    /// <summary> 버튼 사이즈 셋팅 함수 </summary>
    private void SizeSetting()
    {
        // With an orthographic size of 75, ViewSize is 0.5 and the alpha is 0.5. At 9.6 the ratio
        // 0.064 is below 0.17, so the alpha stays at 0.17. Every group then rescales its buttons
        // with the same ratio.
        if (this.ViewSize > maxFadeOutAlphaColor) this.bgImageSpriteRenderer.color = new Color(1, 1, 1, this.ViewSize);
        else this.bgImageSpriteRenderer.color = new Color(1, 1, 1, maxFadeOutAlphaColor);

        if (this.lineManagerSet != null)
        {
            for (int i = 0; i < this.lineManagerSet.Count; i++)
            {
                this.lineManagerSet[i].ButtonSizeSetting(this.ViewSize);
            }
        }
    }

    /// <summary> 화면을 터치하거나 드래그한 위치 하위에 존재하고 있는 물체가 어떤 것인지 찾아주는 함수 </summary>
    private GameObject GetClickedObject()
    {
        // Only the first 3D collider hit counts, so buttons need a 3D collider and the DrawLineBtn
        // tag to react to taps.
        RaycastHit hit;
        Ray ray;

        // Off the Windows editor, the first touch is used, with a fallback to the mouse when
        // nothing touches the screen. With no touch and the clear panel open it returns null.
        if(Application.platform != RuntimePlatform.WindowsEditor)
        {
            if (Input.touchCount == 0)
            {
                if (gameClearPanel.gameObject.activeSelf) return null;
                else ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            }
            else ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        }
        else ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray.origin, ray.direction * 100f, out hit))
            return hit.collider.gameObject;
        else return null;
    }

    /// <summary> 스테이지에 관한 선의 시작점, 끝점 데이터가 담긴 xml파일의 각 자료 한줄 한줄 해석하여 게임화면에 생성시켜줌. 참고로 카메라에서 좌우 25f, 위아래 13f 정도가 실제로 보이는 데이터 </summary>
    private void CreateStage()
    {
        // Clears the old stage first. When no stage is selected, it falls back to stage "1001" in
        // chapter 1001.
        RemoveAllStageInfomation();

        if(Singleton<DataBase>.GetInstance.currentStage == string.Empty)
        {
            Singleton<DataBase>.GetInstance.currentStage = "1001";
            Singleton<DataBase>.GetInstance.currentChapter = 1001;
            Singleton<DataBase>.GetInstance.CurrentChapterData = Singleton<DataBase>.GetInstance.ChapterDataSet["1001"];
        }

        chapterNameText.text = Singleton<DataBase>.GetInstance.CurrentChapterData.GetCurrentLanguageText();

        LoadStageData();
        SizeSetting();
    }

    /// <summary>
    /// Adds a button to the selected group and resizes all buttons, so new buttons match the
    /// current zoom.
    /// </summary>
    private void CreateButton(Vector2 createBtnPosition)
    {
        this.selectedLineManager.CreateButton(createBtnPosition, 0);
        this.SizeSetting();
    }

    /// <summary>
    /// Resets the camera to the centre at full zoom-out with z at -10, removes every group and
    /// empties the list.
    /// </summary>
    private void RemoveAllStageInfomation()
    {
        this.mainCamera.orthographicSize = maxZoomOutSize;
        this.mainCamera.transform.position = new Vector3(0f, 0, -10f);

        if (this.lineManagerSet != null)
        {
            for (int i = 0; i < this.lineManagerSet.Count; i++)
            {
                this.lineManagerSet[i].RemoveManager();
            }
            this.lineManagerSet.Clear();
        }
    }

    private void CreateLineManager()
    {
        this.selectedLineManager = Instantiate(drawLineManagerObj).GetComponent<DrawLineManager>();
        this.selectedLineManager.LineManagerSetting(this, Color.black);
        this.lineManagerSet.Add(selectedLineManager);
    }

    private void CreateLineManager(Color lineColor)
    {
        this.selectedLineManager = Instantiate(drawLineManagerObj).GetComponent<DrawLineManager>();
        this.selectedLineManager.LineManagerSetting(this, lineColor);
        this.lineManagerSet.Add(selectedLineManager);
    }

    /// <summary>
    /// Returns false after starting the clear event when every group is fully drawn. Otherwise it
    /// selects the first unfinished group and saves progress. Because GameClearCheck puts the
    /// current group last, another group is preferred: with A selected and unfinished, B done and C
    /// unfinished, the list is [C, A], so C is selected.
    /// </summary>
    private bool ChangeSelectedLineManager()
    {
        List<DrawLineManager> noGameClearGroupSet = this.GameClearCheck();

        if (noGameClearGroupSet.Count == 0)
        {
            this.PlayGameClearEvent();
            return false;
        }

        this.selectedLineManager = noGameClearGroupSet[0];

        SaveGameInfomation();

        return true;
    }

    /// <summary>
    /// Needs selectedLineManager to be set, because it is checked outside the loop. The current
    /// group is skipped in the loop and appended at the end.
    /// </summary>
    private List<DrawLineManager> GameClearCheck()
    {
        List<DrawLineManager> answerSet = new List<DrawLineManager>();

        for (int i = 0; i < this.lineManagerSet.Count; i++)
        {
            if (this.selectedLineManager == this.lineManagerSet[i]) continue;

            if (!this.lineManagerSet[i].DrawAllLineCheck())
            {
                answerSet.Add(this.lineManagerSet[i]);
            }
        }

        if (!this.selectedLineManager.DrawAllLineCheck()) answerSet.Add(this.selectedLineManager);

        return answerSet;
    }

    /// <summary>
    /// Marks the stage cleared and swaps its saved progress for a cleared record, counts the game
    /// and saves to the cloud. It then bursts an effect 2 units toward the camera at the selected
    /// group's last button, which needs at least one button. After 2 s it fades in the picture and
    /// pulls the camera to the centre at size 180. The clear panel opens at once.
    /// </summary>
    private void PlayGameClearEvent()
    {
        Singleton<DataBase>.GetInstance.gameClear = true;

        Singleton<DataBase>.GetInstance.DeleteStageDataInLocal(Singleton<DataBase>.GetInstance.currentStage);
        Singleton<DataBase>.GetInstance.SaveClearStageDataInLocal(Singleton<DataBase>.GetInstance.currentStage);

        Singleton<DataBase>.GetInstance.GameCount += 1; //광고관련

        Singleton<GPGSMng>.GetInstance.SaveToCloud();

        //보물등장 골드 보상
        if (this.showRewardfairy.IsAnimationStart)
            this.showRewardfairy.GameEndFunc();

        Vector3 lastCreateObjPosition = this.selectedLineManager.DrawBtnSet[this.selectedLineManager.DrawBtnSet.Count - 1].gameObject.transform.position;
        lastCreateObjPosition += new Vector3(0f, 0f, -2f);

        GameObject effect = Instantiate(gameClearEftObj);
        effect.transform.position = lastCreateObjPosition;
        effect.transform.localScale = Vector3.one;
        Destroy(effect, 2f);

        this.bgImageSpriteRenderer.DOKill();
        this.bgImageSpriteRenderer.DOFade(1f, 1.2f).SetDelay(2f);
        
        // A size of 150 + 30 = 180 goes past the pinch limit, since only Scale_Updated clamps the
        // size.
        MoveCameraPosition(Vector3.zero, 1.5f, 2f, maxZoomOutSize + 30);

        //애니메이션이 없는 스테이지라면 바로 GameClear 연출을 출력
        if(this.curStageData.animationSprSet != null)
        {
            this.clearAnimationSpriteRenderer.gameObject.SetActive(true); //애니메이션 연출지 활성화
            this.clearAnimationSpriteRenderer.sprite = this.curStageData.animationSprSet[0];
            this.clearAnimationSpriteRenderer.color = new Color(1, 1, 1,0f);

            // With a 5 s delay and a 1 s fade, the frame animation starts about 6 s after the
            // clear.
            this.clearAnimationSpriteRenderer.DOFade(1f, 1f).SetDelay(5f).OnComplete(() => 
            {
                StartCoroutine(ClearAnimationPlayRoutine());
            });
        }
       
        this.gameClearPanel.ClearEventStart();
    }

    /// <summary>
    /// Hides the background, buttons and lines and resets the sprite to (0, 0, -4) with no
    /// rotation, so a replay starts from the same place. animationDir 1 moves the sprite right to
    /// 190, 2 moves it left to -190, 3 moves it down to -160 and 4 moves it up to 160. The frames
    /// then advance every 0.1 s.
    /// </summary>
    private IEnumerator ClearAnimationPlayRoutine()
    {
        this.bgImageSpriteRenderer.DOKill();
        this.bgImageSpriteRenderer.color = new Color(1, 1, 1, 0f);

        this.btnParentTransform.gameObject.SetActive(false);
        this.lineParentTransform.gameObject.SetActive(false);

        Transform animationImgRect = this.clearAnimationSpriteRenderer.gameObject.transform;
        animationImgRect.DOKill();
        animationImgRect.localPosition = new Vector3(0f, 0f, -4f);
        animationImgRect.localRotation = Quaternion.Euler(0f, 0f, 0f);

        if(this.curStageData.animationDir != 0)
        {
            // The movement is timed to the frames, which advance every 0.1 s. For 30 frames
            // starting at frame 10, it waits 1.0 s and moves for 2.0 s.
            float delayTime = this.curStageData.animationStartNum * 0.1f;
            float playTime = (this.curStageData.animationSprSet.Length - this.curStageData.animationStartNum) * 0.1f;

            //동물 애니메이션에 따라 곰세마리가 더 느리게 출발하는데 이를 위한 코드!
            if (this.curStageData.animationDir == 1)
            {
                animationImgRect.DOLocalMoveX(190f, playTime).SetEase(Ease.InQuad).SetDelay(delayTime);
            }
            else if (this.curStageData.animationDir == 2)
            {
                animationImgRect.DOLocalMoveX(-190f, playTime).SetEase(Ease.InQuad).SetDelay(delayTime);

                //사과를 먹다가 빨라지는 애니메이션(1스테이지는 해결과정 변경으로 인해 따로 설정해줌)
                if(Singleton<DataBase>.GetInstance.currentStage == "1001")
                {
                    // Stage 1001 also rises 5 units and tilts -20° over 40% of playTime. After a
                    // further 30% it settles back over 20%, so the hop ends at 90% of playTime.
                    animationImgRect.DOLocalMoveY(5f, playTime * 0.4f).SetEase(Ease.OutQuad).SetDelay(delayTime);
                    animationImgRect.DOLocalRotate(new Vector3(0f, 0f, -20f), playTime * 0.4f).SetEase(Ease.OutQuad).SetDelay(delayTime).OnComplete(() => 
                    {
                        animationImgRect.DOLocalMoveY(0f, playTime * 0.2f).SetEase(Ease.InQuad).SetDelay(playTime * 0.3f);
                        animationImgRect.DOLocalRotate(new Vector3(0f, 0f, 0f), playTime * 0.2f).SetEase(Ease.InQuad).SetDelay(playTime * 0.3f);
                    });
                }
            }
            else if (this.curStageData.animationDir == 3)
            {
                animationImgRect.DOLocalMoveY(-160f, playTime).SetEase(Ease.InQuad).SetDelay(delayTime);
            }
            else if(this.curStageData.animationDir == 4)
            {
                animationImgRect.DOLocalMoveY(160f, playTime).SetEase(Ease.InQuad).SetDelay(delayTime);
            }
        }

        for (int i = 0; i < this.curStageData.animationSprSet.Length; i++)
        {
            this.clearAnimationSpriteRenderer.sprite = this.curStageData.animationSprSet[i];
            yield return new WaitForSeconds(.1f);
        }

        yield return new WaitForSeconds(.2f);

        // The replay button only appears after the last frame and a further 0.2 s.
        if(this.curStageData.key < 10000) this.animationPlayButtonObj.SetActive(true);
    }
    
    //다음 갈 포인트로 카메라를 이동시킴(힌트에서 사용)
    private void MoveCameraToNextPoint()
    {
        Vector3 nextBtnPosition;
        bool canMove = false;

        if (this.selectedLineManager.GetNextButtonPosition(out nextBtnPosition))
        {
            canMove = true;
        }
        else
        {
            this.ChangeSelectedLineManager();
            if (this.selectedLineManager.GetNextButtonPosition(out nextBtnPosition)) canMove = true;
        }

        if (canMove) StartCoroutine(hintAnimationRoutine(nextBtnPosition));
    }

    /// <summary>
    /// Each wait matches its camera tween, so the line is only drawn after the camera has zoomed
    /// onto the current button and then panned to the next one.
    /// </summary>
    IEnumerator hintAnimationRoutine(Vector3 nextButtonPosition)
    {
        Vector3 currentBtnPosition = this.selectedLineManager.GetCurrentButtonPosition();
        
        MoveCameraPosition(currentBtnPosition, .5f, 0, maxZoomInSize);

        bgImageSpriteRenderer.DOKill();
        bgImageSpriteRenderer.DOFade(maxFadeOutAlphaColor, .5f);

        yield return new WaitForSeconds(.5f);

        MoveCameraPosition(nextButtonPosition, .5f, 0, maxZoomInSize);

        yield return new WaitForSeconds(.5f);

        this.selectedLineManager.DrawOneLine();
    }

    /// <summary>
    /// Same selection as the hint path, but the tween is three times slower, a guide finger is set
    /// up and no line is drawn.
    /// </summary>
    private void MoveCameraToNextPointForTutorial()
    {
        Vector3 nextBtnPosition;
        bool canMove = false;

        if (this.selectedLineManager.GetNextButtonPosition(out nextBtnPosition))
        {
            canMove = true;
        }
        else
        {
            this.ChangeSelectedLineManager();
            if (this.selectedLineManager.GetNextButtonPosition(out nextBtnPosition)) canMove = true;
        }

        if (canMove) StartCoroutine(TutorialAnimationRoutine(nextBtnPosition));
    }

    IEnumerator TutorialAnimationRoutine(Vector3 nextButtonPosition)
    {
        Vector3 currentBtnPosition = this.selectedLineManager.GetCurrentButtonPosition();
            
        this.selectedLineManager.TutorialFingerSetting(1);

        MoveCameraPosition(currentBtnPosition, 1.5f, 0, maxZoomInSize);

        bgImageSpriteRenderer.DOKill();
        bgImageSpriteRenderer.DOFade(maxFadeOutAlphaColor, 1.5f);

        yield return new WaitForSeconds(1.5f);

        MoveCameraPosition(nextButtonPosition, 1.5f, 0, maxZoomInSize);

        yield return new WaitForSeconds(1.5f);
    }

    /// <summary>
    /// When touchScreen is false, it reselects first, and if that finds every group done (the clear
    /// event has run) it does not move. Otherwise it zooms to 9.6 on the selected group's current
    /// button and dims the background after delayTime.
    /// </summary>
    private void MoveCameraToCurrentPoint(float delayTime)
    {
        bool canMove = true;

        if (!touchScreen) canMove = ChangeSelectedLineManager();

        if (canMove)
        {
            Vector3 currentBtnPosition = this.selectedLineManager.GetCurrentButtonPosition();
            MoveCameraPosition(currentBtnPosition, .5f, delayTime, maxZoomInSize);

            bgImageSpriteRenderer.DOKill();
            bgImageSpriteRenderer.DOFade(maxFadeOutAlphaColor, .5f).SetDelay(delayTime);
        }
    }

    /// <summary>
    /// Cancels inertia and blocks input, then tweens position (keeping z) and orthographic size
    /// with the same time, delay and ease. Buttons resize when the move ends and input is released
    /// when the zoom ends. The transform and the camera are killed separately because the two
    /// tweens target different objects.
    /// </summary>
    private void MoveCameraPosition(Vector3 MovePosition, float moveTime, float delayTime, float orthoSize)
    {
        this.touchScreen = false;
        this.onInertia = false;
        this.noTouchPanel.SetActive(true);

        this.mainCamera.transform.DOKill();
        this.mainCamera.transform.DOMove(new Vector3(MovePosition.x, MovePosition.y, this.mainCamera.transform.position.z), moveTime).SetEase(Ease.InOutQuad).SetDelay(delayTime).OnComplete(() =>
        {
            SizeSetting();
        });

        this.mainCamera.DOKill();
        this.mainCamera.DOOrthoSize(orthoSize, moveTime).SetDelay(delayTime).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            this.noTouchPanel.SetActive(false);
        });
    }
    /// <summary>
    /// Stores the selected group by its index in lineManagerSet; index 0 is stored when it is not
    /// found.
    /// </summary>
    public void SaveGameInfomation()
    {
        int selectedLineManagerKey = 0;


        for (int i = 0; i < this.lineManagerSet.Count; i++)
        {
            if (this.lineManagerSet[i] == this.selectedLineManager)
            {
                selectedLineManagerKey = i;
                break;
            }
        }

        Singleton<DataBase>.GetInstance.SaveStageDataInLocal(Singleton<DataBase>.GetInstance.currentStage,this.lineManagerSet, selectedLineManagerKey);
    }

    /// <summary>
    /// The saved array is applied by position, so the i-th entry must belong to the i-th group
    /// built by LoadStageData. A key of -1 means no selection was saved.
    /// </summary>
    private void LoadGameInfomation()
    {
        int selectedLineManagerKey = -1;
        int[] levelInfomationSet = Singleton<DataBase>.GetInstance.LoadStageDataInLocal(Singleton<DataBase>.GetInstance.currentStage, out selectedLineManagerKey);
        
        //로컬 데이터가 저장되어 있다면 현재 진행상태를 한붓그리기 선 그림에 반영함
        if (levelInfomationSet != null)
        {
            for (int i = 0; i < levelInfomationSet.Length; i++)
            {
                this.lineManagerSet[i].DrawSavedLine(levelInfomationSet[i]);
            }
        }
        //로컬 데이터에 selectedLineManager의 Key값을 받아온 경우 해당 key의 LineManager로 대상을 선택해줌
        if (selectedLineManagerKey != -1)
        {
            this.selectedLineManager = this.lineManagerSet[selectedLineManagerKey];
        }
    }

    /// <summary>
    /// Searches forward from the current stage up to chapter + 98 for a stage that exists and has
    /// no PlayerPrefs entry. At the first number with no stage data, it wraps to search from the
    /// chapter start up to the current stage, then stops. Example: chapter 1001, current 1003,
    /// stages 1001–1005 exist, 1004 has an entry and 1005 has none, so it returns "1005".
    /// currentStage must parse as an int.
    /// </summary>
    private bool GoNextStage(out string nextStageNum)
    {
        int curNum = int.Parse(Singleton<DataBase>.GetInstance.currentStage);

        for(int i = curNum + 1; i < Singleton<DataBase>.GetInstance.currentChapter + 99; i++)
        {
            if(Singleton<DataBase>.GetInstance.StageDataSet.ContainsKey(i.ToString()))
            {
                if(!PlayerPrefs.HasKey(i.ToString()))
                {
                    nextStageNum = i.ToString();
                    return true;
                }
                else continue;
            }
            else
            {
                for(int j = Singleton<DataBase>.GetInstance.currentChapter; j < curNum; j++)
                {
                    if(Singleton<DataBase>.GetInstance.StageDataSet.ContainsKey(j.ToString()))
                    {
                        if(!PlayerPrefs.HasKey(j.ToString()))
                        {
                            nextStageNum = j.ToString();
                            return true;
                        }
                        else continue;
                    }
                }

                break;
            }
        }

        nextStageNum = null;
        return false;
    }

    /// <summary>
    /// Counts whole seconds toward ShowAdCount while this object lives, then ends.
    /// </summary>
    private IEnumerator AdCountRoutine()
    {
        while(true)
        {
            if(Singleton<DataBase>.GetInstance.CurrentAdCountTime < Singleton<DataBase>.GetInstance.ShowAdCount)
            {
                yield return new WaitForSeconds(1f);
                Singleton<DataBase>.GetInstance.CurrentAdCountTime += 1;
            }
            else break;
        }
    }

    /// <summary>
    /// Shows nothing until the timer reaches ShowAdCount. Then it resets the timer and shows a
    /// reward video, falling back to an interstitial, or shows an interstitial only.
    /// </summary>
    private void ShowAd(bool showRewardAd)
    {
        if(Singleton<DataBase>.GetInstance.CurrentAdCountTime >= Singleton<DataBase>.GetInstance.ShowAdCount)
        {
            Singleton<DataBase>.GetInstance.AdCountReset();
            if(showRewardAd) ShowRewardAd();
            else ShowInterstitialAd();
        }
    }

    private void ShowRewardAd()
    {
        if(Singleton<GPGSMng>.GetInstance.GetRewardVideoReady())
        {
            Singleton<GPGSMng>.GetInstance.ShowRewardBasedVideo(null, null);
        }
        else
        {
            ShowInterstitialAd();
        }
    }

    private void ShowInterstitialAd()
    {
        if(Singleton<GPGSMng>.GetInstance.GetInterstitialAdReady())
        {
            Singleton<GPGSMng>.GetInstance.ShowInterstitialAd();
        }
    }

    /// <summary>
    /// Reports true when the first touch (pointer id 0) or the mouse is over an EventSystem object;
    /// it never returns null.
    /// </summary>
    private static bool? CaptureGestureHandler(GameObject obj)
    {
        return EventSystem.current.IsPointerOverGameObject(0) || EventSystem.current.IsPointerOverGameObject();
    }


    /// <summary>
    /// Ignored while the clear panel is open. Began resets the sample ring and seeds it with the
    /// leftover velocity. Each executing frame moves the camera by the world distance between the
    /// previous and current focus, in the opposite direction, so the board follows the finger.
    /// Ended starts inertia with the sample average.
    /// </summary>
    private void Pan_Updated(DigitalRubyShared.GestureRecognizer gesture)
    {
        if(this.gameClearPanel.gameObject.activeSelf) return;

        if(this.panGesture.State == GestureRecognizerState.Began)
        {
            this.currentVector = 0;
            this.savedVectorSet = new Vector3[3];

            this.SaveVector(this.velocity);
        }

        // Also runs while a pinch is executing, so two-finger movement pans during a zoom.
        if (this.scaleGesture.State == GestureRecognizerState.Executing || this.panGesture.State == GestureRecognizerState.Executing)
        {
            Vector3 before = Camera.main.ScreenToWorldPoint(new Vector2(this.panGesture.FocusX - this.panGesture.DeltaX, this.panGesture.FocusY - this.panGesture.DeltaY));
            Vector3 after = Camera.main.ScreenToWorldPoint(new Vector2(this.panGesture.FocusX, this.panGesture.FocusY));

            this.velocity = before - after;
            this.velocity.z = 0; 

            SaveVector(this.velocity);

            this.CameraMove(this.mainCamera.transform.position + this.velocity);

            this.touchScreen = true;
            this.onInertia = false;
        }

        if (this.panGesture.State == GestureRecognizerState.Ended)
        {
            onInertia = true;

            this.velocity = LoadVector();
        }
    }

    
    /// <summary> 드래그 후 손가락을 띄었을 때 속도 계산 방식을 수정해준 함수 </summary>
    private Vector3 LoadVector()
    {
        Vector3 sumVector = Vector3.zero;
        int settingNum = 0;

        for(int i = 0; i < this.currentVector; i++)
        {
            sumVector += this.savedVectorSet[i];
            settingNum += 1;
        }

        float settingX = sumVector.x / settingNum;
        float settingY = sumVector.y / settingNum;

        

        return new Vector3(settingX, settingY,0f);
    }

    /// <summary>
    /// Fills the three slots in order. Once full, it shifts left and drops the oldest, so [a, b, c]
    /// plus d becomes [b, c, d].
    /// </summary>
    private void SaveVector(Vector3 velocity)
    {
        if (this.currentVector < this.savedVectorSet.Length)
        {
            this.savedVectorSet[this.currentVector] = velocity;
            this.currentVector += 1;
        }
        else
        {
            for (int i = 0; i < this.savedVectorSet.Length - 1; i++)
            {
                this.savedVectorSet[i] = this.savedVectorSet[i + 1];
            }

            this.savedVectorSet[this.savedVectorSet.Length - 1] = velocity;
        }
    }

    /// <summary>
    /// Zooms around the pinch start point. It takes that point's world position, scales the size by
    /// 1 / ScaleMultiplier (spreading the fingers gives more than 1, which zooms in) and clamps it
    /// to 9.6–150. It then shifts the camera by the point's drift. Example: size 100 with a
    /// multiplier of 1.25 becomes 80.
    /// </summary>
    private void Scale_Updated(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (this.scaleGesture.State == GestureRecognizerState.Began)
        {
            this.startZoomPos = new Vector2(this.scaleGesture.FocusX, this.scaleGesture.FocusY);
        }
        else if (this.scaleGesture.State == GestureRecognizerState.Executing)
        {
            Vector3 before = Camera.main.ScreenToWorldPoint(this.startZoomPos);

            this.mainCamera.orthographicSize *= (1.0f / this.scaleGesture.ScaleMultiplier);

            if (this.mainCamera.orthographicSize > maxZoomOutSize) this.mainCamera.orthographicSize = maxZoomOutSize;
            else if(this.mainCamera.orthographicSize < maxZoomInSize) this.mainCamera.orthographicSize = maxZoomInSize;

            Vector3 after = Camera.main.ScreenToWorldPoint(this.startZoomPos);
            Vector3 diff = before - after;

            this.CameraMove(this.mainCamera.transform.position + diff);

            SizeSetting();
        }
    }

    /// <summary>
    /// Acts only once a tap has ended, and forwards the click to the DrawLineBtn component under
    /// the tap.
    /// </summary>
    private void TapGestureCallback(DigitalRubyShared.GestureRecognizer gesture)
    {
        if (gesture.State == GestureRecognizerState.Ended)
        {
            Debug.Log("TapStart"); 
            GameObject clickedObj = GetClickedObject();
            if (clickedObj != null && clickedObj.tag == "DrawLineBtn")
            {
                clickedObj.GetComponent<DrawLineBtn>().OnClick();
            }
        }
    }

    //챕터 변경 눌렀을 시 챕터 내 스테이지 로드
    public void ChangeStage()
    {
        this.CreateStage();
    }


    /// <summary>
    /// Reloads the Game scene with the found stage as currentStage, possibly after an ad. With no
    /// stage left, it returns to Main without an ad.
    /// </summary>
    public void NextStageOpen()
    {
        Singleton<SoundManager>.GetInstance.ButtonClick();

        string nextStageNum;
        if(this.GoNextStage(out nextStageNum))
        {
            Singleton<DataBase>.GetInstance.currentStage = nextStageNum;
            UIOnOffAnimation(false, true, DataBase.Scene.Game);

            ShowAd(false);
        }
        else 
        {
            this.ListSceneOpen();
        }
    }

    public void ClearListSceneOpen()
    {
        Singleton<SoundManager>.GetInstance.ButtonClick();

        ShowAd(false);
        this.ListSceneOpen();
    }

    public void BackListSceneOpen()
    {
        Singleton<SoundManager>.GetInstance.ButtonClick();

        ShowAd(false);
        this.ListSceneOpen();
    }

    /// <summary>
    /// Returns to Main with no sound and no ad.
    /// </summary>
    public void ListSceneOpen()
    {
        this.UIOnOffAnimation(false, true, DataBase.Scene.Main);
    }

    /// <summary>
    /// Hides the replay button and reruns the clear animation from its reset position.
    /// </summary>
    public void ClearAnimationReplay()
    {
        this.animationPlayButtonObj.SetActive(false);
        StartCoroutine(ClearAnimationPlayRoutine());
    }

    /// <summary> 버튼 이벤트 - 별을 드래그해서 그린 후 현재 선택하고 있는 DrawLineManager를 다른 매니저로 바꿔준 경우 다시 현재 매니저 쪽으로 시점을 돌려줌 </summary>
    public void MoveCameraToCurrentPointEvent()
    {
        this.MoveCameraToCurrentPoint(0f);
    }

    /// <summary> 버튼 이벤트 - 현재 스테이지를 힌트를 써서 클리어하는 함수</summary>
    public void HintEvent()
    {
        Singleton<SoundManager>.GetInstance.ButtonClick();


        if (Singleton<DataBase>.GetInstance.Coin > 0) //코인이 하나라도 있을 경우에는 바로 힌트 써줌
        {
            this.enableHintButton = false;
            Singleton<DataBase>.GetInstance.Coin -= 1;
            this.hintButton.HintButtonSetting(true);
            
            this.MoveCameraToNextPoint();
        }
        else
        {
            //에디터에서는 코인을 바로 충전시켜줌
            if(Application.platform == RuntimePlatform.WindowsEditor)
            {
                this.CompleteRewardAD();
            }
            else
            {
                if(Singleton<GPGSMng>.GetInstance.GetRewardVideoReady())
                {
                Singleton<GPGSMng>.GetInstance.ShowRewardBasedVideo(this.CompleteRewardAD, this.CancelRewardAD);
                }
            }
        }
    }
    
    public void CompleteRewardAD()
    {
        hintButton.GetHintCoinEvent();
    }

    /// <summary>
    /// Does nothing; it is passed as the cancel callback of the reward video.
    /// </summary>
    public void CancelRewardAD()
    {
    }

    /// <summary>
    /// Clearing touchScreen makes MoveCameraToCurrentPoint reselect a group, or start the clear
    /// event, before moving the camera after 0.5 s.
    /// </summary>
    public void ClearSelectedLineManager()
    {
        this.touchScreen = false;
        MoveCameraToCurrentPoint(.5f);
    }

    /// <summary> 불러올 스테이지의 StageData정보를 DataBase 클래스로부터 받아와 셋팅해주는 함수 </summary>
    public void LoadStageData()
    {
        RemoveAllStageInfomation();

        if(!Singleton<DataBase>.GetInstance.StageDataSet.TryGetValue(Singleton<DataBase>.GetInstance.currentStage, out this.curStageData)) return;   
        
        for(int i = 0; i < this.curStageData.lineDataSet.Length; i++)
        {
            this.CreateLineManager(this.curStageData.lineDataSet[i].lineColor);
            for (int j = 0; j < this.curStageData.lineDataSet[i].linePosition.Length; j ++)
            {
                this.CreateButton(new Vector2(this.curStageData.lineDataSet[i].linePosition[j].x, this.curStageData.lineDataSet[i].linePosition[j].y));
                this.selectedLineManager.ButtonTextPositionSetting(this.selectedLineManager.DrawBtnSet.Count, (DrawLineBtn.TEXTPOSITION)this.curStageData.lineDataSet[i].linePosition[j].z);
            }
            this.lineManagerSet[i].ActiveNextButton();
        }

        //배경 이미지 변경
        this.bgImageSpriteRenderer.sprite = Resources.Load("Pictures/"+this.curStageData.imageName, typeof(Sprite)) as Sprite;
    }
}
