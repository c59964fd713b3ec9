/*
 * The top widget of a run; it carries the pointing hands of the boss-chicken guide. A hand marks
 * a world point: the point goes to UI coordinates under the top anchor (the widget's pivot is
 * Top), and the hand is drawn there by KNGUIUtils.AddHand. The egg hand is added when the egg
 * guide opens and removed by CheckEggHand when the guide is tapped. The hand on the boss is made
 * on the first refresh and moved by later ones; a far point moves it off screen.
 */
using UnityEngine;

public class KGameTWidget : KNGUIWidget
{
	public static KGameTWidget Instance;

	private GameObject _eggHand;
	private GameObject _chickenHand;

	public void AddHandForEgg(Vector3 position)
	{
		CheckEggHand();
		_eggHand = AddHand(position);
	}

	public void CheckEggHand()
	{
		if (_eggHand != null)
		{
			Destroy(_eggHand);
		}
	}

	public void RefreshHandOnChicken(Vector3 position)
	{
		if (_chickenHand == null)
		{
			_chickenHand = AddHand(position);
		}
		else
		{
			Vector3 pos = KNGUIUtils.TransformPosToUI(position, UIAnchor.Side.Top, false);
			_chickenHand.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
		}
	}

	/// <summary>
	/// AddHand puts its ring at (offsetX - 30, offsetY + 35), so the offsets are shifted to put
	/// the ring on the point.
	/// </summary>
	private GameObject AddHand(Vector3 position)
	{
		Vector3 pos = KNGUIUtils.TransformPosToUI(position, UIAnchor.Side.Top, false);
		return KNGUIUtils.AddHand(gameObject, pos.x + 30f, pos.y - 35f);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Instance = this;
	}
}
