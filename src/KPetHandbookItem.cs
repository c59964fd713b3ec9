/*
 * Holds one row of the pet handbook with three slots, each showing a rarity icon, name,
 * description and picture. KPetHandbookWidget creates the row, calls InitItem for each slot and
 * fills it, then RefreshItem styles the slot as locked or unlocked.
 */
using UnityEngine;

public class KPetHandbookItem : KNGUIWidget
{
	/// <summary>
	/// Style indexes applied to the name and content labels for each lock state.
	/// </summary>
	public static int UnlockedNameLS = 33;
	public static int UnlockedContentLS = 34;
	public static int LockedNameLS = 35;
	public static int LockedContentLS = 36;
	public class Item
	{
		public int		index;
		public int		indexInItem;
		public UILabel 	lineageLabel;
		public UISprite levelIcon;
		public KNGUILabel nameLabel;
		public KNGUILabel contentLabel;
		public GameObject go;
		public GameObject	bg;
		public GameObject	bg1;
		public UISprite icon;
	}
	public Item[]		itemArr;

	public void Open(int index)
	{
		base.Open();
		
	}

	/// <summary>
	/// Binds slot index (0 to 2) to the child objects named by that index; Aindex is the pet's
	/// position in the whole pet list. Renaming the slot object to Aindex lets
	/// KPetHandbookWidget.ClickPet parse the clicked object's name back to that position, and the
	/// rename comes last because the lookups above find the slot by its index name.
	/// </summary>
	public void InitItem(int index,int Aindex)
	{
		
		itemArr[index] = new Item();
		
		itemArr[index].indexInItem		= Aindex;
		itemArr[index].levelIcon		= transform.Find(index.ToString()+"/numbg").GetComponent<UISprite>();
		itemArr[index].nameLabel		= GetGOById("nameLabel"+index.ToString()).GetComponent<KNGUILabel>();
		itemArr[index].contentLabel     = GetGOById("contentLabel"+index.ToString()).GetComponent<KNGUILabel>();
		itemArr[index].go				= transform.Find(index.ToString()).gameObject;
		UIEventListener.Get(itemArr[index].go).onClick += KPetHandbookWidget.Instance.ClickPet;
		// Lets drags that start on a slot scroll the handbook list.
		itemArr[index].go.AddComponent<UIDragScrollView>();
		itemArr[index].bg				= transform.Find(index.ToString()+"/bg").gameObject;
		itemArr[index].bg1				= transform.Find(index.ToString()+"/bg1").gameObject;
		itemArr[index].icon				= transform.Find(index.ToString()+"/icon").GetComponent<UISprite>();
		itemArr[index].go.name			= Aindex.ToString();
	}

	public void RefreshItem(int index,bool lockFlag)
	{
		
		if(lockFlag)
		{
			itemArr[index].nameLabel.styleIndex 		= LockedNameLS;
			itemArr[index].nameLabel.Refresh();
			itemArr[index].contentLabel.styleIndex 		= LockedContentLS;
			itemArr[index].contentLabel.Refresh();

			// A zero-duration tween sets locked slots to half alpha at once.
			TweenAlpha.Begin(itemArr[index].go, 0f, 0.5f);
			TweenAlpha.Begin(itemArr[index].levelIcon.gameObject, 0f, 0.5f);
			TweenAlpha.Begin(itemArr[index].nameLabel.gameObject, 0f, 0.5f);
			TweenAlpha.Begin(itemArr[index].icon.gameObject,0f,0.5f);
			TweenAlpha.Begin(itemArr[index].contentLabel.gameObject, 0f, 0.5f);
		}
		else
		{
			itemArr[index].nameLabel.styleIndex 		= UnlockedNameLS;
			itemArr[index].nameLabel.Refresh();
			itemArr[index].contentLabel.styleIndex 		= UnlockedContentLS;
			itemArr[index].contentLabel.Refresh();
		}
		
		itemArr[index].bg.SetActive(!lockFlag);
		itemArr[index].bg1.SetActive(lockFlag);
		
	}
	

	public override void OnEnable()
	{
		base.OnEnable();
		// Three slots per row; InitItem writes into this array, so it has to run after this.
		itemArr = new Item[3];
		
	}
}
