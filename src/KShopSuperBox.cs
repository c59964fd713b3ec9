/*
 * Super box prop: a successful purchase sets the count to 1 and rolls a box index from 1 to 6.
 */
using UnityEngine;

public class KShopSuperBox : KShopProp {

	static int _maxIndex = 6;
	public int currIndex {
		get {
			return _currIndex;
		}
		set {
			_currIndex = value;
		}
	}

	/// <summary>
	/// Static, so every super box shares one index, including through the instance property.
	/// </summary>
	static int _currIndex = 0;



	public override bool Buy () {
		if (base.Buy ()) {
			currentCount = 1;
			_currIndex = Random.Range (0, 6)+1;
			return true;
		}


		return false;
	}



	public class BoxInfo {
	}

	void Start () {
	}



}
