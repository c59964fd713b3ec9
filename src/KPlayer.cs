/*
 * Holds the runner character's state: item and skill flags, health and skill stats, and links to
 * its controller, visual model and optional pet. Awake first wires the KPlayerController, then
 * loads stats through UpdatePlayerPro, and only then spawns the model prefab. The flags decide
 * whether Fly may start and whether PlayAnimation may run. Animations that the model accepts are
 * passed on to the pet. FixedUpdate keeps PlayerPosition at the collider's mid-height; the gizmo
 * and the controller's CheckSide raycasts read it.
 */
using UnityEngine;

public class KPlayer : MonoBehaviour
{
	public KPlayerModel playerModelPrefab;

	// Singleton class:
	[HideInInspector]
	public static KPlayer Instance;
	
	[HideInInspector]
	public int skillUseCount = 0;
	
	/// <summary>
	/// The gizmo draws this radius. SetScale recomputes it from _radius, the inspector value
	/// captured in Awake, so repeated scaling never compounds.
	/// </summary>
	public float radius = 1.5f;
	
	/// <summary>
	/// UpdatePlayerPro uses this name as the key to look up the KCharacterPropertyItem that
	/// supplies all stats.
	/// </summary>
	public string playerName;
	
	//是否在奔跑
	private bool _isRuning = false;
	
	//是否在翻滚
	private bool _isRolling = false;
	
	//与抓住道具相关
	[HideInInspector]
	public bool isBigger = false;
	[HideInInspector]
	public bool isSpeedUp = false;
	[HideInInspector]
	public bool isFlash = false;
	[HideInInspector]
	public bool isMagnet = false;
	[HideInInspector]
	public bool isHpSlow = true;
	[HideInInspector]
	public bool isOnSkid = false;
	[HideInInspector]
	public bool isBlackDog = false;
	[HideInInspector]
	public bool isIgnoreHole = false;
	[HideInInspector]
	public bool isOnRope = false;
	[HideInInspector]
	public bool isGym = false;
	[HideInInspector]
	public bool isDriveCar = false;
	[HideInInspector]
	public bool isOnWave = false;
	[HideInInspector]
	public bool isBasketball = false;
	[HideInInspector]
	public bool isSpringShooe = false;
	[HideInInspector]
	public bool isRpg = false;
	[HideInInspector]
	public bool isRunBag = false;
	[HideInInspector]
	public bool isGuitar = false;
	[HideInInspector]
	public bool isWing = false;
	[HideInInspector]
	public bool isBlower = false;

	[HideInInspector]
	public bool isFlight = false;
	
	[HideInInspector]
	public bool isRidePig = false;
	
	[HideInInspector]
	public bool isGun = false;
	
	[HideInInspector]
	public bool isDrifting = false;
	
	[HideInInspector]
	public bool isLowSpeed = false;
	
	[HideInInspector]
	public bool isCao = false;

	
	[HideInInspector]
	public float scale = 1f;
	
	[HideInInspector]
	public float skillValue1 = 0;
	[HideInInspector]
	public float skillValue2 = 0;
	
	//角色数据
	[HideInInspector]
	public KCharacterPropertyItem playerPro;
	
	
	/// <summary>
	/// UpdatePlayerPro fills hpMax, hpHitLossRatio and hpLossPerSecond. Only Awake copies hpMax
	/// into hpCur, so a later stat refresh leaves current health as it was.
	/// </summary>
	[HideInInspector]
	public float hpMax = 0;
	[HideInInspector]
	public float hpCur = 0;
	[HideInInspector]
	public float hpHitLossRatio = 0;
	[HideInInspector]
	public float hpLossPerSecond = 0;
	
	//记录buff时间
	[HideInInspector]
	public float bounsTime = 0;
	
	//磁铁剩余时间
	[HideInInspector]
	public float magnetTimeUp = 0;
	
	//加速时间
	[HideInInspector]
	public float speedUpDuration = 0;
	
	
	[HideInInspector]
	public Vector3 PlayerPosition = new Vector3();
	[HideInInspector]
	public KPlayerModel kPlayerModel;
	[HideInInspector]
	public KPlayerController kPlayerController;
	[HideInInspector]
	public BoxCollider boxCollider;
	[HideInInspector]
	public Transform _transform;
	[HideInInspector]
	public KPet kPet;
	
	private float _radius;
	
	[HideInInspector]
	public float _boxColliderSizeY = 0f;
	
	public GameObject blackDogPrefab;

	private int delayUnActivePig;

