/*
 * Fills one level card with a map texture, description, reward icon, material count and a
 * difficulty strip whose width scales with the difficulty value. `OnEnable` caches the child
 * widgets and the label's base position, and `InitMap` or `ChangeMap` then fills them, with
 * `SetDiff` resizing the strip.
 */
using UnityEngine;

public class KParentMapItem : KNGUIWidget
{
    public UITexture mapT;
	public UILabel rewardLabel;
    public UISprite rewardSprite;
    public UISprite levelBg;

	public UILabel levelDescriptionLabel;
    public UILabel matCountLabel;
    public UISprite diffBg;
    public UITexture diffSprite;
    public UILabel diffLabel;
    public Vector3 diffBgPosition;
    public Vector3 diffSpritePosition;
    public Vector3 diffLabelPosition;
    public GameObject changeButton;

    private Vector3 _diffBgPosition;
    private Vector3 _diffSpritePosition;
    private Vector3 _diffLabelPosition;

    public bool isDifficult;
    public int index = -1;
    private int _startStarLength = 39;
    private int _startDiffBgLength = 100;
    /// <summary>
    /// Width of one difficulty star in pixels. `SetDiff` multiplies it by the difficulty to size
    /// the star strip.
    /// </summary>
    private int _diffOffect = 39;
    public override void Open()
    {
        base.Open();
    }
	
	public void InitMap(string levelName,string levelDescription,string rewardSpriteName,float diff,int matCount)
	{
        KNGUIUtils.SetTexture(ref mapT, levelName, false);
		levelDescriptionLabel.text = levelDescription;
	    KNGUIUtils.SetIcon(ref rewardSprite, rewardSpriteName, true);
        matCountLabel.text = "x"+matCount.ToString();
        SetDiff(diff);		
	}
    /// <summary>
    /// 修改diff长度
    /// </summary>
    public void SetDiff(float diff, bool changeBg = false)
    {
        // Values below 1 leave the strip unchanged. Worked example for a value of 3: the star
        // width is 117 and the background grows by (117-39)*0.8 = 62.4, so its width is 162. The
        // label shifts left by half the growth, 31, giving x = -18-31 = -49.
        if (diff >= 1)
        {
            // Starts from the cached base position on every call, so repeated calls do not
            // accumulate the offset.
            _diffLabelPosition = diffLabelPosition;
            diffSprite.width = (int)(_diffOffect*diff);
            float addDiffLength = (diffSprite.width - _diffOffect)*0.8f;//一个星星是39+，一个方框是100+
            diffBg.width = _startDiffBgLength + (int)addDiffLength;
            float fix = (diffBg.width - _startDiffBgLength) / 2f;
            _diffLabelPosition.x -= fix;
            diffLabel.transform.localPosition = _diffLabelPosition;
        }

    }
	
	public void ChangeMap(bool isdiff,string levelName,string levelDescription,string rewardSpriteName,float diff,int matCount)
	{
        InitMap(levelName, levelDescription, rewardSpriteName, diff, matCount);
        // Chooses the card background sprite by difficulty flag after refilling the card.
        string showSprite = isdiff ? "281" : "280";
        KNGUIUtils.SetIcon(ref levelBg, showSprite, false);	
	}
	
	public void Refresh(bool isLock)
	{

	}

    #region MonoBehaviour
    public override void OnEnable()
    { 
        base.OnEnable();
		levelDescriptionLabel = GetGOById("levelDescription").GetComponent<UILabel>() as UILabel;
        mapT = transform.Find("bg").GetComponent<UITexture>() as UITexture;
        rewardSprite = transform.Find("bg/BgSprite/Sprite/evSprite").GetComponent<UISprite>() as UISprite;
        diffBg = transform.Find("bg/BgSprite/diffBg").GetComponent<UISprite>() as UISprite;
        diffSprite = transform.Find("bg/BgSprite/diffBg/star").GetComponent<UITexture>() as UITexture;
        diffLabel = GetGOById("diffTitle").GetComponent<UILabel>() as UILabel;
        changeButton = transform.Find("ChangeButton").gameObject;
        levelBg = transform.Find("bg/BgSprite").GetComponent<UISprite>() as UISprite;
        matCountLabel = GetGOById("matCount").GetComponent<UILabel>() as UILabel;
        diffBgPosition = diffBg.transform.localPosition;
        // Fixed base position of the difficulty label, which `SetDiff` offsets to keep it centred
        // on the grown background.
        diffLabelPosition = new Vector3(-18, 95, 0);
        diffSpritePosition = diffSprite.transform.localPosition;
    }
    #endregion

}
