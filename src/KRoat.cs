/*
 * Spins the object about axis at speed degrees per second. It also bobs two descendants named
 * "ball1" and "ball2" in opposite directions on a sine wave.
 */
using UnityEngine;

public class KRoat : MonoBehaviour {
	public float yoyoY = 2f;
	public float yoyoSpeed = 0.1f;
	
	public float speed = 90;
	public Vector3 axis = Vector3.up;
	
	private float r;
	Transform _transform;
	Transform ball1;
	Transform ball2;
	Vector3 pos1;
	Vector3 pos2;
	
	
	void Start(){
		_transform = transform;
		ball1 = GetChildByName(_transform, "ball1");
		ball2 = GetChildByName(_transform, "ball2");
		// Starting local positions are kept so only y changes and x and z stay fixed.
		pos1 = ball1.localPosition;
		pos2 = ball2.localPosition;
	}
	
	void FixedUpdate () {
		_transform.Rotate(speed * Time.deltaTime * axis);
		
		// r advances per physics step, not per second. At 0.1, a full bob takes about 63 steps (2π
		// / 0.1).
		r += yoyoSpeed;
		pos1.y = Mathf.Sin(r) * yoyoY;
		pos2.y = -pos1.y;	

		ball1.localPosition = pos1;
		ball2.localPosition = pos2;
	}
	
	/// <summary>
	/// Depth-first: tests each child, then searches its subtree, returning the first match or null.
	/// </summary>
	public Transform GetChildByName(Transform parent, string searchName){
		if(parent == null){
			return null;
		}
		foreach(Transform kid in parent){
			if(kid.name == searchName){
				return kid;
			}
			
			Transform found = GetChildByName(kid, searchName);
			
			if (found != null){
				return found;
			}
		}
		
		return null;
	}
}
