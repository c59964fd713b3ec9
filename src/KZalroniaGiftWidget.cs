/*
 * Shows a reward panel with three item slots. OnEnable looks up the three icon sprites, their
 * count labels and the claim button. Open then fills each slot from the first three entries of
 * KZalroniaGiftCfg.Instance.zalroniaItems and hooks the button. The icon name is the first element
 * returned by KNGUIUtils.GetINandDNByProductID for the award ID, and a count of 5 shows as "x5".
 * Clicking the button creates the KZalroniaGiftInfoWIdget widget.
 */
using UnityEngine;

//这个类是显示道具奖励的框的

public class KZalroniaGiftWidget : KNGUIWidget
{
    //三个道具按钮 
    public static KZalroniaGiftWidget Instance;
    private UISprite[] _Icons;
    private UILabel[] _IconsLabel;
    private GameObject _gotButton;

    //三个道具包名称
    private string[] _iconNames;
    //三个道具包个数
    private string[] _iconsLabels;


    //三个奖励道具
    private int[] _awardID=new int[3];


    //三个奖励道具的个数
    private int[] _awardCount=new int[3];

    public override void Open()
    {
        base.Open();
        InitItems();
        UIEventListener.Get(_gotButton).onClick += this.gotButtonClick;
    }

    //初始化道具界面道具
    void InitItems()
    {
        // The count is fixed at three, so zalroniaItems needs at least three entries. The arrays
        // allocated in OnEnable must already exist here, so OnEnable has to run before Open.
        for (int i = 0; i < 3; i++)
        {
            _awardID[i] = KZalroniaGiftCfg.Instance.zalroniaItems[i].awardID;
            _awardCount[i] = KZalroniaGiftCfg.Instance.zalroniaItems[i].awardCount;
            _iconNames[i] =KNGUIUtils.GetINandDNByProductID(_awardID[i])[0];
            _iconsLabels[i] = "x" + _awardCount[i].ToString();
            KNGUIUtils.SetIcon(ref _Icons[i], _iconNames[i], true);
            _IconsLabel[i].text = _iconsLabels[i];
        }
    }

    //领取按钮事件，打开礼包信息界面
    private void gotButtonClick(GameObject button)
    {
        KNGUIController.Instance.CreateWidget("KZalroniaGiftInfoWIdget", false, true);
    }

    #region 实现KNGUIWidget中的接口
    public override void OnEnable()
    {
        base.OnEnable();
        //初始化
       _Icons = new UISprite[3];
       _IconsLabel = new UILabel[3];
       _iconNames = new string[3];
        _iconsLabels = new string[3];



       _gotButton = GetGOById("gotButton");
       for (int i = 0; i < 3; i++)
       {
           _Icons[i] = transform.Find("Items/item" + (i + 1)).GetComponent<UISprite>();
           _IconsLabel[i] = GetGOById("itemLabel" + (i + 1)).GetComponent<UILabel>();
       }
    }
    #endregion
}
