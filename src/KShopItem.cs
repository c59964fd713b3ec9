/*
 * Base for shop items. It keeps each item's locked and in-use flags under its itemName, storing
 * lock state through KGameState and use state through PlayerPrefs.
 */
using UnityEngine;


[SelectionBase]
public class KShopItem : MonoBehaviour
{
	public string itemName;
	public string itemDisplayName;
	public string itemDescription;

	//是否直接解锁
	public bool alwaysUnLock = true;

	private bool _itemLock = true;
	/// <summary>
	/// Stored values: locked 0, unlocked 1; in use 8, not in use 4.
	/// </summary>
	public enum State
	{
		Locked = 0,
		Unlocked = 1,
		UnUsing = 4,
		Using = 8,
	}
	private bool _itemUsing = true;

	private string itemKey
	{
		get
		{
			return itemName;
		}
	}

	public virtual bool itemLocked
	{
		get
		{
			return _itemLock;
		}
		set
		{
			if (_itemLock != value)
			{
				_itemLock = value;
				Save();
			}
		}
	}
	
	public virtual bool itemUsing
	{
		get
		{
			return _itemUsing;
		}
		set
		{
			// Changes are ignored while the item is locked.
			if (!_itemLock)
			{
				_itemUsing = value;
				PlayerPrefs.SetInt(itemKey, _itemUsing ? (int)(State.Using) : (int)(State.UnUsing));
			}
		}
	}
	
	public virtual bool UseItem()
	{
		if (_itemLock)
			return false;
		return true;
	}
	
	public virtual void Load()
	{
		if (alwaysUnLock)
		{
			_itemLock = false;
		}
		else
		{
			// The item is locked unless a stored value other than 0 exists; alwaysUnLock skips the
			// stored value entirely.
			_itemLock = KGameState.GetInt(itemKey, (int)(State.Locked)) == (int)(State.Locked);
		}
		// A missing pref counts as in use.
		_itemUsing = PlayerPrefs.GetInt(itemKey, (int)(State.Using)) == (int)(State.Using);
	}
	
	public virtual void Save()
	{
		KGameState.SetInt(itemKey, _itemLock ? (int)(State.Locked) : (int)(State.Unlocked));
	}
	
	protected virtual void OnEnable()
	{
		
	}
	
	protected virtual void OnDisable()
	{
	}
}
