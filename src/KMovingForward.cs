/*
 * Drives a spawned effect forward along the player's facing and snaps it to ground height or keeps
 * its own height. It can also drop it with a damped spring bounce and spin it, and it despawns
 * after destroyTime. Start picks the lifetime from the pet or character skill for skill effects
 * and the speed from the player. While enabled, it can listen for obstacles hit by items and smash
 * or knock them away, optionally adding score. The static targetPos is shared and rewritten each
 * step while a player exists.
 */
using UnityEngine;

public class KMovingForward : MonoBehaviour
{	
	/// <summary>
	/// Set once in Start. It stays 0 with no player and is forced to 0 for blower effects.
	/// </summary>
	private float velocity = 0f;
	private float _timePassed = 0.0f;
	private float realPosY = 0.0f;
	
	private Transform _transform;
	
	public enum effectType
	{
		skillEffect = 0,
		blowerEffect,
		bulletEffect,
		defaultEffect
	}
	public GameObject followingFx;
	public effectType theType;
	
	public float velocityOffset = 10f;
	
	public string petName;
	public string playerName;
	
	public float destroyTime = 5f;
	public float offsetGround = 0f;
	public AudioClip soundToPlay;
	
	public bool baseGround = true;
	public bool disableWhenDespawn = false;
	public bool needAddScore = false;
	
	public bool useGravity = false;
	public float gravity = 0.5f;         	// Downward speed, in pixels per second.
	public float springDamping = 0.05f; 	// How quickly I lose momentum.
	public float spring = 0.6f;         	// Spring strength, in pixels per second.
	public float ySpeed = 0.0f;         	// Current y speed, in pixels per second.
	
	public float roatX = 0;
	/// <summary>
	/// One vector shared by every instance. Each instance fills it in FixedUpdate just before
	/// writing its own position.
	/// </summary>
	public static Vector3 targetPos = new Vector3();
	
	void Start()
	{
		_transform = transform;
		
		if(followingFx != null)
		{
			TransformUtils.Instantiate(followingFx, _transform);
		}
		
		if(soundToPlay != null) {
			KSoundManager.PlayAudio(soundToPlay);
		}
		
		KPetPropertyItem petyItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(petName) as KPetPropertyItem;
		if(petyItem != null && theType == effectType.skillEffect)
		{
			// The character check runs after the pet check, so when both items match, the
			// character's value wins.
			destroyTime = petyItem.AcquireSelfSkillValue2();
		}
		
		KCharacterPropertyItem kCharaItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
		if(kCharaItem != null && theType == effectType.skillEffect) {
			destroyTime = kCharaItem.GetPlayerMajorSkillValue2();
		}
		
		if(theType == effectType.blowerEffect)
		{
			KPurchasingItem itemBlower = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingBlower");
			if (itemBlower != null)
			{
				KPurchasingItem.ItemPropInfo[] propInfoArray = itemBlower.GetCurrentPropInfo();
			}
		}
		
		if(KPlayer.Instance != null)
		{
			// Example: a player speed of 12 with an offset of 10 moves the effect at 22 units per
			// second.
			velocity = KPlayer.Instance.kPlayerController.speed + velocityOffset;
		}
		
		if(theType == effectType.blowerEffect)
		{
			// Blower effects stay put relative to where they spawned.
			velocity = 0.0f;
		}
		
		// Applied once, only to non-ground effects; -1 turns the shift off.
		if(!baseGround && offsetGround != -1)
		{
			_transform.Translate(new Vector3(0, offsetGround, 0));
		}
	}
	
	void OnEnable() {
		_timePassed = 0.0f;
		// && binds tighter than ||, so this subscribes for default effects, or for any effect with
		// a collider and a non-null playerName.
		if(theType == effectType.defaultEffect || this.collider != null && playerName != null)
		{
			KItemObstacle.HitObstacleByItemEvent += hitAnObstacle;
		}
	}
	
