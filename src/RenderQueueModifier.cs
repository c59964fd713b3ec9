/*
 * Keeps this object's renderers (an effect shown over NGUI) one render-queue step in front of or
 * behind the target widget, rechecked every FixedUpdate. RenderQueueModifierForGO does the same
 * against a GameObject's material. The widget's place in the queue is taken as NGUI's first
 * transparent queue (3000) plus its depth.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
	public UIWidget m_target;
	public RenderType m_type;
	private Renderer[] _renderers;
	private int _lastQueue;

	public enum RenderType
	{
		FRONT = 0,
		BACK = 1
	};

	void Start()
	{
		// The renderer list is captured once, so renderers added later are not updated.
		_renderers = GetComponentsInChildren<Renderer>();
	}

	void FixedUpdate()
	{
		if (m_target == null)
		{
			return;
		}

		int _temp = 3000 + m_target.depth;
		_temp += (m_type == RenderType.FRONT ? 1 : -1);

		if (_lastQueue != _temp)
		{
			_lastQueue = _temp;

			foreach (Renderer _r in _renderers)
			{
				// material gives each renderer its own instance, so shared materials are untouched.
				_r.material.renderQueue = _lastQueue;
			}
		}
	}
}
