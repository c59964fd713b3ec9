/*
 * Health potion pickup that heals by the purchased potion's current value. Big potions are doubled
 * in scale and radius from the values captured in Awake, so repeated enables don't compound. While
 * the player is within distanceToMoveFromCharacter, a flying potion moves along the player's
 * forward direction. Farther away, destroyByDistence either despawns it or detaches it into world
 * space. An optional shadow follows the terrain below it.
 */
using UnityEngine;

public class KItemHealthLiquid : KItemCollectable 
{
	
	public bool isBigLiquid = false;
	public float horizantalRadius = 4f;
	public float flyVelocity;
	public float distanceToMoveFromCharacter;
	public float horizantalVelocity;
	
	Vector3 _originalScale;
	float _originalRadius;
	Vector3 _originalRight;
	
	public GameObject shadowPrefab;
	
	GameObject _shadow;
	
	RaycastHit raycaseHit;
	
	public int destroyByDistence = 0;
	
	void Awake()
	{
		_originalScale = transform.localScale;
		_originalRadius = radius;
		
		_originalRight = transform.right;
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		if(isBigLiquid)
		{
			// Example: a captured radius of 1 becomes 2 on every enable, not 4 on the second.
			transform.localScale = _originalScale * 2;
			radius = _originalRadius * 2;
		}
		
		if(_shadow != null)
			_shadow.SetActive(true);
		else if ( shadowPrefab != null && itemName.Equals("flyHealthLiquid") && flyVelocity > 0)
		{
			_shadow = TransformUtils.Instantiate(shadowPrefab, transform);
			_shadow.SetActive(true);
		}
		
		Animation _animation = this.GetComponentInChildren<Animation>();
		if(_animation != null){
			_animation.Play("Fly");
		}
	}
	
	bool _moveLeft = false;
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();	
		
		if(KPlayer.Instance)
		{
			Vector3 distance = KPlayer.Instance.PlayerPosition;
			
			distance = distance - transform.position;
			
			if(distance.magnitude <= distanceToMoveFromCharacter)
			{
				if(flyVelocity > 0)
				{
					// Moves flyVelocity units per second along the player's forward axis.
					transform.position += KPlayer.Instance._transform.forward * flyVelocity * Time.deltaTime;
				}
			}
			
			//如果没设定跟 那么就跟上 如果有 那么就留在原地
			else if(destroyByDistence != 0){
				if(distance.magnitude > destroyByDistence)
				{
					Despawn();
				}
				else if(transform.parent != null)
				{
					Debug.Log("设置成全局的 哈哈");
					transform.parent = null;
				}
			}
		}
		// The raycast runs every fifth physics step. The counter counts down only while a shadow
		// exists.
		if(_shadow != null && --rayCastIgnore <= 0)
		{
			rayCastIgnore = 5;
			
			if(Physics.Raycast(transform.position,Vector3.down, out raycaseHit, 60, KGameManager.layerMaskTerr.value))
			{
				// Terrain is searched 60 units straight down, and the shadow sits 0.02 above the
				// hit.
				_shadow.transform.position = new Vector3(transform.position.x, raycaseHit.point.y + 0.02f, transform.position.z);
			}
		}
	}
	int rayCastIgnore = 0;
	public override void Collected()
	{
		string itemName = isBigLiquid ? "PurchasingBigHealthPotion" : "PurchasingHealthPotion";
		
		KPurchasingItem thePurchasingItem = KPurchasingItemManager.Instance.GetPurchasingItemByName(itemName);
		
		if(thePurchasingItem != null)
		{
			KPurchasingItem.ItemPropInfo[] infos = thePurchasingItem.GetCurrentPropInfo();
            float healthValue = infos.Length > 0 ?  infos[0].propValue : 0;

			KLog.Log ("HealthPotion value = " + healthValue + "; isBig = " + isBigLiquid + "; itemName = " + itemName);
			KIGameMode.Instance.AddLife(healthValue);
		}
		
		// Pickup counters are split between flying and standing potions, and between big and
		// normal ones.
		if(flyVelocity > 0){
			if(isBigLiquid)
				KGameManager.Instance.AddObjectNum(KGameManager.flyBigHealthPotionKey, 1);
			else
				KGameManager.Instance.AddObjectNum(KGameManager.flyHealthPotionKey, 1);
		}
		else{
			if(isBigLiquid)
				KGameManager.Instance.AddObjectNum(KGameManager.bigHealthPotionKey, 1);
			else
				KGameManager.Instance.AddObjectNum(KGameManager.healthPotionKey, 1);
		}
			
		base.Collected();
	}
	
	
}
