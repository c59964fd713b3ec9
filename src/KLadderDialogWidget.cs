/*
 * Shows a dialog that asks for a nickname. Open fills the prompt and button text and hooks the OK
 * button. ClickOk checks the input's length, measured by IgnoreMonoBehaviour.getStringLength, and
 * checks it against configured sensitive words before storing it as the leaderboard name and
 * opening the ranking list.
 */
using UnityEngine;

public class IgnoreMonoBehaviour
{
    /// <summary>
    /// Counts width units: ASCIIEncoding turns each character it cannot encode into byte 63. Each
    /// such byte counts 2 and every other byte counts 1, so "ab" plus two Chinese characters gives
    /// 1+1+2+2 = 6.
    /// </summary>
    public static int getStringLength(string str)
    {
        if (str.Equals(string.Empty))
            return 0;

        int strlen = 0;
        System.Text.ASCIIEncoding strData = new System.Text.ASCIIEncoding();
        byte[] strBytes = strData.GetBytes(str);
        for (int i = 0; i <= strBytes.Length - 1; i++)
        {
            if (strBytes[i] == 63)
            {
                strlen = strlen + 2;
            }
            else
            {
                strlen++;
            }
        }
        return strlen;
    }
}

public class KLadderDialogWidget : KNGUIWidget
{

    private UILabel _aboutLabel;
    private UIInput _inputLabel;
    private UILabel _buttonLabel;
    private GameObject _okButton;
    private string _sensitiveWords;

    public override void Open()
    {
        base.Open();
        UIEventListener.Get(_okButton).onClick += ClickOk;
    }

    public void Open(string aboutString, string buttonString)
    {
        this.Open();
        _aboutLabel.text = aboutString;
        _buttonLabel.text = buttonString;
    }


    private void ClickOk(GameObject button)
    {
        int strLenth = IgnoreMonoBehaviour.getStringLength(_inputLabel.value);
        // Checks run in order: empty input, more than 14 units, then any comma-separated word from
        // the config appearing in the input. Only input that passes all three checks is saved.
        if (strLenth == 0)
        {
            KNGUIController.Instance.OpenDialog("输入昵称不能为空", null, "知道了", false, 0f);
        }
        else if (strLenth > 14)
        {
            KNGUIController.Instance.OpenDialog("昵称最长为7个汉字", null, "知道了", false, 0f);
        }
        else if (System.Array.Exists(_sensitiveWords.Split(','), word => _inputLabel.value.Contains(word)))
        {
            KNGUIController.Instance.OpenDialog("昵称包含敏感词，请重新输入", null, "知道了", false, 0f);
        }
        else
        {
            // The widget closes before the success dialog, whose callback closes the main widget
            // if one exists and then creates the ranking list.
            KLeaderboard.Instance.myName = _inputLabel.value.ToString();
            this.Close();
            KNGUIController.Instance.OpenDialog("创建成功", OpenLadderWidget, "知道了", false, 0f);
        }
    }

    private void OpenLadderWidget()
    {
        if (KMainWidget.Instance)
        {
            KMainWidget.Instance.Close();
        }
        KNGUIController.Instance.CreateWidget("KRankingListWidget", false, true);
    }



    public override void OnEnable()
    {
        base.OnEnable();
        _aboutLabel = GetGOById("aboutLabel").GetComponent<UILabel>();
        _inputLabel = GetGOById("inputLabel").GetComponent<UIInput>();
        _buttonLabel = GetGOById("buttonTitle").GetComponent<UILabel>();
        _okButton = GetGOById("okButton").gameObject;
        // The word list is read from a TextAsset each time the widget is enabled.
        _sensitiveWords = (Resources.Load("Configs/sencitiveWords") as TextAsset).text;
    }
}
