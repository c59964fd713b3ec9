/*
 * Moves the object back and forth between startPoint and endPoint, which are given relative to the
 * object and turned into world positions on enable. _positionFilter moves between 0 and 1 at
 * speedFilter per second, so speed 0.5 takes 2 seconds per leg.
 */
using UnityEngine;

// 自动移动
public class KTranslator : MonoBehaviour
{
    public float speedFilter = 0;

    public Vector3 startPoint;
    public Vector3 endPoint;

    private float _speedFilter;
    private float _positionFilter;

    private Vector3 _startPoint;
    private Vector3 _endPoint;

    void OnEnable()
    {
        _speedFilter = speedFilter;
        _startPoint = transform.TransformPoint(startPoint);
        _endPoint = transform.TransformPoint(endPoint);
    }

    void Update()
    {
        // Direction flips only after the fraction passes an end; Lerp clamps that overshoot, so
        // the object holds at the endpoint for the frame.
        if (_positionFilter < 0)
        {
            _speedFilter = Mathf.Abs(speedFilter);
        }
        if (_positionFilter > 1)
        {
            _speedFilter = -Mathf.Abs(speedFilter);
        }

        _positionFilter += _speedFilter * Time.deltaTime;

        transform.position = Vector3.Lerp(_startPoint, _endPoint, _positionFilter);
    }
}