	/// <summary>
	/// Order matters here. The controller link must exist before UpdatePlayerPro writes
	/// kPlayerController.speed. lastMaxFallSpeed and _boxColliderSizeY are captured before Fly or
	/// rolling change them, so EndFly and the rolling setter can restore the originals.
	/// </summary>
	protected virtual void Awake()
	{
		_transform = transform;
		PlayerPosition = new Vector3();
		
		kPlayerController = GetComponent<KPlayerController>();
		kPlayerController.kPlayer = this;
		lastMaxFallSpeed = kPlayerController.maxFallSpeed;
		
		boxCollider = GetComponent< BoxCollider >(); 
		
		_radius = radius;
		
		_boxColliderSizeY = boxCollider.size.y;
		
		
		UpdatePlayerPro();
		
		// hpMax stays 0 until UpdatePlayerPro has run, so this assignment must come after it.
		hpCur = hpMax;
		
		
		// The model is created only when a prefab is assigned. Fly, EndFly, PlayAnimation and
		// SetPause dereference kPlayerModel without a null check.
		if(playerModelPrefab)
		{
			kPlayerModel = TransformUtils.Instantiate<KPlayerModel>(playerModelPrefab, _transform);
			kPlayerModel.Init(playerPro.current_evolution_level);
			kPlayerModel.kPlayer = this;
		}
	}
	
	/// <summary>
	/// Re-reads the character item and pushes its values into the controller and this object. For
	/// example, maxHP 100 with a game-mode hpUpper of 0.2 gives hpMax 120.
	/// </summary>
	public void UpdatePlayerPro()
	{
		// The item found for playerName must be a KCharacterPropertyItem. The as cast yields null
		// for any other type, and the next line dereferences it.
		playerPro = KPurchasingItemManager.Instance.GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
		
		kPlayerController.speed = playerPro.playerSpeed;
		
		hpMax = playerPro.maxHP * (1 + KIGameMode.Instance.hpUpper);
		hpLossPerSecond = playerPro.hpLossPerSecond;
		hpHitLossRatio = playerPro.hpHitLossRatio;
		
		skillValue1 = playerPro.GetPlayerMajorSkillValue();
		skillValue2 = playerPro.GetPlayerMajorSkillValue2();
	}
	
	//是否在翻滚
	public bool isRooling
	{
		get{
			return _isRolling;
		}
		// Rolling halves the collider height relative to the Awake size. The center is then reset
		// to half the new height, so the box's bottom stays at local y 0. For example, height 2
		// becomes 1 with center y 0.5. The center's x and z are set to 0.
		set{
			_isRolling = value;
			boxCollider.size = new Vector3(boxCollider.size.x, _boxColliderSizeY * (_isRolling ? 0.5f : 1), boxCollider.size.z);
			boxCollider.center = new Vector3(0, boxCollider.size.y * 0.5f, 0);
		}
	}
	
	public bool isRuning
	{
		get{
			return _isRuning;
		}
		set{
			_isRuning = value;
		}
	}
	
	/// <summary>
	/// Returns true while any of seven vehicle or skill flags is set. PlayAnimation then ignores
	/// every request, so these modes keep their own animation.
	/// </summary>
	public bool pauseAnimChange()
	{
		if (isBlower)
		{
			return true;
		}
		if (isDriveCar)
		{
			return true;
		}
		if (isFlight)
		{
			return true;
		}
		if (isRpg)
		{
			return true;
		}
		if (isRunBag)
		{
			return true;
		}
		if (isGuitar)
		{
			return true;
		}
		if(isGun)
		{
			return true;
		}
		return false;
	}
	
	public bool isFly = false;
	/// <summary>
	/// Holds the controller's fall-speed cap from Awake. Fly overrides the cap and EndFly puts this
	/// value back.
	/// </summary>
	private float lastMaxFallSpeed = 0f;
	
	/// <summary>
	/// Flying starts only when no ride, vehicle, skill, big-size or mini-game state is active. It
	/// caps the fall speed at 0.1 for a slow glide and switches the model's fall blend to 1. Unlike
	/// EndFly, this path requires kPlayerModel.kWing to be non-null.
	/// </summary>
	public void Fly()
	{
		if (isFly)
		{
			return;
		}
		if (isOnRope)
		{
			return;
		}
		if (isBlower)
		{
			return;
		}
		if (isRidePig)
		{
			return;
		}
		if (isOnRope)
		{
			return;
		}
		if (isOnWave)
		{
			return;
		}
		if (isRpg)
		{
			return;
		}
		if (isGuitar)
		{
			return;
		}
		if (isDriveCar)
		{
			return;
		}
		if (isGun)
		{
			return;
		}
		if (isRunBag)
		{
			return;
		}
		if (isFlight)
		{
			return;
		}
		if (isBigger)
		{
			return;
		}
		if (isBasketball)
		{
			return;
		}
		if (isBlackDog)
		{
			return;
		}
		if (isGym)
		{
			return;
		}
		if (isOnSkid)
		{
			return;
		}
		if (KMiniGameManager.Instance.isInMiniGame)
		{
			return;
		}
		isFly = true;
		kPlayerController.maxFallSpeed = 0.1f;
		kPlayerModel.SetFallType(1f);
		Debug.Log(kPlayerModel.kWing.wingAnim);
		kPlayerModel.kWing.wingAnim.Play("fly");
	}

	/// <summary>
	/// With force set, the reset runs even when isFly is already false. It restores the Awake fall
	/// cap, the fall blend of 0 and, when wings exist, the wing idle clip.
	/// </summary>
	public void EndFly(bool force=false)
	{
		if (force || isFly)
		{
			kPlayerController.maxFallSpeed = lastMaxFallSpeed;
			isFly = false;
			kPlayerModel.SetFallType(0f);
			if (kPlayerModel.kWing != null)
			{
				kPlayerModel.kWing.wingAnim.Play("idle");
			}
			Debug.Log("初始化翅膀");
		}
	}

