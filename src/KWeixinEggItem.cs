/*
 * A widget whose Open, OpenCompleted and OnEnable only call the KNGUIWidget base versions.
 */
using UnityEngine;

public class KWeiXinEggItem : KNGUIWidget
{
    public override void Open()
    {
        base.Open();
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
    }

    void buyGift(GameObject button)
    {
        
    }


    public override void OnEnable()
    {
        base.OnEnable();
    }
}
