/*
 * Base for these components: Refresh sets each listed widget's depth to its entry's relative depth
 * plus this component's depth, skipping null entries and widgets.
 */
using UnityEngine;

public class KNGUIPrefab : MonoBehaviour
{
    public int depth;
    public KNGUIUtils.PrefabClass[] prefabs;
    public virtual void Refresh()
    {
        if (prefabs != null && prefabs.Length > 0)
        {
            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i] != null && prefabs[i].widget != null)
                {
                    prefabs[i].widget.depth = prefabs[i].depth + depth;
                }
            }
        }
    }
}