	/// <summary>
	/// While the gym effect is active, Jump and Roll cancel that effect and then play. Skill plays
	/// unchanged, and every other state is dropped. The pet is driven only when the model reports
	/// that it accepted the state. Player states with no case below leave the pet as it is.
	/// </summary>
	public void PlayAnimation(KPlayerModel.AnimatorState playerState,bool force = false,float type = 0)
	{
		if (pauseAnimChange())
		{
			return;
		}
		switch (playerState)
		{
			case KPlayerModel.AnimatorState.Jump:
			case KPlayerModel.AnimatorState.Roll:
				if (isGym)
				{
					KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Gym);
				}
				break;
			case KPlayerModel.AnimatorState.Skill:
				break;
			default:
				if (isGym)
				{
					return;
				}
				break;
		}
		
		if(kPlayerModel.PlayAnimation(playerState, force, type))
		{
			if(kPet)
			{
				
				switch(playerState)
				{
				case KPlayerModel.AnimatorState.RunMode:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
					break;
				case KPlayerModel.AnimatorState.Walk:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.Run, false);
					break;
				case KPlayerModel.AnimatorState.Jump:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.Jump, false);
					break;
				case KPlayerModel.AnimatorState.Left:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.Left, false);
					break;
				case KPlayerModel.AnimatorState.Right:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.Right, false);
					break;
				case KPlayerModel.AnimatorState.Roll:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.Roll, false);
					break;
				// A fail needs two pet calls: the FailMode layer first, then the Fail1 clip.
				case KPlayerModel.AnimatorState.FailMode:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.FailMode, false);
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.Fail1, false);
					break;
				case KPlayerModel.AnimatorState.SuperManMode:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.SuperManMode, false);
					break;
				case KPlayerModel.AnimatorState.SuperMan:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.SuperMan, false);
					break;
				case KPlayerModel.AnimatorState.SuperManLeft:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.SuperManLeft, false);
					break;
				case KPlayerModel.AnimatorState.SuperManRight:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.SuperManRight, false);
					break;
				case KPlayerModel.AnimatorState.SliderMode:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.SliderMode, false);
					break;
				case KPlayerModel.AnimatorState.ShowMode:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.ShowMode, false);
					break;
				case KPlayerModel.AnimatorState.RopeMode:
					// The pet has no rope or float variant. Rope maps to the pet's SkillMode and
					// float to RunMode, as Walk maps to Run above.
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.SkillMode, false);
					break;
				case KPlayerModel.AnimatorState.FloatMode:
					kPet.kPetModel.PlayAnimation(KPetModel.AnimatorState.RunMode, false);
					break;
				}
			}
		}
	}
	
	
	public void SetScale(float scale)
	{
		this.scale = scale;
		radius = scale * _radius;
	}
	
	/// <summary>
	/// Copies this player's route and position into another player's controller; see
	/// KPlayerController.cloneTo.
	/// </summary>
	public void cloneControler(KPlayer player)
	{
		kPlayerController.cloneTo(player.kPlayerController);
	}
	
	public void startRun()
	{
		kPlayerController.StartWay();
	}
	
	//开始漂移
	public void startDrift(bool lr)
	{
		isDrifting = true;
		if (lr)
		{
			KIMove.Instance.TurnLeft();
		}else{
			KIMove.Instance.TurnRight();
		}
	}
	
	public void endDrift()
	{
		isDrifting = false;
		KIMove.Instance.TurnNone();
	}
	
	/// <summary>
	/// Pauses both the controller, which stops its Update and FixedUpdate, and the model.
	/// </summary>
	public void SetPause(bool pause)
	{
		kPlayerController.SetPause(pause);
		kPlayerModel.SetPause(pause);
	}
	
	public void SetPauseMove(bool pause)
	{
		kPlayerController.pauseMove = pause;
	}
	
	public void FixedUpdate()
	{
		// Sets the cached vector in place, at the transform plus the collider center height. For
		// example, with the center at 0.5 while rolling, the point sits 0.5 above the feet.
		PlayerPosition.Set(_transform.position.x, _transform.position.y + boxCollider.center.y, _transform.position.z);
	}
	private void OnDrawGizmos() {       
		Gizmos.color = Color.yellow;        		
		Gizmos.DrawWireSphere(PlayerPosition, radius); 
	} 
	
	/// <summary>
	/// Depth-first search that checks each child before its own descendants and finishes a whole
	/// subtree before moving to the next sibling. It returns the first match, or null for a null
	/// parent or no hit. With like set, any name containing searchName also matches.
	/// </summary>
	public Transform GetChildByName(Transform parent, string searchName, bool like = false)
	{
		if (parent == null)
		{
			return null;
		}
		foreach(Transform child in parent)
		{
			if(child.name == searchName || (like && child.name.IndexOf(searchName) != -1))
				return child;
			
			Transform found = GetChildByName(child, searchName, like); 
			if (found != null)
				return found; 
		}
		return null;
	}
}
