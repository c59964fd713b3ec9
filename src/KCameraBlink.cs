/*
 * Full-screen flash drawn with immediate-mode GUI. A centred square texture grows and fades in
 * over startDuration, holds for continueDuration, then fades out over endDuration, after which the
 * GameObject destroys itself. The three-state machine advances inside OnGUI using the timestamp in
 * _TS. _progress drives the alpha throughout and the size during the first phase.
 */
using UnityEngine;

public class KCameraBlink : MonoBehaviour {
    
    public Texture blinkTexture;

    public float startDuration = 1f;
    public float continueDuration = 0.2f;
    public float endDuration = 0.2f;
    
    private _state currentState;
    private float _progress;
    private float _TS;//time stamp
    public float textureScale = 1.5f;

    
    void Awake()
    {
        // Without a texture the object removes itself at once and never draws.
        if (blinkTexture == null)
        {
            print("error:have no blinkTexture");
            Destroy(gameObject);
            return;
        }

        _progress = 0f;
        _TS = Time.time;
        currentState = _state.start;
    }
    
    void OnGUI()
    {
        switch (currentState)
        {
            case _state.start:
                float _timeProgress = (Time.time - _TS) / startDuration;
                // SmoothStep eases the timeline: halfway through startDuration it gives 0.5, so
                // alpha is 0.5 and the square is half size.
                _progress = Mathf.SmoothStep(0.0f, 1.0f, _timeProgress);
                if (_timeProgress >= 1.0f)
                {
                    currentState = _state.continued;
                    _TS = Time.time;
                }
                break;
            case _state.continued:
                if (Time.time - _TS >= continueDuration)
                {
                    currentState = _state.end;
                    _TS = Time.time;
                }
                break;
            case _state.end:
                _timeProgress = (Time.time - _TS) / endDuration;
                _progress = Mathf.SmoothStep(1.0f, 0.0f, _timeProgress);
                if (_timeProgress >= 1.0f)
                {
                    Destroy(gameObject);
                }
                break;
        }
        
        GUI.depth = 0;
        Color orgColor = GUI.color;
        GUI.color = new Color(1f, 1f, 1f, _progress);
        // since we have only one texture, we can set custom rect manually.
        float maxScreenWH;
        if (Screen.width > Screen.height)
        {
            maxScreenWH = Screen.width;
        }
        else
        {
            maxScreenWH = Screen.height;
        }

        // The square's side is the larger screen dimension times textureScale. At 1920×1080 and
        // 1.5 it ends at 2880 px, centred on (960, 540), so it overflows the screen.
        Rect texturePrect = new Rect(0f, 0f, _progress * maxScreenWH * textureScale, _progress * maxScreenWH * textureScale);
        // After the first phase the square stays at full size and only the alpha changes.
        if (currentState != _state.start)
        {
            
            float tempValue = maxScreenWH * textureScale;
            texturePrect.height = tempValue;
            texturePrect.width = tempValue;
            
        }
            texturePrect.center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        GUI.DrawTexture(texturePrect, blinkTexture);
        // Restores the colour so that later GUI drawing is not tinted.
        GUI.color = orgColor;
    }
    
    private enum _state
    {
        start,
        continued,
        end
    }

}
