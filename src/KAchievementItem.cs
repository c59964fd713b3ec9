/*
 * One row of the achievement list. The owning widget fills its two labels and sets its state, and
 * ChangeState switches the row to completed with an animation.
 */
using UnityEngine;

public class KAchievementItem : KNGUIWidget {

    public GameObject completeButton;
	public GameObject completeTexture;
	public UILabel achievementName;
	public UILabel achievementContent;

    public override void Open()
    {
        base.Open();
        // UIDragScrollView passes drags that start on the button to the enclosing scroll view, so
        // the list still scrolls when a drag begins on a row's button.
        completeButton.AddComponent<UIDragScrollView>();
    }
    
    /// <summary>
    /// Exactly one of the two objects is visible: the button while the row is incomplete, the
    /// completion image once it is done.
    /// </summary>
    public void SetState(bool complete)
    {
        completeTexture.SetActive(complete);
        completeButton.SetActive(!complete);
    }
    public void ChangeState()
    {
        completeButton.SetActive(false);
        completeTexture.SetActive(true);
        KAnimationEffectConfig.Instance.StartAnimationByName("rightToptoCenterHit", completeTexture.transform);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        completeButton = GetGOById("completeButton");
        completeTexture = transform.Find ("bg/completeTexture").gameObject;
        achievementName = GetGOById("achievementName").GetComponent<UILabel>();
        achievementContent = GetGOById("achievementContent").GetComponent<UILabel>();
    }
}
