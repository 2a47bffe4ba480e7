using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainListBtn : MonoBehaviour
{
    [SerializeField]
    Button listBtn;                                                           // 리스트 버튼
    [SerializeField]
    Image listBtnImg;                                                         // 리스트 버튼 이미지
    [SerializeField]
    Sprite selectedBtnSpr;                                                    // 선택된 버튼 이미지
    [SerializeField]
    Sprite nonSelectedBtnSpr;                                                 // 선택되지 않은 버튼 이미지
    [SerializeField]
    GameObject listObjSet;                                                    // 각 종류별로 오픈될 챕터 목록
    [SerializeField]
    int chapterNum;                                                           // 목록 번호
    [SerializeField]
    RectTransform[] listObjChildRectSet;                                      // 각 종류별로 오픈될 챕터목록 자식RectTransform
    [SerializeField]
    Text[] listObjTextSet;                                                    // 챕터 이름을 적용할 Text
    [SerializeField]
    string[] listChapterNumSet;                                               // 각 챕터 넘버
    [SerializeField]
    RectTransform contentsBoxRect;                                            // 컨텐츠 rect
    

    public int ChapterNum => chapterNum;

    // 선택된 리스트 버튼 오픈처리
    public void ButtonActiveSetting(bool isSelected)
    {
        // The chapter list is visible only under the selected button.
        listObjSet.SetActive(isSelected);

        if (!isSelected)
        {
            listBtnImg.sprite = nonSelectedBtnSpr;
        }
        else
        {
            listBtnImg.sprite = selectedBtnSpr;

            // up스크롤 뷰 길이 조절
            contentsBoxRect.sizeDelta = new Vector2(0, 1300 + listObjChildRectSet.Length * 230);

            for (int i = 0; i < listObjChildRectSet.Length; ++i)
            {
                // Each entry starts below the full content height, then slides to its slot, 230
                // apart from -105, staggered by 0.1 s. Entry 2 goes to -565 after 0.2 s.
                listObjChildRectSet[i].anchoredPosition = new Vector3(0, -(1300 + listObjChildRectSet.Length * 230), 0);
                DOTween.Kill(listObjChildRectSet[i]);
                listObjChildRectSet[i].DOAnchorPosY(-(105 + 230 * i), 0.3f).SetEase(Ease.OutQuad).SetDelay(i * 0.1f);
                // listObjTextSet and listChapterNumSet are indexed with listObjChildRectSet, so
                // each needs at least as many elements.
                listObjTextSet[i].text = DataBase.GetInstance.ChapterDataSet[listChapterNumSet[i]].GetCurrentLanguageText();
            }
        }
    }
}
