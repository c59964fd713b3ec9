/*
 * Places a click trigger over a given GameObject for a guide step. Open(go) moves the trigger to
 * go's world position while keeping the trigger's own local z. It also copies the size of the
 * first BoxCollider found under go. A click closes the widget and invokes ClickAction once, then
 * clears it, so listeners must subscribe again for the next step.
 */
using System;

using UnityEngine;

public class KUIGuideWidget : KNGUIWidget {
	private Transform _trigger;
	public event Action<GameObject> ClickAction;

	#region override fucntion

	public override void Open() {
		base.Open();
		UIEventListener.Get(_trigger.gameObject).onClick += this.ClickTrigger;
        
	}

	public void Open(GameObject go) {
		Open();
		float z = _trigger.localPosition.z;
		_trigger.position = go.transform.position;
		_trigger.localPosition = new Vector3(_trigger.localPosition.x, _trigger.localPosition.y, z);

		BoxCollider buttonBox = go.GetComponentInChildren<BoxCollider>();
		if (buttonBox != null) {
			_trigger.GetComponent<BoxCollider>().size = buttonBox.size;
		}
	}

	public override void Close() {
		base.Close();
	}

	private void ClickTrigger(GameObject button) {
		Close();

		if (ClickAction != null) {
			ClickAction(button);
			ClickAction = null;
		}
	}

	public override void OnEnable() {
		base.OnEnable();
		_trigger = transform.Find("trigger");
	}

	#endregion
}
