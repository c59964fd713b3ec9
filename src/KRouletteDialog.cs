/*
 * Runs a prize wheel. Pressing rotate while idle asks the server for a spin; on success,
 * FixedUpdate speeds the wheel up, slows it near a target angle and stops it there. After a
 * configured pause, an item dialog shows the prize, and its callback hands the item over and
 * resets the wheel. A three-value state keeps both the rotate and close buttons inert outside
 * idle, while the ring of lights blinks in a three-phase pattern the whole time.
 */
using UnityEngine;

public class KRouletteDialog : KNGUIWidget {
	
    enum state
    {
        idle,
        rotating,
        end,
    }

    Transform _roulette;

    GameObject _fx;
    GameObject _propFx;

    GameObject _rotateButton;
    GameObject _closeButton;

    GameObject _coin;
    GameObject _price;
    GameObject _free;

    KNGUILabel _coinCount;

    /// <summary>
    /// Filled in OnEnable from the ids light1 through light13.
    /// </summary>
    GameObject[] _lightArr = new GameObject[13];
    int _lightFlag = 1;

    float _speed;

    /// <summary>
    /// _objRotZ is the total angle the spin must reach; _rotateIndex is the angle accumulated so
    /// far and is applied directly as the wheel's Z rotation.
    /// </summary>
    float _objRotZ;
    float _rotateIndex;

    state _currState;

    /// <summary>
    /// Time.time at the moment the wheel stopped; the end delay is measured from it.
    /// </summary>
    float _endTS;

    int _frameCount;

    public override void Open()
    {
        base.Open();

        _fx = Resources.Load(KNGUIUtils.FXPath + "baozha1") as GameObject;

        Refresh();
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();

        UIEventListener.Get(_rotateButton).onClick += ClickGo;
        UIEventListener.Get(_closeButton).onClick += ClickClose;
    }

    public override void Close()
    {
        base.Close();

        UIEventListener.Get(_rotateButton).onClick -= ClickGo;
        UIEventListener.Get(_closeButton).onClick -= ClickClose;
    }

    /// <summary>
    /// Returns the wheel to idle at zero degrees. The free label shows for the first spin, and the
    /// coin icon and price show afterwards.
    /// </summary>
    void Refresh()
    {
        _lightFlag = 1;

        _coinCount.label.text = KGameState.Coin.ToString();

        _currState = state.idle;
        _roulette.transform.localEulerAngles = Vector3.zero;

        bool isFirst = KRoulette.Instance.isFirst;

        _free.SetActive(isFirst);
        _coin.SetActive(!isFirst);
        _price.SetActive(!isFirst);
    }

    void ClickGo(GameObject button)
    {
        if (_currState == state.idle)
        {
            // RotateCallBack unsubscribes itself, so each request adds and removes one handler.
            KUINetwork.Callback += RotateCallBack;
            KUINetwork.Roulette();
            _coinCount.label.text = KGameState.Coin.ToString();
        }
    }

    void ClickClose(GameObject button)
    {
        if (_currState == state.idle)
        {
            Close();
        }
    }

    void RotateCallBack(bool result)
    {
        KUINetwork.Callback -= RotateCallBack;

        if (result)
        {
            Rotate();
        }
    }

    void Rotate()
    {
        _rotateIndex = 0f;
        _speed = 0f;

        // The target is the prize angle plus minLaps full turns; for example, a point of 90 with
        // minLaps 3 gives 90 + 1080 = 1170 degrees.
        _objRotZ = KRoulette.Instance.currPoint + KRouletteDialogCfg.Instance.minLaps * 360f;

        _currState = state.rotating;
    }

    void RotateComplete()
    {
        KNGUIController.Instance.OpenItemDialog(Give, 1, KNGUIUtils.GetINandDNByProductID(KRoulette.Instance.currItem.shopItemID)[0], "x" + KRoulette.Instance.currItem.shopItemCount, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Called by the item dialog; Refresh puts the state back to idle, which re-enables both
    /// buttons.
    /// </summary>
    void Give()
    {
        KRoulette.Instance.GiveItem();
        Refresh();
    }

	public override void OnEnable () {
        base.OnEnable();

        _roulette = GetGOById("roulette").transform;

        _rotateButton = GetGOById("rotateButton");
        _closeButton = GetGOById("closeButton");

        _coin = GetGOById("coin");
        _price = GetGOById("price");
        _free = GetGOById("free");

        _coinCount = GetGOById("coinCount").GetComponent<KNGUILabel>();

        for (int i = 0; i < _lightArr.Length; i++)
        {
            _lightArr[i] = GetGOById("light" + (i + 1));
        }
	}

    void FixedUpdate()
    {
        if (Application.isPlaying)
        {
            // Every lightChange physics steps the phase advances, and the lights whose index mod 3
            // equals the phase turn on. Phase 1, for example, lights indices 1, 4, 7 and 10, that
            // is light2, light5, light8 and light11.
            if (_frameCount % KRouletteDialogCfg.Instance.lightChange == 0)
            {
                int lightFlag = _lightFlag % 3;
                for (int i = 0; i < _lightArr.Length; i++)
                {
                    _lightArr[i].SetActive((i % 3) == lightFlag);
                }

                _lightFlag++;
            }

            if (_currState == state.rotating)
            {
                // The wheel accelerates up to speedMax until it is within slowDownRotZ of the
                // target, then decelerates without dropping below speedMin. The factor
                // fixedDeltaTime * 50 equals 1 at a 0.02 second step, so config values read as
                // per-step amounts at that rate.
                if (_rotateIndex < _objRotZ - KRouletteDialogCfg.Instance.slowDownRotZ)
                {
                    if (_speed < KRouletteDialogCfg.Instance.speedMax)
                    {
                        _speed += KRouletteDialogCfg.Instance.speedInc * Time.fixedDeltaTime * 50f;
                    }
                }

                if (_rotateIndex >= _objRotZ - KRouletteDialogCfg.Instance.slowDownRotZ)
                {
                    if (_speed > KRouletteDialogCfg.Instance.speedMin)
                    {
                        _speed -= KRouletteDialogCfg.Instance.speedDec * Time.fixedDeltaTime * 50f;

                        if (_speed < KRouletteDialogCfg.Instance.speedMin)
                        {
                            _speed = KRouletteDialogCfg.Instance.speedMin;
                        }
                    }
                }

                _rotateIndex += _speed * Time.fixedDeltaTime * 50f;
                _roulette.localEulerAngles = new Vector3(0, 0, _rotateIndex);

                // Passing the target switches to end within the same step, so the burst effect
                // below is spawned exactly once per spin and given a render queue in front of the
                // close button.
                if (_rotateIndex >= _objRotZ)
                {
                    _currState = state.end;
                    _endTS = Time.time;
                }

                if (_currState == state.end)
                {
                    _propFx = TransformUtils.Instantiate(_fx, _rotateButton.transform);
                    KNGUIUtils.RefreshRQByWidget(_closeButton.GetComponent<UIWidget>(), RenderQueueModifier.RenderType.FRONT, _propFx);
                }
            }
            else if (_currState == state.end)
            {
                // Once endDuration seconds have passed since the stop, the prize dialog is opened.
                if (Time.time - _endTS >= KRouletteDialogCfg.Instance.endDuration)
                {
                    RotateComplete();
                }
            }

            _frameCount++;
        }
    }
}
