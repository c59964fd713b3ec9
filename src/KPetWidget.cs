/*
 * Shows the shop's unlocked pets as rows in a grid and tracks one highlighted pet. Open builds a
 * row per pet, keys it by shop pet id and names its buttons with that id. OpenCompleted then runs
 * the guide steps and hooks click handlers, which read the id back from the button name. Select
 * toggles the highlight and writes the chosen pet's item name to KUser.selectPet, while
 * ClickReturn sends the kept id to the server. Upgrade, adopt and handbook clicks close this
 * screen before opening the next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宠物商店界面。
/// </summary>
public class KPetWidget : KNGUIWidget
{
    /// <summary>
    /// 领养按钮
    /// </summary>
    private GameObject _stakeButton;
    /// <summary>
    /// 蛋标题
    /// </summary>
    private GameObject _stakeTitle;
    /// <summary>
    /// 宠物图鉴按钮
    /// </summary>
    private GameObject _handbookButton;
    /// <summary>
    /// 主图标
    /// </summary>
    private UISprite _icon;
    /// <summary>
    /// 下面的小宠物头像
    /// </summary>
    private UISprite _eggIcon;
    /// <summary>
    /// 宠物item绘制直接加在这上面
    /// </summary>
    private Transform _grid;


    // 顶部
    private KTopWidget _tw;
    // 底部
    private KBottomWidget _bw;

    // 宠物数组
    private KShopPet[] _petArr;
    // 普通宠物
    private Dictionary<int, KPetItem> _pets = new Dictionary<int, KPetItem>();
    // 当前选中宠物
    private int _currSelected = -1;

    // 引导宠物
    private int _guidePet;



    public override void Open()
    {
        // 打开上部
        _tw = KNGUIController.Instance.CreateWidget("KTopWidget") as KTopWidget;

        // 添加底部
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;

        if (_bw)
        {
            _bw.startButton.SetActive(false);
        }

        // 每次打开都重新加载宠物

        // 宠物
        _petArr = KShop.Instance.GetPets();
        // A null or empty pet list leaves the grid empty and skips Select, so _currSelected stays
        // -1.
        if (_petArr != null && _petArr.Length > 0)
        {
            // This is the item name of the pet chosen on an earlier visit. It is matched against
            // each row below so that pet starts highlighted.
            string selectedPet = KUser.selectPet;
            int selectedPetId = -1;

            for (int i = 0; i < _petArr.Length; i++)
            {
                // 如果锁了该宠物，直接不绘制了
                if (_petArr[i].itemLocked)
                {
                    continue;
                }

                {
                    // Each unlocked pet gets its own row widget, parented to the grid.
                    KPetItem petItem = KNGUIController.Instance.CreateWidget("KPetItem") as KPetItem;
                    petItem.transform.parent = this._grid;

                    // _pets is keyed by shop pet id and read by OpenCompleted and Select.
                    // Dictionary.Add throws if two shop pets share an id, so ids must be unique.
                    _pets.Add(_petArr[i].id, petItem);

                    KNGUIUtils.SetRarity(ref petItem.levelIcon, _petArr[i].rarityDescription);
                    KNGUIUtils.SetIcon(ref petItem.icon, _petArr[i].iconName, true);

                    petItem.nameLabel.text = _petArr[i].itemDisplayName;
                    petItem.levelLabel.text = _petArr[i].currLevelString;
                    petItem.maxLevelLabel.text = _petArr[i].maxLevelString;

                    petItem.abiLabel.text = _petArr[i].abilityDescription;

                    // All three buttons carry the pet id as their name. ClickSelect, ClickUpgrade
                    // and Select parse it back with KUtils.ToInt.
                    petItem.unselectedButton.name = _petArr[i].id.ToString();
                    petItem.upgradeButton.name = _petArr[i].id.ToString();
                    petItem.selectButton.name = _petArr[i].id.ToString();

                    // 如果有之前选中的，使用
                    if (!selectedPet.Equals(string.Empty) && _petArr[i].itemName.Equals(selectedPet))
                    {
                        selectedPetId = _petArr[i].id;
                    }
                }
            }

            // With no match, selectedPetId stays -1, so Select clears every row's highlight.
            this.Select(selectedPetId);
            // Reposition lays out the rows just added as grid children.
            this._grid.GetComponent<UIGrid>().Reposition();
        }


        base.Open();

        // 播放一段宠物的语音
        PlayOpenPetSound();
    }

    /// <summary>
    /// 播放打开宠物的语音.
    /// </summary>
    private void PlayOpenPetSound()
    {
        KGameSource.Instance.PlayVoice(KUser.selectPlayer, "wantPet");
    }


    /// <summary>
    /// Closes the top and bottom bars created in Open along with this widget.
    /// </summary>
    public override void Close()
    {
        // 关闭上部
        _tw.Close();
        // 关闭底部
        _bw.Close();

        base.Close();
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();


        int achid;
        // guide
        if (KNGUIConfigs.MainQuestStep == 2)
        {
            // At guide step 2 with achievement id 7, a forced guide is put on the adopt button and
            // the step advances to 3. Any other achievement id sets the step to 0.
            achid = KNGUIUtils.GetAchID();
            if (achid == 7)
            {
                KNGUIUtils.AddForceGuide(this._stakeTitle, this._stakeButton, 80, 40, this.ClickStake);
                KNGUIConfigs.MainQuestStep = 3;
            }
            else 
            {
                KNGUIConfigs.MainQuestStep = 0;
            }
        }





        // 宠物
        if (this._pets != null && this._pets.Count > 0)
        {
            Dictionary<int, KPetItem>.ValueCollection values = this._pets.Values;
            foreach (KPetItem item in values)
            {
                // guide

                if (KNGUIConfigs.MainQuestStep == 5)
                {
                    // This is checked per row, but only while the step is still 5. With one pet,
                    // the guide points at its select button. With several pets, the first row sets
                    // the step to 0, so later rows skip it.
                    achid = KNGUIUtils.GetAchID();
                    if (achid == 7)
                    {
                        if (this._pets.Count == 1)
                        {
                            KNGUIUtils.AddForceGuide(item.unselectedTitle, item.selectButton, 50, 35, this.ClickSelect);
                            // The id is kept in _guidePet so ClickSelect can fall back to it.
                            this._guidePet = KUtils.ToInt(item.unselectedButton.name);
                        }
                        else
                        {
                            KNGUIConfigs.MainQuestStep = 0;
                        }
                    }
                }

                // Handlers are attached once for each row built in Open.
                UIEventListener.Get(item.selectButton).onClick += this.ClickSelect;
                UIEventListener.Get(item.upgradeButton).onClick += this.ClickUpgrade;
            }
        }



        // 领养
        UIEventListener.Get(this._stakeButton).onClick += this.ClickStake;
        // 宠物图鉴，新加
        UIEventListener.Get(this._handbookButton).onClick += this.ClickHandbook;

        // 返回点击
        UIEventListener.Get(this._bw.returnButton).onClick += this.ClickReturn;
    }



    /// <summary>
    /// 点击宠物升级按钮.
    /// </summary>
    /// <param name="go">Go.</param>
    public void ClickUpgrade(GameObject button)
    {
        int petid = KUtils.ToInt(button.name);
        // KPetDetailWidget.currPet is set before CreateWidget so the new widget can read it.
        this.Close();
        KPetDetailWidget.currPet = KShop.Instance.GetPet(petid);
        KNGUIController.Instance.CreateWidget("KPetDetailWidget");
    }

    /// <summary>
    /// 点击宠物选择按钮.
    /// </summary>
    /// <param name="go">Go.</param>
    public void ClickSelect(GameObject button)
    {
        int select = KUtils.ToInt(button.name);

        // A button name that reads as 0 is replaced by _guidePet, so the forced guide still
        // selects the guided pet.
        if (select == 0)
        {
            // 为了强制引导能够选中第一个宠物
            select = this._guidePet;
        }


        if (KNGUIConfigs.MainQuestStep == 5)
        {
            int achid = KNGUIUtils.GetAchID();
            if (achid == 7 && this._pets.Count == 1)
            {
                // Picking the single pet during step 5 with achievement id 7 ends the guide by
                // setting step 0.
                KNGUIConfigs.MainQuestStep = 0;
            }
        }

        this.Select(select);
        
    }

    /// <summary>
    /// 加亮指定宠物.
    /// </summary>
    private void Select(int select)
    {
        // 首先遍历宠物
        if (this._pets != null && this._pets.Count > 0)
        {
            Dictionary<int, KPetItem>.ValueCollection values = this._pets.Values;
            foreach (KPetItem item in values)
            {
                // The row state is read back from selectedButton.activeSelf after item.Select
                // rather than tracked here. Example: with pet 5 highlighted, clicking pet 5
                // toggles its row off, so select becomes -1 and KUser.selectPet becomes empty if
                // the shop returns no pet for -1.
                if (KUtils.ToInt(item.unselectedButton.name) == select)
                {
                    // 如果选中的就是选定的，那么反选，否则选中
                    item.Select(!item.selectedButton.activeSelf);

                    // 判断是否不选中了
                    select = (item.selectedButton.activeSelf) ? select : -1;
                }
                else
                {
                    item.Select(false);
                }
            }

            // _currSelected holds the highlighted pet's id, or -1 for none. An id with no matching
            // row still clears every highlight and is stored as it is.
            this._currSelected = select;

            
            KShopPet shopPet = KShop.Instance.GetPet(this._currSelected);
            KUser.selectPet = null == shopPet ? string.Empty : shopPet.itemName;
        }
    }

    /// <summary>
    /// 点击返回.
    /// </summary>
    /// <param name="go">Go.</param>
    public override void ClickReturn(GameObject button)
    {
        // 有选中时发送select协议
        if (this._currSelected != -1)
        {
            // Only sent when leaving through the return button; the other exits close without
            // sending.
            KUINetwork.Select(KPacketSelect.SelectType.Pet, this._currSelected);
        }
        
        base.ClickReturn(button);
    }

    /// <summary>
    /// 领养按钮点击.
    /// </summary>
    /// <param name="go">Go.</param>
    private void ClickStake(GameObject button)
    {
        this.Close();
        KNGUIController.Instance.CreateWidget("KEggWidget");
    }

    /// <summary>
    /// 宠物图鉴界面.
    /// </summary>
    /// <param name="go">Go.</param>
    private void ClickHandbook(GameObject button)
    {
        this.Close();
        KNGUIController.Instance.CreateWidget("KPetHandbookWidget");
    }



    public override void OnEnable()
    {
        base.OnEnable();
        _stakeButton = this.GetGOById("stakeButton");
        _stakeTitle = this.GetGOById("stakeButton");
        _handbookButton = this.GetGOById("handbookButton");
        _icon = transform.Find("T/border/icon").GetComponent<UISprite>();
        _eggIcon = transform.Find("T/icon").GetComponent<UISprite>();
        // The first UIGrid found among the children becomes the parent for pet rows.
        _grid = GetComponentInChildren<UIGrid>().transform;
    }
}
