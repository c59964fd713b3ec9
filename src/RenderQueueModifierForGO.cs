/*
 * Keeps this object's renderers one render-queue step in front of or behind the target's material,
 * rechecked every FixedUpdate.
 */
using UnityEngine;

public class RenderQueueModifierForGO:MonoBehaviour
{
	public GameObject target; //若指定了target，会智能取target的renderer sharedMaterial的renderQueue值来进行运算
	                          //若不指定，会遍历其所有child的renderer,自动设置material的renderQueue值，自动忽视掉非同材质的子物体
	public RenderType type;
	private Renderer[] _renderers;
	private int _lastQueue;

	public enum RenderType
	{
		front=0,
		back=1
	};
	
	void Start()
	{
		// The renderer list is captured once, so renderers added later are not updated.
		_renderers = GetComponentsInChildren<Renderer>();
	}

	void FixedUpdate()
	{
		if(target==null)
		{
			return;
		}

		// Uses the first renderer found on the target or its children.
		Material _material = target.GetComponentInChildren<Renderer>().sharedMaterial;
		if(_material == null)
		{
			return ;
		}

		int _temp=_material.renderQueue;
		// Example: a target queue of 3000 gives 3001 for front and 2999 for back.
		_temp += (type==RenderType.front?1:-1);

		if(_lastQueue!=_temp)
		{
			_lastQueue = _temp;

			foreach(Renderer _r in _renderers)
			{
				// Accessing material gives each renderer its own material instance, so the
				// target's shared material is never changed.
				_r.material.renderQueue = _lastQueue;
			}
		}
	}
}