	void OnDisable() {
		// Unsubscribing unconditionally is harmless when the handler was never added.
		KItemObstacle.HitObstacleByItemEvent -= hitAnObstacle;
	}
	
	private static Vector3 offsetRay = new Vector3(0, 20, 0);
	private static RaycastHit raycaseHit;
	
	void FixedUpdate()
	{	
		this._timePassed += Time.deltaTime;	
		
		if(KPlayer.Instance)
		{	
			_transform.position += KPlayer.Instance.transform.forward * velocity*Time.deltaTime;
			
			if(baseGround) {
				// The ray starts 20 units above and reaches 200 down. Hidden terrain is tried
				// first, then normal terrain, then the player's height. offsetGround is added in
				// every case.
				if(Physics.Raycast (_transform.position + offsetRay, -Vector3.up, out raycaseHit, 200.0f, KGameManager.layerMaskTerrHidden.value))
				{
					targetPos.Set(_transform.position.x, offsetGround + raycaseHit.point.y, _transform.position.z);
				}else if (Physics.Raycast (_transform.position + offsetRay, -Vector3.up, out raycaseHit, 200.0f, KGameManager.layerMaskTerr.value))
				{		
					targetPos.Set(_transform.position.x, offsetGround + raycaseHit.point.y, _transform.position.z);
				}
				else
				{
					targetPos.Set(_transform.position.x, offsetGround + KPlayer.Instance._transform.position.y, _transform.position.z);
				}
			}
			else
			{
				targetPos.Set(_transform.position.x, _transform.position.y, _transform.position.z);
			}			
		}
		
		if(useGravity)
		{
			// Move object along y according to gravity.
		    ySpeed += gravity;
		    // realPosY starts at 0 and falls by a growing ySpeed. With gravity 0.5 it goes -0.5,
		    // -1.5, -3.0 and so on.
		    realPosY -= ySpeed;
		
		    // if object is lower then targetPos
		    if (realPosY <= targetPos.y)
		    {
		        // Each landing clamps to the target and flips the speed upward by the spring
		        // value. The spring shrinks by the damping each time (0.55, 0.50, …), so the
		        // bounces die out at 0.
		        spring -= springDamping;    // weaken spring
		        spring = Mathf.Max(0f, spring);
		        ySpeed = -spring;         	// Stretch spring.
		        realPosY = targetPos.y;
		    }		
			else
			{
				// While airborne, the spring height replaces the ground height.
				targetPos.y = realPosY;
			}
		}
		
		if(roatX != 0){	
			// Rotates by roatX degrees per physics step, not scaled by time.
			_transform.Rotate(roatX, 0, 0, Space.World);
		}
		
		_transform.position = targetPos; 
		
		// A destroyTime of 0 or less never despawns by time.
		if((destroyTime > 0.0f) && _timePassed > destroyTime)
		{
			Despawn();
		}
	}
	
	public void Despawn()
	{
		// Disabling keeps the object for reuse; otherwise it is destroyed.
		if(disableWhenDespawn)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy (gameObject);
		}
	}
	
	void hitAnObstacle(KItemObstacle obstacle){
		Debug.Log(obstacle.itemName);
		
		// Skill effects smash obstacles that have a smash effect. Otherwise every non-bullet
		// effect knocks the obstacle away. Blowers use the player's speed because their own
		// velocity is 0.
		if(obstacle.smashFxPrefab != null && theType == effectType.skillEffect){
			obstacle.OnHit();
		}
		else {
			if(theType != effectType.bulletEffect)
			{
				float speed = (theType == effectType.blowerEffect) ? KPlayer.Instance.kPlayerController.speed : velocity;
				obstacle.Flyaway(speed);
			}
		}
		
		if(needAddScore){
            (KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("getBigCoinFx");
			KGameManager.Instance.AddScore(50);
		}
	}
	
	public void bulletHit()
	{
		Despawn ();
	}
}
