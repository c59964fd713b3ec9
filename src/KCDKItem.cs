/*
 * Handles gift-code entry. A click with blank input shows a notice. Otherwise it detaches its
 * click handler, subscribes to KUINetwork.Callback and sends the code. The callback unsubscribes
 * itself, reattaches the click handler, and on success shows the rewards from
 * KCDKey.Instance.redeemTexts.
 */
using UnityEngine;

public class KCDKItem : KNGUIWidget
{
    private GameObject _button;
    private UIInput _input;

    public override void Open()
    {
        base.Open();
        UIEventListener.Get(_button).onClick += ClickButton;
    }

    private void ClickButton(GameObject button)
    {
        if(KUtils.IsNullOrWhiteSpace(_input.value))
        {
            KNGUIController.Instance.OpenDialog("输入内容不能为空",null,"知道了",false);
        }
        else
        {
            // While the request is pending, further clicks do nothing. CDKCallback reattaches the
            // handler whatever the result.
            UIEventListener.Get(_button).onClick -= ClickButton;
            KUINetwork.Callback += CDKCallback;
            KUINetwork.CDK(_input.value);
        }
    }

    private void CDKCallback(bool result)
    {
        KUINetwork.Callback -= CDKCallback;
        UIEventListener.Get(_button).onClick += ClickButton;
        if (result)
        {
            string[] rewardInfo = KCDKey.Instance.redeemTexts;
            // Entries alternate name and count, e.g. ["A","5"] gives one reward shown as A with
            // "x5". An odd trailing entry is dropped by integer division.
            int rewardCount = rewardInfo.Length/2;
            // Only one to three rewards open a dialog; zero or more than three pairs show nothing.
            switch(rewardCount)
            {
                case 1:
                    KNGUIController.Instance.OpenItemDialog(null,rewardCount,rewardInfo[0],"x" + rewardInfo[1]);
                    break;
                case 2:
                    KNGUIController.Instance.OpenItemDialog(null, rewardCount, rewardInfo[0], "x" + rewardInfo[1], rewardInfo[2], "x" + rewardInfo[3]);
                    break;
                case 3:
                    KNGUIController.Instance.OpenItemDialog(null, rewardCount, rewardInfo[0], "x" + rewardInfo[1], rewardInfo[2], "x" + rewardInfo[3], rewardInfo[4], "x" + rewardInfo[5]);
                    break;
            }
        }
    }

    public override void OnEnable()
    {
        // This binds the button and input by id before Open uses them.
        base.OnEnable();
        _button = GetGOById("button");
        _input = GetGOById("input").GetComponent<UIInput>();
    }
}
