/*
 * Base for pickups. Each FixedUpdate compares the player's distance with the sum of the item
 * radius, the player radius and, when magnet absorption is allowed, the magnet radius. In range,
 * the item either hands itself to the magnet to be pulled in or calls Collected at once. Collected
 * spawns the collect effect, raises CollectedEvent, then removes the item according to
 * onCollectBehaviour. _isCollected stops a second trigger and is reset on enable and disable, so
 * pooled items can be reused.
 */
using UnityEngine;

public class KItemCollectable : KItem 
{
	private static float __lastTime;
	public enum CollectType
		{
			Normal,
			Magnet,
			BonusStar,
			SpeedUp,
			SuperJump,
			Fly,
			Slide,
			miniGame1,
			GiantLiquid,
			DwarfLiquid,
			pullUpToJumpHigh,
			pullUpToJumpFar,
			MiniGameCharacter,
			SpeedUpBoard,
			FarJump,
			StartSprint,
			Blower,
			miniGame2,
			miniGame3,
			SpeedupPackage,
			Carrot,
		};
	
	public bool canBeAbsorbedWithMagnet = true;
	
	public KFx collectFxPrefab;
	
	public int collectionCount = 1;
	public CollectType collectItemType = CollectType.Normal;
	public float radius = 1f;
	public handleBehaviour onCollectBehaviour = handleBehaviour.Despawn;
	
	public KFx particleFxForPlayer;
	public float durationOfParticle;
	public float durationForPlayer;
	
	public KFx propItemParticleFx;
	
	bool _isCollected;
	Transform _transform;
	bool _firstUpdateFinished = false;
	
	[HideInInspector]
	public bool isAttractting = false;
	
	public static event System.Action<KItemCollectable> CollectedEvent;
	
	/// <summary>
	/// Last spawn time per collect-effect prefab name, shared by all collectables to throttle
	/// effect spawns.
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, float> __timestamps = new System.Collections.Generic.Dictionary<string, float>();
	
	private KFx _propFx;
	public override void Start ()
	{
		base.Start ();
		_transform = transform;
	}
	
	public override void Update ()
	{
		base.Update ();
	}
	
	public virtual void OnEnable()
	{
		isAttractting = false;
		_isCollected = false;
		_firstUpdateFinished = false;
		
		if(_propFx != null)
			GameObject.Destroy(_propFx.gameObject);
		
	}
	
	public virtual void OnDisable()
	{
		_isCollected = false;
	}
	
	public virtual void FixedUpdate()
	{
		// The prop particle is created on the first physics step after each enable, since OnEnable
		// destroys the previous one.
		if(_firstUpdateFinished == false)
		{
			_firstUpdateFinished = true;
			if(propItemParticleFx && _propFx == null)
				_propFx = TransformUtils.Instantiate<KFx>(propItemParticleFx, transform);
		}
		
		KPlayer player = KPlayer.Instance;
		if(!player)
			return;
		
		if(!_isCollected)
		{			
			float attractRadius = canBeAbsorbedWithMagnet && KFuncMagnet.Instance ? KFuncMagnet.Instance.attractRadius : 0;
			
			// Example: radius 1, player radius 0.5 and magnet radius 5 collect at under 6.5 units;
			// without a magnet, at under 1.5.
			float distance = radius + player.radius + attractRadius;
			
			if((player.PlayerPosition -  _transform.position).magnitude < distance)
			{
				_isCollected = true;
				
				if(attractRadius > 0)
				{
					isAttractting = true;
					KFuncMagnet.Instance.Attract(this);
				}
				else
				{
					Collected();
				}
			}
		}
	
	}
	
	public virtual void Collected()
	{
		OnCollected();
	}	
	
	void OnCollected()
	{
		if(collectFxPrefab)
		{
			
			// A given prefab name spawns at most one effect per 0.1 seconds. Collections at 1.00
			// and 1.05 spawn once, and 1.12 spawns again because the stored time stays 1.00.
			if(__timestamps.ContainsKey(collectFxPrefab.name))
			{
				__lastTime = __timestamps[collectFxPrefab.name];
				if(Time.time - __lastTime > 0.1f)
				{
					__timestamps[collectFxPrefab.name] = Time.time;
					KSpawnPool.Spawn(collectFxPrefab, _transform.position, _transform.rotation);
				}
			}
			else
			{
				__timestamps.Add(collectFxPrefab.name, Time.time);
				KSpawnPool.Spawn(collectFxPrefab, _transform.position, _transform.rotation);
			}
		}
		
		if(_propFx != null)
			GameObject.Destroy(_propFx.gameObject);
	
		if(CollectedEvent != null)
		{
			CollectedEvent(this);
		}
		
		Despawn();
	}
	
	public void Despawn()
	{
		
		if(_propFx)
			GameObject.Destroy(_propFx);
		
		// None leaves the object active where it is.
		if(onCollectBehaviour == handleBehaviour.Despawn)
		{
			KSpawnPool.Despawn(gameObject);
		}
		else if (onCollectBehaviour == handleBehaviour.Destroy)
		{
			GameObject.Destroy(gameObject);
		}
		else if (onCollectBehaviour == handleBehaviour.Disable)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	public void ResponseToTouch()
	{
		
	}
	
	
	void OnDrawGizmos()
	{
		
		UnityEngine.Gizmos.color = UnityEngine.Color.cyan;
		UnityEngine.Gizmos.DrawWireSphere(transform.position, radius);
		
	}
}
