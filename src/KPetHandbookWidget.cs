/*
 * Lists every pet from the shop as a grid of three-slot rows and opens the detail page for the pet
 * tapped. Instance is set in OnEnable so each row's slots can route clicks to ClickPet.
 */
using UnityEngine;

public class KPetHandbookWidget : KNGUIWidget
{
	public static KPetHandbookWidget Instance;
	Transform 				_grid;
	KBottomWidget 			_bw;
	KShopPet[]				petArr;

	/// <summary>
	/// The button name holds the pet's list index, set by KPetHandbookItem.InitItem.
	/// </summary>
	public void ClickPet(GameObject button)
	{
		Close();
		int index = KUtils.ToInt(button.name);
		KPetDetailWidget.currPet = petArr[index];
		KNGUIController.Instance.CreateWidget("KPetDetailWidget",false,true);
	}

	public override void Open()
	{

	    _bw = KNGUIController.Instance.CreateWidget("KBottomWidget",false, true) as KBottomWidget;
		if(_bw)
		{
			_bw.startButton.SetActive(false);
		}

		petArr = KShop.Instance.GetPets();
		if(petArr != null && petArr.Length > 0)
		{
			// Rows needed for n pets, rounded up: 7 pets give (7-1)/3+1 = 3 rows, and slots 7 and
			// 8 of the last row are hidden below.
			int needLineCount = (petArr.Length-1)/3+1;
			for(int lineIndex=  0;lineIndex < needLineCount ;lineIndex++)
			{
				KPetHandbookItem item = KNGUIController.Instance.CreateWidget("KPetHandbookItem",false,true) as KPetHandbookItem;
				item.transform.parent = _grid;
				
				for(int itemIndex = 0;itemIndex < 3;itemIndex++)
				{
					int i = itemIndex + lineIndex*3;
					item.InitItem(itemIndex,i);
					
					
					
					// Slots past the end of the pet list are hidden rather than filled.
					if(i >= petArr.Length)
					{
						item.itemArr[itemIndex].go.SetActive(false);
					}
					else
					{
						KNGUIUtils.SetRarity(ref item.itemArr[itemIndex].levelIcon, petArr[i].rarityDescription);
						item.itemArr[itemIndex].nameLabel.label.text 			= petArr[i].itemDisplayName;
						KNGUIUtils.SetIcon(ref item.itemArr[itemIndex].icon, petArr[i].iconName, true);
						item.itemArr[itemIndex].contentLabel.label.text			= petArr[i].itemDescription;
						item.RefreshItem(itemIndex,petArr[i].itemLocked);
					}
					
				}
				
			}
		}
		
		base.Open();
		
	}

	public override void OpenCompleted ()
	{
		base.OpenCompleted ();
		UIEventListener.Get(_bw.returnButton).onClick += ClickReturn;
		
	}

	public override void Close()
	{
		_bw.Close();
		base.Close();
	}
	
	public override void OnEnable()
	{
		Instance = this;
		base.OnEnable();
		// Rows are parented under the first UIGrid found in this widget's children.
		_grid = GetComponentInChildren<UIGrid>().transform;
	}
}
