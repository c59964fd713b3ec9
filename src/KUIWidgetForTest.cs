using UnityEngine;

//这个类是弹出面板的，暂时没用
public class KUIWidgetForTest : KNGUIWidget {
}
