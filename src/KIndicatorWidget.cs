/*
 * The busy indicator that KNGUIController.OpenIndicator shows while a request is out and
 * CheckIndicator closes when the reply arrives. Its spinner and shield are plain controls of the
 * prefab, so the class adds nothing to KNGUIWidget.
 */
using UnityEngine;

public class KIndicatorWidget : KNGUIWidget
{
}
