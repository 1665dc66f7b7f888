/*
 * Shrinks the grid's cells once, in Awake, so that the shop tabs marked show fit this
 * RectTransform's width.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GridLayoutScaler : MonoBehaviour 
{
    RectTransform rectTransform;

    public GridLayoutGroup layoutGroup;
    public ShopController shopCtrl;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (layoutGroup == null)
        {
            layoutGroup = GetComponent<GridLayoutGroup>();
        }
        if (layoutGroup != null)
        {
            SetGridLayoutGroup();
        }
    }

    void SetGridLayoutGroup()
    {
        if (shopCtrl == null)
        {
            shopCtrl = ShopController.Instance;
        }

        float maxWidth = rectTransform.rect.width;

        float height = layoutGroup.cellSize.y;
        float width = layoutGroup.cellSize.x;
        float spacingX = layoutGroup.spacing.x;
        float spacingY = layoutGroup.spacing.y;


        float totalWidth = 0;
        if (shopCtrl)
        {
            // Worked example: 5 tabs of width 200 with spacing 10 need 5*210-10 = 1040. With
            // maxWidth 520, k = 520*200/1040 = 100, and the spacing shrinks by k/width = 0.5 to 5,
            // giving 5*100 + 4*5 = 520.
            totalWidth = (shopCtrl.tabs.Where(o => o.show).Count() * (width + spacingX)) - spacingX;
            if (totalWidth > maxWidth)
            {
                float k = (maxWidth * width) / totalWidth;

                if (spacingX > 0)
                {
                    layoutGroup.spacing = new Vector2(spacingX * (k / width), spacingY);
                }
                layoutGroup.cellSize = new Vector2(k, height);
            }
        }
    }
}
