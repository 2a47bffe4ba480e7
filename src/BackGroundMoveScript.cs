/*
 * Each frame pins this rect at x 0, 30 units below the target rect's anchored y.
 */
using UnityEngine;

public class BackGroundMoveScript : MonoBehaviour
{
    [SerializeField]
    private RectTransform targetRect;
    [SerializeField]
    private RectTransform myRect;

    // Update is called once per frame
    void Update()
    {
        myRect.anchoredPosition = new Vector2(0, -30 + targetRect.anchoredPosition.y);
    }
}
