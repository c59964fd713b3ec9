/*
 * Pause menu: continue closes it and opens `KContinueWidget`, while exit breaks the running game
 * and returns to the main screen. `OnEnable` caches the buttons, and `Open` hooks their handlers.
 */
using UnityEngine;

public class KPauseWidget : KNGUIWidget
{
    GameObject _shield;
    GameObject _continueButton;
    GameObject _exitButton;
    GameObject _exitTitle;
    #region UIEvent
    /// <summary>
    /// 打开的时候做的操作
    /// </summary>
    public override void Open()
    {
        base.Open();

        // The exit button and its title appear only once `KUser.gameGuided` is true.
        _exitButton.SetActive(KUser.gameGuided);
        _exitTitle.SetActive(KUser.gameGuided);

        UIEventListener.Get(_continueButton).onClick += ClickContinue;
        UIEventListener.Get(_exitButton).onClick += ClickExit;
    }


    public void ClickContinue(GameObject button)
    {
        Close();
        KNGUIController.Instance.CreateWidget("KContinueWidget", false,true);
    }

    public void ClickExit(GameObject button)
    {
        Close();
        // Pauses the game before breaking it, and clears the direct level-switch flag only if temp
        // data exists.
        KGameManager.Instance.PauseGame();
        KIGameMode.Instance.BreakGame();
        KNGUIUtils.Instance.JumpToMain("KMainWidget");
        if (KGameTempData.Instance != null)
        {
            KGameTempData.Instance.directlySwitchLevel = false;
        }
    }
    #endregion

    #region MonoBehaviour

    public override void OnEnable()
    {
        base.OnEnable();
        _shield = GetGOById("shield");
        _continueButton = GetGOById("continueButton");
        _exitButton = GetGOById("exitButton");
        _exitTitle = GetGOById("exitTitle");
    }
    #endregion
}
