/*
 * Shows a two-part text on a child UILabel, with each side of the slash in its own colour using
 * NGUI colour tags.
 */
using UnityEngine;

public class SlashLabel:MonoBehaviour
{
	public Color frontColor;
	public Color behindColor;
	private UILabel _label;
	private string _frontColor;
	private string _behindColor;

	public void SetText(string text)
	{
		// Only text with exactly one slash is shown; "3/10" gives "3" and "10", and anything else
		// leaves the label unchanged.
		string[] _textArr = text.Split('/');
		if(_textArr.Length!=2)
			return ;
		else
			SetText(_textArr[0],_textArr[1]);
	}

	public void SetText(string frontText,string behindText)
	{
		// The slash itself is drawn in the behind colour; Start must have run first to set the
		// label and colours.
		_label.text = "["+_frontColor+"]"+frontText+"[-]["+_behindColor+"]/"+behindText+"[-]";
	}

	// Use this for initialization
	void Start () 
	{
		_label = GetComponentInChildren<UILabel>();
		_frontColor = NGUIText.EncodeColor(frontColor);
		_behindColor = NGUIText.EncodeColor(behindColor);
	}
}
