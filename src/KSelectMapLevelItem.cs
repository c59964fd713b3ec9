/*
 * A list entry for one map level that shows it as either locked or unlocked. Locked shows the buy
 * button, lock text, price background and a lock-tinted map. Unlocked shows the select button and,
 * from a difficulty of 1 up, a difficulty star bar and a score-bonus badge. OnEnable caches the
 * child references and the starting positions of the difficulty elements, so it has to run before
 * Select, InitMapItem or SetLock. SetLock sets the whole visible state for one mode, and Select
 * then swaps only the selected and unselected button pairs.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class KSelectMapLevelItem : KNGUIWidget
{
	public GameObject lockSprite;
	public GameObject unSelectButton;
	public GameObject selectedButton;
	public GameObject buyLockButton;
	public GameObject buyLockButtonLabel;
	public GameObject selectedButtonLabel;
	public GameObject unSelectButtonLabel;
	public UITexture levelMapTexture;
	public UILabel lockSpriteLabel;
	public UILabel levelNameLabel;
	public KNGUIPriceBg priceBg;
	public UILabel priceLabel;
	public UISprite diffBg;
	public UITexture diffSprite;
	public UILabel diffLabel;
	public GameObject scoreAddBg;
	public UILabel scoreAddLabel;
	public UITexture flagTexture;
	public GameObject boderObj;
	public GameObject boderOther;
	public Vector3 diffBgPosition;
	public Vector3 diffSpritePosition;
	public Vector3 diffLabelPosition;
	public int startStarLength = 39;
	public int startDiffBgLength = 160;

	public override void Open()
	{
		base.Open();
	}

	/// <summary>
	/// Shows the selected button and label when flag is true, otherwise the unselected pair; lock
	/// and buy elements are left as they are, so this matches the screen only after SetLock(false)
	/// has hidden them.
	/// </summary>
	public void Select(bool flag)
	{
		this.unSelectButton.SetActive(!flag);
		this.unSelectButtonLabel.SetActive(!flag);
		this.selectedButton.SetActive(flag);
		this.selectedButtonLabel.SetActive(flag);
	}

	/// <summary>
	/// With flag true boderOther is shown and boderObj hidden, false does the reverse, and the flag
	/// texture short name is chosen by the same flag.
	/// </summary>
	public void InitMapItem(bool flag)
	{
		this.boderObj.SetActive(!flag);
		string shortName = (!flag) ? "163" : "399";
		KNGUIUtils.SetTexture(ref this.flagTexture, shortName, true);
		this.boderOther.SetActive(flag);
	}

	/// <summary>
	/// flag true means locked: diff and scoreAdd are ignored and lockString goes on the lock label.
	/// flag false means unlocked: the item starts unselected, with the price and score texts
	/// cleared and the lock label emptied.
	/// </summary>
	public void SetLock(bool flag, string lockString, float diff, float scoreAdd)
	{
		if (flag)
		{
			this.buyLockButton.SetActive(true);
			this.unSelectButton.SetActive(false);
			this.unSelectButtonLabel.SetActive(false);
			this.selectedButton.SetActive(false);
			this.selectedButtonLabel.SetActive(false);
			this.buyLockButtonLabel.SetActive(true);
			this.lockSprite.SetActive(true);
			this.priceBg.gameObject.SetActive(true);
			this.diffBg.gameObject.SetActive(false);
			this.diffLabel.gameObject.SetActive(false);
			this.scoreAddBg.SetActive(false);
			this.scoreAddLabel.text = string.Empty;
			this.levelMapTexture.color = KlevelMapItemCfg.Instance.lockColor;
			this.lockSpriteLabel.text = lockString;
		}
		else
		{
            this.buyLockButton.SetActive(false);
            this.unSelectButton.SetActive(true);
            this.unSelectButtonLabel.SetActive(true);
            this.selectedButton.SetActive(false);
            this.selectedButtonLabel.SetActive(false);
            this.buyLockButtonLabel.SetActive(false);
            this.lockSprite.SetActive(false);
            this.priceBg.gameObject.SetActive(false);
            this.diffBg.gameObject.SetActive(false);
            this.diffLabel.gameObject.SetActive(false);
            this.scoreAddBg.SetActive(false);
            this.priceLabel.text = string.Empty;
            this.scoreAddLabel.text = string.Empty;
            // Below a difficulty of 1 the difficulty bar and score badge stay hidden. From 1 up,
            // the star texture widens by 39 units per difficulty point and the background grows by
            // 70% of the extra width, while label and stars move left by that amount. Example:
            // diff 2.5 gives a star width of (int)97.5 = 97, an extra 58, num 40.6, a background
            // of 160 + 40 = 200, and a 40.6 left shift.
            if (diff >= 1f)
            {
                this.diffSprite.width = (int)(39f * diff);
                float num = (float)(this.diffSprite.width - 39) * 0.7f;
                this.diffBg.width = this.startDiffBgLength + (int)num;
                this.diffLabelPosition.x = this.diffLabelPosition.x - num;
                this.diffLabel.transform.localPosition = this.diffLabelPosition;
                this.diffSpritePosition.x = this.diffSpritePosition.x - num;
                this.diffSprite.transform.localPosition = this.diffSpritePosition;
                this.diffBg.gameObject.SetActive(true);
                this.diffLabel.gameObject.SetActive(true);
                this.scoreAddBg.SetActive(true);
                // scoreAdd is a fraction shown as a whole percent by truncation, so 0.5 shows as
                // 50.
                this.scoreAddLabel.text = "得分提升+" + (int)(scoreAdd * 100f) + "%";
            }
            this.levelMapTexture.color = KlevelMapItemCfg.Instance.unLockColor;
            this.lockSpriteLabel.text = string.Empty;
		}
    }

	public override void OnEnable()
	{
		base.OnEnable();
		// Inspector-assigned references are overwritten here; transform.Find returns null for a
		// missing path, so the following member access throws.
		this.lockSprite = base.transform.Find("bg/LockLabelSprite").gameObject;
		this.unSelectButton = base.GetGOById("unSelectButton");
		this.selectedButton = base.GetGOById("selectedButton");
		this.buyLockButton = base.GetGOById("unLockButton");
		this.buyLockButtonLabel = base.GetGOById("unLockBtnLabel");
		this.selectedButtonLabel = base.GetGOById("selectedLabel");
		this.unSelectButtonLabel = base.GetGOById("unSelectLabel");
		this.levelMapTexture = base.transform.Find("bg/MapTexture").GetComponent<UITexture>();
		this.lockSpriteLabel = base.GetGOById("unLockLabel").GetComponent<UILabel>();
		this.levelNameLabel = base.GetGOById("levelNameLabel").GetComponent<UILabel>();
		this.priceBg = base.GetGOById("priceBg").GetComponent<KNGUIPriceBg>();
		this.priceLabel = base.GetGOById("priceLabel").GetComponent<UILabel>();
		this.diffBg = base.transform.Find("bg/diffCBg").GetComponent<UISprite>();
		this.diffSprite = base.transform.Find("bg/diffCBg/star").GetComponent<UITexture>();
		this.diffLabel = base.GetGOById("diffLabel").GetComponent<UILabel>();
		this.scoreAddBg = base.transform.Find("bg/scoreAddBg").gameObject;
		this.scoreAddLabel = base.GetGOById("scoreAddLabel").GetComponent<UILabel>();
		this.flagTexture = base.transform.Find("bg/levelNameSprite").GetComponent<UITexture>();
		this.boderObj = base.transform.Find("bg/boder").gameObject;
		this.boderOther = base.transform.Find("bg/borderTexture").gameObject;
		// These captured local positions are the origins from which SetLock's difficulty layout is
		// shifted.
		this.diffBgPosition = this.diffBg.transform.localPosition;
		this.diffLabelPosition = this.diffLabel.transform.localPosition;
		this.diffSpritePosition = this.diffSprite.transform.localPosition;
	}
}
