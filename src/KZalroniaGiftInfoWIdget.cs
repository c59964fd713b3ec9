/*
 * An info popup that closes itself when its one button is clicked; OnEnable finds the child named
 * button, and Open wires its click.
 */
using UnityEngine;

public class KZalroniaGiftInfoWIdget : KNGUIWidget
{
	public static KZalroniaGiftInfoWIdget Instance;

	private GameObject _button;

	public override void Open()
	{
		base.Open();
		UIEventListener.Get(this._button).onClick += new UIEventListener.VoidDelegate(this.ClickButton);
	}

	private void ClickButton(GameObject button)
	{
		this.Close();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		this._button = base.transform.Find("button").gameObject;
	}
}
