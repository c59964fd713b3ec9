/*
 * Moves the grid so its first cell lines up with the panel's clip region along the scroll axis.
 * OnEnable finds the panel and scroll view on this object and the grid among its children.
 */
using UnityEngine;
[ExecuteInEditMode]
public class KNGUIScrollView : KNGUIPrefab
{
    public UIPanel panel;//遮罩
    public UIScrollView scrollView;
    public UIGrid grid;
    public override void Refresh()
    {
        base.Refresh();
        if (grid != null && scrollView != null)
        {
            Vector3 pos = new Vector3();
            switch (scrollView.movement)
            {
                case UIScrollView.Movement.Horizontal:
                    // baseClipRegion z and w are the clip width and height; clip width 400 with
                    // cellWidth 100 gives x = -250.
                    pos.x = -panel.baseClipRegion.z * 0.5f - grid.cellWidth * 0.5f;
                    break;

                default:
                    pos.y = panel.baseClipRegion.w * 0.5f - grid.cellHeight * 0.5f;
                    break;
            }
            grid.transform.localPosition = pos;
        }
    }

    public virtual void OnEnable()
    {
        panel = GetComponent<UIPanel>();
        scrollView = GetComponent<UIScrollView>();
        grid = GetComponentInChildren<UIGrid>();
    }
}
