/*
 * A confirmation dialog with a message and OK/Cancel buttons. OnEnable looks up the widgets,
 * Open(string) wires the buttons and sets the text, and both buttons close the dialog.
 */
using UnityEngine;

public class KSelectDialogWidget : KNGUIWidget
{
    public event System.Action ClickOkAction;
    UILabel contentLabel;
    GameObject okButton;
    GameObject cancelButton;

    public override void Open()
    {
        UIEventListener.Get(okButton).onClick += ClickOk;
        UIEventListener.Get(cancelButton).onClick += ClickCancel;
        base.Open();
    }

    public void Open(string content)
    {
        Open();
        contentLabel.text = content;
    }

    /// <summary>
    /// Runs ClickOkAction after closing and then clears it, so each subscriber handles only one
    /// confirmation.
    /// </summary>
    void ClickOk(GameObject button)
    {
        Close();
        if (ClickOkAction != null)
        {
            ClickOkAction();
            ClickOkAction = null;
        }
    }

    void ClickCancel(GameObject button)
    {
        Close();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        okButton = GetGOById("okButton");
        cancelButton = GetGOById("cancelButton");
    }
}
