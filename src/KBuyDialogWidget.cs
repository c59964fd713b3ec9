/*
 * A confirmation dialog. It binds its labels and buttons on enable and attaches click handlers on
 * Open. On OK it either closes or, when needRetry is set, shows the indicator and calls
 * KNetPacket.ResendPacket instead of closing. ClickOkAction subscribers then run once and are
 * cleared.
 */
using UnityEngine;

public class KBuyDialogWidget : KNGUIWidget
{
    /// <summary>
    /// Static, so every dialog instance shares this flag. While it is true, OK leaves the dialog
    /// open.
    /// </summary>
    public static bool needRetry;
    private UILabel _okTitle;
    private UILabel _cancelTitle;
    private UILabel _contentLabel;
    private GameObject _okButton;
    private GameObject _cancelButton;

    public event System.Action ClickOkAction;

    public override void Open()
    {
        UIEventListener.Get(_okButton).onClick += ClickOk;
        UIEventListener.Get(_cancelButton).onClick += ClickCancel;

        base.Open();
    }

    public void Open(string content,string title="购买")
    {
        // This attaches the button handlers first. The title then replaces the OK button's label.
        Open();
        _okTitle.text = title;
        _contentLabel.text = content;
    }

    private void ClickCancel(GameObject button)
    {
        Close();
    }

    private void ClickOk(GameObject button)
    {
        if(needRetry)
        {
            KNGUIController.Instance.OpenIndicator();
            KNetPacket.ResendPacket();
        }
        else
            Close();

        if (ClickOkAction != null)
        {
            ClickOkAction();
            // Clearing after the call means each subscriber runs on one confirmation only.
            ClickOkAction = null;
        }
    }

    /// <summary>
    /// Open reads these fields, so the widget must be enabled before Open.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        _okTitle = GetGOById("okTitle").GetComponent<UILabel>();
        _contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        _okButton = GetGOById("okButton");
        _cancelTitle = GetGOById("cancelTitle").GetComponent<UILabel>();
        _cancelButton = GetGOById("cancelButton");
    }
}
