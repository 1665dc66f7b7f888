/*
 * Adds arrow paging and edge fades to a ScrollRect. Start counts the items, taken from the
 * content's first child or from the content itself. It also hooks the border fades and treats any
 * drag as the new scroll target. ScrollRight and ScrollLeft step the target by
 * itemsPerScroll/totalItems, clamped to 0..1. A coroutine then eases the horizontal position
 * toward the target, halving the gap each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewHelper : MonoBehaviour 
{
    public Vector2 scrollViewStartPos = new Vector2(0, 1);

    public ScrollRect scrollRect;
    public Image topBorder;
    public Image bottomBorder;

    public int itemsPerScroll = 3;
    public int totalItems = 0;
    public bool contentIsChild = true;

    private float scrollTarget = 0;
    private Coroutine moveScrollCoroutine;
    private bool moving;

    Color transparentColor;
     
    void Start()
    {
        transparentColor = Color.white;
        transparentColor.a = 0;

        if (scrollRect == null) 
            scrollRect = GetComponent<ScrollRect>();

        scrollRect.normalizedPosition = scrollViewStartPos;
        scrollRect.onValueChanged.AddListener(UpdateBorders);
        // A drag (any change while no move runs) becomes the target the arrows step from.
        scrollRect.onValueChanged.AddListener(p => { if (!moving) scrollTarget = p.x; });

        if (contentIsChild)
            totalItems = scrollRect.content.GetChild(0).childCount;
        else
            totalItems = scrollRect.content.childCount;

        scrollTarget = scrollRect.horizontalNormalizedPosition;
    }

    void UpdateBorders(Vector2 position)
    {
        // The top border fades to transparent as the view reaches the top edge: o is 1 there and 0
        // one cell below, and Lerp clamps values outside that range. The bottom border does the
        // same at the bottom edge.
        var contentPosition = Vector2.Scale(scrollRect.content.sizeDelta, position);
        var cellSize = scrollRect.content.GetComponentInChildren<GridLayoutGroup>().cellSize;
        if (topBorder)
        {
            var o = ((contentPosition.y - scrollRect.content.sizeDelta.y) + cellSize.y) / cellSize.y;
            topBorder.color = Color.Lerp(Color.white, transparentColor, o);
        }

        if (bottomBorder)
            bottomBorder.color = Color.Lerp(transparentColor, Color.white, (contentPosition.y) / cellSize.y);
    }

    public void ScrollRight()
    {
        // Example: 3 items per scroll out of 12 gives a step of 0.25. With totalItems 0 the step
        // is infinite, and the clamp pins the target at 1.
        scrollTarget += (float)itemsPerScroll / (float)totalItems;
        if (scrollTarget > 1)
            scrollTarget = 1;
        MoveScroll();
    }

    public void ScrollLeft()
    {
        scrollTarget -= (float)itemsPerScroll / (float)totalItems;
        if (scrollTarget < 0)
            scrollTarget = 0;
        MoveScroll();
    }

    private void MoveScroll()
    {
        // Stopping the previous coroutine leaves only one coroutine moving the view.
        if (moveScrollCoroutine != null)
            StopCoroutine(moveScrollCoroutine);
        moving = true;
        moveScrollCoroutine = StartCoroutine(MoveScrollCoroutine());
    }

    private IEnumerator MoveScrollCoroutine()
    {
        float distance = Mathf.Infinity;
        // An exact match is rarely reached, so the loop also stops within 0.01: a gap of 0.25
        // shrinks to 0.0078 after 5 frames.
        while (scrollRect.horizontalNormalizedPosition != scrollTarget && distance > 0.01f)
        {
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, scrollTarget, 0.5f);
            distance = Mathf.Abs(scrollTarget - scrollRect.horizontalNormalizedPosition);
            yield return 0;
        }
        // Clearing this lets the drag listener update the target again.
        moving = false;
    }
}
