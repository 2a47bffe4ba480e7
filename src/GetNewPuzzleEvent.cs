using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GetNewPuzzleEvent : MonoBehaviour
{
    [SerializeField]
    private string playerPrefStr;              // PlayerPref 적용 string
    [SerializeField]
    private RectTransform newPuzzleTextObj;    // 새퍼즐 문구 오브젝트
    [SerializeField]
    private Text newPuzzleNumText;             // 새퍼즐 문구 text
    [SerializeField]
    private int newPuzzleNum;                  // 몇번째 퍼즐인지
    [SerializeField]
    private float delayTime;                   // 딜레이 시간

    /* 활성화 여부 */
    private bool isOn;

    // Use this for initialization
    void Start()
    {
        /* 이전에 실행했다면 return */
        if (PlayerPrefs.HasKey(playerPrefStr)) {
            return;
        }
        /* 적용 */
        PlayerPrefs.SetInt(playerPrefStr, 1);

        /* 처음 확인했으면 찾아보도록 함 */
        if (PlayerPrefs.GetInt("FirstStart") < 2) {

            // The key is already saved at this point, so when FirstStart is below 2 this popup is
            // skipped for good.
            return;
        }

        newPuzzleImageSetting();

    }

    private void newPuzzleImageSetting() {

        isOn = true;

        /* 변수 할당 */
        newPuzzleTextObj.gameObject.SetActive(true);
        newPuzzleNumText.text = newPuzzleNum.ToString();

        /* 이미지 애니메이션 */
        newPuzzleTextObj.localScale = Vector2.zero;

        // Starts at scale zero and pops in after delayTime. OutBack overshoots slightly before
        // settling at 1.
        newPuzzleTextObj.DOScale(1f, 0.5f).SetEase(Ease.OutBack).SetDelay(delayTime);

    }

    public void OnClick() {
        // isOn blocks closing twice, or closing a popup that was never shown.
        if (!isOn) return;

        isOn = false;

        // Kills the pop-in tween, including a pending delay, so it cannot fight the closing scale.
        newPuzzleTextObj.DOKill();

        newPuzzleTextObj.DOScale(0f, 0.5f).SetEase(Ease.InBack);
    }

}
