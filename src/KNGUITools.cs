/*
 * Holds a source and a target prefab type, both starting as nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KNGUITools : MonoBehaviour
{
    public KNGUIUtils.UIPrefabType sourseType = KNGUIUtils.UIPrefabType.nothing;
    public KNGUIUtils.UIPrefabType objectType = KNGUIUtils.UIPrefabType.nothing;
}
