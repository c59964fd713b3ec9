/*
 * A small indicator dot that switches its sprite between an unlocked and a locked look, and shows
 * or hides a separate highlight sprite for the selected state; OnEnable must find both child
 * sprites before SetSelect or SetUnLock run.
 */
using UnityEngine;

public class KSelectPointItem : KNGUIWidget
{
	public UISprite pointSprite;
	public UISprite selectPoint;

	public override void Open()
	{
		base.Open();
	}

	public void SetSelect(bool flag)
	{
		if (flag)
		{
			this.selectPoint.gameObject.SetActive(true);
			KNGUIUtils.SetSprite(ref this.selectPoint, "211", false, KNGUIUtils.Instance.globalAtlas);
		}
		else
		{
			this.selectPoint.gameObject.SetActive(false);
		}
	}

	public void SetUnLock(bool flag)
	{
		if (flag)
		{
			KNGUIUtils.SetSprite(ref this.pointSprite, "81", false, KNGUIUtils.Instance.globalAtlas);
		}
		else
		{
			KNGUIUtils.SetSprite(ref this.pointSprite, "79", false, KNGUIUtils.Instance.globalAtlas);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		this.pointSprite = base.transform.Find("pointSprite").GetComponent<UISprite>();
		this.selectPoint = base.transform.Find("selectPoint").GetComponent<UISprite>();
	}
}
