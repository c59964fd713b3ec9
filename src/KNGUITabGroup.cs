/*
 * Builds a horizontal row of tabs once, then tracks which tab is selected. The first tab reuses
 * sprite and gets a label loaded from Resources; the rest clone sprite, label included. prefabs
 * keeps backgrounds in its first half at relative depth 0 and labels in its second half at depth
 * 1. A click maps the tab object's name back to its index, and ClickTab records it, raises
 * TabChanged and restyles every tab through RefreshLabels.
 */
using UnityEngine;
[ExecuteInEditMode]
public class KNGUITabGroup : KNGUIPrefab
{
    public int width;//菜单宽中间
    public int height;
    public Tab[] tabs;//菜单
    public KNGUIUtils.UIPrefabType labelType;
    public GameObject sprite;
    public string normalSprite;//背景资源id
    public string pressedSprite;//背景资源id
    public int normalLabelIndex;
    public int pressedLabelIndex;
    public Vector3 normalLabelPos;
    public Vector3 pressedLabelPos;

    public int currTab = -1;

    public override void Refresh()
    {        
        // Building is skipped once the first tab has a label, so tabs must hold at least one
        // entry.
        if (tabs[0].label == null)
        {
            prefabs = new KNGUIUtils.PrefabClass[tabs.Length * 2];
            for(int i = 0; i < tabs.Length; i ++)
            {
                // The first tab must get its label before the others are cloned, because each
                // clone copies sprite with that label as a child.
                if(i == 0)
                {
                    tabs[i].bg = sprite.GetComponent<UISprite>();
                    GameObject originalItem = Resources.Load(KNGUIUtils.PrefabPath + labelType.ToString()) as GameObject;                    
                    tabs[i].label = TransformUtils.Instantiate(originalItem, tabs[i].bg.transform).GetComponent<KNGUILabel>();
				}
				else
				{
					tabs[i].bg = TransformUtils.Instantiate(sprite, transform).GetComponent<UISprite>();
					tabs[i].label = tabs[i].bg.GetComponentInChildren<KNGUILabel>();
				}
                prefabs[i] = new KNGUIUtils.PrefabClass();
                prefabs[i + tabs.Length] = new KNGUIUtils.PrefabClass();

                // Tabs sit width apart; width 120 puts tab 2 at x 240.
                tabs[i].bg.transform.localPosition = new Vector3(width*i, 0, 0);
                tabs[i].bg.width = width;
                tabs[i].bg.height = height;
                // This index name is what ClickTab(GameObject) parses to find the tab.
                tabs[i].bg.name =i.ToString();
                prefabs[i].widget = tabs[i].bg;
                prefabs[i].depth = 0;

                tabs[i].label.label.text = tabs[i].text;
                tabs[i].label.label.width = width;
                tabs[i].label.label.height = height;

                UIEventListener.Get(tabs[i].bg.gameObject).onClick +=ClickTab;
                prefabs[i + tabs.Length].widget = tabs[i].label.label;
                prefabs[i + tabs.Length].depth = 1;
                tabs[i].label.Refresh();
            }
        }

        foreach (var t in tabs)
        {
            t.label.depth = depth + 1;
        }

        base.Refresh();
    }

    public void ClickTab(int clickIndex, bool forceFlag = false)
    {
        // currTab starts at -1, so the first click on any tab goes through; forceFlag re-runs the
        // selection for the current tab.
        if (clickIndex != currTab || forceFlag)
        {
            currTab = clickIndex;
            if (TabChanged != null)
            {
                TabChanged(currTab);
            }
            RefreshLabels();
        }
    }

    public void RefreshLabels()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].label.label.text = tabs[i].text;
            if (i == currTab)
            {
                tabs[i].bg.spriteName = pressedSprite;
                tabs[i].label.transform.localPosition = pressedLabelPos;
                // The styleIndex setter already reapplies the style before the Refresh below runs.
                tabs[i].label.styleIndex = pressedLabelIndex;
            }
            else
            {
                tabs[i].bg.spriteName = normalSprite;
                tabs[i].label.transform.localPosition = normalLabelPos;
                tabs[i].label.styleIndex = normalLabelIndex;
            }
            tabs[i].label.Refresh();
        }
    }
    void ClickTab(GameObject tab)
    {
        int clickIndex = currTab;
        // A name that is not an integer makes TryParse set clickIndex to 0.
        int.TryParse(tab.name, out clickIndex);
        ClickTab(clickIndex);
    }

    [System.Serializable]
    public class Tab
    {
        public string text;
        public UISprite bg;
        public KNGUILabel label;
    }

    public event System.Action<int> TabChanged;
}
