/*
 * Plays the egg-opening sequence. Open(index) loads the base and show effect prefabs for egg 1 or
 * 2. Open then instantiates both in front of the bg sprite, hides the show effect and hooks the bg
 * click. The first click swaps the base effect for the show effect, plays a sound, unhooks itself
 * and records the time. Update closes the widget openEggTime (2 s) later, and Close creates
 * KEggResultWidget. Start also moves the main quest from step 4 to 5 with a guide sound when
 * GetAchID returns 7.
 */
using UnityEngine;

public class KopenEggWidget : KNGUIWidget
{
    public static KopenEggWidget Instance;

    private GameObject _propFx;
    private GameObject _idleFx;

    private GameObject _baseFx;
    private GameObject _showFx;
    private GameObject baseFx;
    private GameObject showFx;


	private static float openEggTime = 2f;

    void Start()
    {
        Instance = this;
		if (KNGUIConfigs.MainQuestStep == 4 && KNGUIUtils.GetAchID()==7){
			KSoundManager.PlayInterlude(Resources.Load(KNGUIUtils.UISoundPath + "eggGuide") as AudioClip);
			KNGUIConfigs.MainQuestStep = 5;
		}
    }



    private float time;
    private bool _isSetTime = false;
    private bool _isClose = false;
    void Update()
    {
        if (Time.time - time > openEggTime && _isSetTime && !_isClose)
        {
            // _isClose makes Close, and so the result widget, run only once.
            _isClose = true;
            Close();
        }
    }

    public void playOpenEggFx(GameObject button)
    {
        time = Time.time;
        _isSetTime = true;
        if (baseFx.activeSelf)
        {
            baseFx.SetActive(false);
        }
        if (!showFx.activeSelf)
        {
            showFx.SetActive(true);
        }

        KSoundManager.PlayInterlude(Resources.Load(KNGUIUtils.UISoundPath + "openUltraEgg1") as AudioClip);
        // Unhooking stops further clicks from resetting the timer and replaying the sound.
        UIEventListener.Get(this.transform.Find("bg").gameObject).onClick -= this.playOpenEggFx;
        
    }

    public void Open(int index)
    {
        // Any other index keeps the prefabs from an earlier call, which are null on a new widget.
        switch (index)
        {
            case 1:
                _baseFx = Resources.Load(KNGUIUtils.FXPath + "dan01_baseFx") as GameObject;
                _showFx = Resources.Load(KNGUIUtils.FXPath + "dan01_showFx") as GameObject;
                break;
            case 2:
                _baseFx = Resources.Load(KNGUIUtils.FXPath + "dan02_baseFx") as GameObject;
                _showFx = Resources.Load(KNGUIUtils.FXPath + "dan02_showFx") as GameObject;
                break;
            default:
                break;
        }
        Open();
    }

    public override void Open()
    {
        base.Open();
        baseFx = TransformUtils.Instantiate(_baseFx, transform);
        showFx = TransformUtils.Instantiate(_showFx, transform);
        KNGUIUtils.RefreshRQByWidget(
            transform.Find("bg").GetComponent<UIWidget>(), 
            RenderQueueModifier.RenderType.FRONT, 
            baseFx);
        KNGUIUtils.RefreshRQByWidget(
            transform.Find("bg").GetComponent<UIWidget>(), 
            RenderQueueModifier.RenderType.FRONT, 
            showFx);
        showFx.SetActive(false);
        UIEventListener.Get(this.transform.Find("bg").gameObject).onClick += this.playOpenEggFx;

        KSoundManager.PlayInterlude(Resources.Load(KNGUIUtils.UISoundPath + "LotteryProgress_Music") as AudioClip);
        
    }

    public override void Close()
    {
        base.Close();
        KNGUIController.Instance.CreateWidget("KEggResultWidget");

    }
}
