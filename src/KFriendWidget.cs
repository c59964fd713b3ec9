/*
 * Opens the friend screen together with top and bottom bar widgets. When the bottom bar's start
 * button is clicked, it closes all three and creates the pet widget.
 */
using UnityEngine;

public class KFriendWidget : KNGUIWidget
{
    private Transform _grid;

    private KTopWidget _tw;
    private KBottomWidget _bw;
    
    public override void Open()
    {
        base.Open();
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget", false, true) as KTopWidget;
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget", false, true) as KBottomWidget;
        // The click handler is attached only if the created widget is a KBottomWidget; the as cast
        // yields null otherwise.
        if(_bw)
        {
            UIEventListener.Get(_bw.startButton).onClick += ClickStart;
        }
    }
    
    public override void Close()
    {
        // Closes the bars created in Open before closing itself, so Close relies on Open having
        // run.
        _tw.Close();
        _bw.Close();
        base.Close();
    }
    
    private void ClickStart(GameObject button)
    {
        Close();
        KNGUIController.Instance.CreateWidget("KPetWidget", false, true);
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        _grid = GetComponentInChildren<UIGrid>().transform;
    }
}
