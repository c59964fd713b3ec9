/*
 * Drops a pooled object to two units above the ground below it, bouncing with a damped spring, and
 * despawns it after delayToKill seconds. OnEnable resets all fall state on each respawn, and
 * falling and the countdown both pause while an attached coin is being attracted.
 */
using UnityEngine;

public class KFall : MonoBehaviour {

	public float gravity = 0.5f;
	public float spring = 0.6f;
	public float springDamping = 0f; //reduce per fixedUpdate
	public float startYSpeed = -0.5f;
	public float ySpeed = 0;
	float realPosY;

	public Vector3 targetPos = default(Vector3);

	public float delayToKill = 2;
	float _delayToKill = 2;
	bool bonuce = false;
	float _spring;
	static RaycastHit raycaseHit;
	Transform _transform;
	float targetY;

	bool disEnable;

	KItemCoin kItemCoin;
	
	static Vector3 offsetRay = new Vector3(0,0,0);

	void Start () {

		disEnable = false;
		kItemCoin = GetComponent<KItemCoin>();
	}

	void OnEnable () {

		disEnable = false;

		if(_transform == null)
		{
			_transform = transform;
		}
		realPosY = _transform.position.y;
		targetPos.Set(_transform.position.x, _transform.position.y, _transform.position.z);
		
		// Hidden terrain is tried before ordinary terrain; with no hit within 200 units the
		// resting height is 2.
		if (Physics.Raycast(_transform.position , Vector3.down,out raycaseHit,200, KGameManager.layerMaskTerrHidden.value) == true)
		{
			targetY = raycaseHit.point.y + 2;
		}
		else if (Physics.Raycast(_transform.position , Vector3.down,out raycaseHit,200, KGameManager.layerMaskTerr.value) == true)
		{
			targetY = raycaseHit.point.y + 2;
		}
		else
		{
			targetY = 2;
		}
		
		ySpeed = startYSpeed;
		_spring = spring;
		_delayToKill = delayToKill;
		
		bonuce = true;
	}

	void OnDisable () {
		
	}
	
	void FixedUpdate () {
		
		if(kItemCoin != null)
		{
			disEnable = kItemCoin.isAttractting;
		}
		else
		{
			disEnable = false;
		}

		if(disEnable){
			return;
		}
		if (bonuce) {

			ySpeed += gravity;
			realPosY -= ySpeed;
			// Landing flips the speed to -_spring: with spring 0.6 and gravity 0.5 the next step
			// rises 0.1, then falls 0.4 and lands again; springDamping shrinks each bounce,
			// floored at zero.
			if (realPosY <= targetY) {
				_spring -= springDamping;
				_spring = Mathf.Max(0, _spring);
				ySpeed = -_spring;
				realPosY = targetY;
			}
			targetPos.y = realPosY;
			_transform.position = targetPos;
		}
		
		
		_delayToKill -= Time.deltaTime;	
		if( _delayToKill < 0 )
		{
			KSpawnPool.Despawn( gameObject );
		}
	}
}
