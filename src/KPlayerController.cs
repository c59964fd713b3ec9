/*
 * Moves the player along terrain tracks by delegating to thirteen movement strategies, each built
 * in Awake around this controller. ChangeMoveMode swaps the active strategy kIMove and enforces
 * which modes may be left. NextTrack advances the terrain piece and picks a mode and lane from the
 * piece's type and token. Update and FixedUpdate forward to kIMove unless pauseAll is set, and
 * Update also places and sizes a blob shadow. The route fields way, kTrackCur, _pTo and the rest
 * come from kMoveController. MoveState can snapshot them, and cloneTo can copy them to another
 * controller.
 */
using UnityEngine;

public class KPlayerController : kMoveController {
	
	
	public float roatSpeed = 0.06f;
	
	public float rollTime = 1f;
	public float maxFallSpeed = 0.32f;
	public float maxJumpSpeed = 0.32f;
	public float fastGroundSpeed = 0.08f;
	public float changeWaySpeed = 6f;
	public float sliderHorizontalSpeed = 4f;
	public float jumpAirTime = 0.3f;
	
	public float upSpeedAddition = 2f;
	public float jumpStartSpeed = 0f;
	public float jumpStartSpeedAdd = 0f;
	[HideInInspector]
	public bool pauseAll = false;
	[HideInInspector]
	public bool pauseMove = false;
	public GameObject testDir;
	
	public GameObject shadowPrefab;
	private Transform shadow;
	

	
	/// <summary>
	/// ChangeMoveMode maps each value except None to one strategy object. None disables the current
	/// strategy and returns without updating moveType or kIMove.
	/// </summary>
	public enum MoveType
	{
		None = 0,
		Run = 1,
		Slider = 2,
		Fly = 3,
		SuperMan = 4,
		Rope = 5,
		Skid = 6,
		Wave = 7,
		Wave2 = 8,
		Flight = 9,
		Flight2 = 10,
		Ride = 11,
		Car = 12,
		Cao=13
	}
	/// <summary>
	/// moveType starts as Run while kIMove is still null. A first ChangeMoveMode(MoveType.Run)
	/// therefore stops at the equality check, and Update and FixedUpdate do nothing until some
	/// other mode has been set.
	/// </summary>
	public MoveType moveType = MoveType.Run;
	[HideInInspector]
	public KPlayer kPlayer;
	[HideInInspector]
	public bool isRolling = false;
	private bool shadowVisible = true;
	private Vector3 shadowScale = new Vector3();
	[HideInInspector]
	public bool isOnGround = false;
	/// <summary>
	/// BigJump sets this value, and it is never negative: a height of 0 or less stores 0.
	/// </summary>
	[HideInInspector]
	public float bigJumpSpeed = 0f;
	
	//=========================
	public class MoveState
	{
		public int way;
		public KTrack kTrackCur;
		public KTrack.Index curTrackIndex;
		public int _pCount = 0;
		public int _pIndex = 0;
		public Vector3 _pFrom;
		public Vector3 _pTo;
		public Vector3 _moveDir;
		public Vector3 moveDir;
		public Vector3 moveDirine;
		public Vector3 movePosition;
		public Vector3 _movedLine;
		public float _overstep = 0;
		public float moveDirineLength = 0;
	}
	
	/// <summary>
	/// There is a single snapshot slot, so each saveMoveState overwrites the previous one.
	/// </summary>
	private MoveState moveState = new MoveState();
	//=========================
	
	
	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public KIMove kIMove;
	private KMoveRun kMoveRun;
	private KMoveSlider kMoveSlider;
	private KMoveFly kMoveFly;
	private KMoveSuperMan kMoveSuperMan;
	private KMoveRope kMoveRope;
	private KMoveSkid kMoveSkid;
	private KMoveWave kMoveWave;
	private KMoveWave2 kMoveWave2;
	private KMoveFlight kMoveFlight;
	private KMoveFlight2 kMoveFlight2;
	private KMoveRide kMoveRide;
	private KMoveCar kMoveCar;
	private KMoveCao kMoveCao;

	/// <summary>
	/// Builds the strategies once. ChangeMoveMode and SpringJump compare kIMove against these
	/// instances by reference.
	/// </summary>
	public void Awake()
	{
		_transform = transform;
		
		kMoveRun = new KMoveRun(this);
		kMoveSlider = new KMoveSlider(this);
		kMoveFly = new KMoveFly(this);
		kMoveSuperMan = new KMoveSuperMan(this);
		kMoveRope = new KMoveRope(this);
		kMoveSkid = new KMoveSkid(this);
		kMoveWave = new KMoveWave(this);
		kMoveWave2 = new KMoveWave2(this);
		kMoveFlight = new KMoveFlight(this);
		kMoveFlight2 = new KMoveFlight2(this);
		kMoveRide = new KMoveRide(this);
		kMoveCar = new KMoveCar(this);
		kMoveCao = new KMoveCao(this);
	}
	
	// Use this for initialization
	public void Start () {
		// A helper is created only when none is set yet, so one assigned beforehand, for example
		// by cloneTo, is kept.
		if (transformHelper == null) {
			transformHelper = (new GameObject("moveHelper")).transform;
		}
		
		//player layer
		gameObject.layer = 2;
		
		// The shadow is instantiated without a parent, so Update positions it in world space. It
		// is null until Start runs, which is why ChangeMoveMode checks it.
		shadow = (Instantiate(shadowPrefab) as GameObject).transform;
		
		
	}
	public void OnDisable()
	{
		if(kIMove != null)
			kIMove.SetEnable(false);
	}
	
	/// <summary>
	/// Only the Run, Skid, Ride and Cao strategies jump; in any other mode the call does nothing.
	/// Each of them receives the start speed negated.
	/// </summary>
	public void SpringJump(float startSpeed, bool useUpSpeedAddition = true)
	{
		if(kIMove == kMoveRun)
		{
			kMoveRun.Jump(-startSpeed);
		}else if(kIMove == kMoveSkid)
		{
			kMoveSkid.Jump(-startSpeed);
		}else if(kIMove == kMoveRide)
		{
			kMoveRide.Jump(-startSpeed);
		}
		else if(kIMove == kMoveCao)
		{
			kMoveCao.Jump(-startSpeed);
		}
	}
	public void BigJump(float height)
	{
		if(height > 0)
		{
			bigJumpSpeed = height;
			
		}else{
			bigJumpSpeed = 0;
		}
	}
	
	public void SetPause(bool pause)
	{
		pauseAll = pause;
	}
	/// <summary>
	/// Clears only pauseMove. pauseAll is left to SetPause.
	/// </summary>
	public void Revive()
	{
		pauseMove = false;
	}
	
	/// <summary>
	/// Active skill effects are removed before the lock check, so a refused change still clears
	/// them. RidePig survives only a switch to Run. Without force, Flight2 and Car are never left.
	/// Skid and Ride may change only to Rope or Wave, and Wave, Wave2 and Cao only to Rope. For
	/// example, Skid to Run returns here with kIMove unchanged.
	/// </summary>
	public void ChangeMoveMode(MoveType type, bool force = false)
	{
		if(moveType == type)
			return;
		
		if (kPlayer.isGym)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Gym);
		}
		if (kPlayer.isDriveCar)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Car);
		}
		if (kPlayer.isBlower)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.Blower);
		}
		if (kPlayer.isRpg)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Rpg);
		}
		if (kPlayer.isRunBag)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_RunBag);
		}
		if (kPlayer.isWing)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Wing);
		}
		if (kPlayer.isGuitar)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Guitar);
		}
		if (kPlayer.isGun)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.PlayerSkill_Gun);
		}
		if (type != MoveType.Run && kPlayer.isRidePig)
		{
			KIGameMode.Instance.RemoveSkillEffect(KIGameMode.SkillEffectName.RidePig);
		}
		
		if(!force)
		{
			switch(moveType)
			{
			case MoveType.Flight2:
			case MoveType.Car:
				return;
				
			case MoveType.Skid:
			case MoveType.Ride:
				switch(type)
				{
				case MoveType.Rope:
				case MoveType.Wave:
					break;
					
				default:
					return;
				}
				break;
			case MoveType.Wave:
			case MoveType.Wave2:
			case MoveType.Cao:
				switch(type)
				{
				case MoveType.Rope:
					break;
				default:
					return;
				}
				break;
			}
		}
		
		
		// The old strategy is disabled before the switch. With None, the method returns right
		// after this, so kIMove still points at the now-disabled strategy.
		if(kIMove != null)
			kIMove.SetEnable(false);
		
		switch(type)
		{
		case MoveType.None:
			return;
		case MoveType.Run:
			kIMove = kMoveRun;
			break;
		case MoveType.Slider:
			kIMove = kMoveSlider;
			break;
		case MoveType.Fly:
			kIMove = kMoveFly;
			break;
		case MoveType.SuperMan:
			kIMove = kMoveSuperMan;
			break;
		case MoveType.Rope:
			kIMove = kMoveRope;
			break;
		case MoveType.Skid:
			kIMove = kMoveSkid;
			break;
		case MoveType.Wave:
			kIMove = kMoveWave;
			break;
		case MoveType.Wave2:
			kIMove = kMoveWave2;
			break;
		case MoveType.Flight:
			kIMove = kMoveFlight;
			break;
		case MoveType.Flight2:
			kIMove = kMoveFlight2;
			break;
		case MoveType.Ride:
			kIMove = kMoveRide;
			break;
		case MoveType.Car:
			kIMove = kMoveCar;
			break;
		case MoveType.Cao:
			kIMove = kMoveCao;
			break;
		}
		
		
		if(shadow)
		{
			// Airborne, rope, water, vehicle and Cao modes hide the shadow object. The other modes
			// reactivate it, and Update then handles its placement.
			if(kIMove == kMoveSuperMan || kIMove == kMoveRope || kIMove == kMoveWave
			   || kIMove == kMoveWave2 || kIMove == kMoveFlight || kIMove == kMoveFlight2
			   || kIMove == kMoveCar || kIMove == kMoveCao){
				if(shadow.gameObject.activeSelf)
					shadow.gameObject.SetActive(false);
			}else{
				if(!shadow.gameObject.activeSelf)
					shadow.gameObject.SetActive(true);
			}
		}
		
		// The new strategy is enabled before moveType is recorded. The early equality check relies
		// on moveType matching the active strategy.
		kIMove.SetEnable(true);
		
		moveType = type;

	}
	
	public void EndLine()
	{
		// Snaps the helper transform to the end of the current segment, _pTo.
		movePosition.Set(_pTo.x, _pTo.y, _pTo.z);
		transformHelper.position = movePosition;
	}
	
	/// <summary>
	/// The first call only takes the middle track and does not advance the terrain. Later calls
	/// pick the lane to enter: upWay wins and is then cleared. Otherwise way values -1, 0 and 1 map
	/// to Left, Middle and Right while KIMove.changeWayAble is set. The new piece's type then fixes
	/// the move mode and the track.
	/// </summary>
	public override void NextTrack(){
		
		if(kTrackCur == null)
		{
			kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
		}else{
			
			if(upWay)
			{
				curTrackIndex = KTrack.Index.Up;
			}else if(KIMove.changeWayAble)
			{
				switch (way)
				{
				case -1:
					curTrackIndex = KTrack.Index.Left;
					break;
				case 0:
					curTrackIndex = KTrack.Index.Middle;
					break;
				case 1:
					curTrackIndex = KTrack.Index.Right;
					break;
				}
			}
			upWay = false;
			if(KTerrain.Instance.TranslateNextPiece(curTrackIndex))
			{
				switch(KTerrain.Instance.currPiece.pieceType)
				{
				// A Tri piece always continues on the middle track, with lane changes allowed. Its
				// token chooses Run, Rope or Wave.
				case KPiece.Type.Tri:
					switch(KTerrain.Instance.currPiece.pieceToken)
					{
						case KPiece.Token.Gravity:
							ChangeMoveMode(MoveType.Run);
							kIMove.SetChangeWayAble(true);
						break;
						
						case KPiece.Token.Ropeway:
							ChangeMoveMode(MoveType.Rope);
							kIMove.SetChangeWayAble(true);
						break;
							
						case KPiece.Token.Water:
							ChangeMoveMode(MoveType.Wave);
							kIMove.SetChangeWayAble(true);
						break;
					}
					
					kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
					
				break;
				
				// In a Tri3 piece, only the Ropeway token changes anything. It locks lane changes
				// and keeps the player on the track matching way.
				case KPiece.Type.Tri3:
					
						kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
						switch(KTerrain.Instance.currPiece.pieceToken)
						{
						case KPiece.Token.Ropeway:
							
							ChangeMoveMode(MoveType.Rope);
							kIMove.SetChangeWayAble(false);
							
							switch (way)
							{
							case -1:
								kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Left);
								break;
							case 0:
								kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
								break;
							case 1:
								kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Right);
								break;
							}
							
							break;
							
						}
				break;

				// A Bil piece has only side lanes, so a player in the middle (way 0) is moved to
				// the left lane. Players already on a side lane keep it and trigger the SayHello
				// animation.
				case KPiece.Type.Bil:
					ChangeMoveMode(MoveType.Run);
					kIMove.SetChangeWayAble(false);
					switch (way)
					{
						case -1:
							kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Left);
							KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.SayHello);
							break;
						case 0:
							way = -1;
							kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Left);
							curTrackIndex = KTrack.Index.Left;
							break;
						case 1:
							kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Right);
							KPlayer.Instance.PlayAnimation(KPlayerModel.AnimatorState.SayHello);
							break;
					}
					break;
				
				// A Sin piece resets to the single middle lane. The Ropeway token forces rope
				// mode, which bypasses the lock on leaving modes such as Skid or Car.
				case KPiece.Type.Sin:
					way = 0;
					kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
					curTrackIndex = KTrack.Index.Middle;
					switch(KTerrain.Instance.currPiece.pieceToken)
					{
					case KPiece.Token.Sensor:
						ChangeMoveMode(MoveType.Slider);
						kIMove.SetChangeWayAble(true);
						break;
						
					case KPiece.Token.Ropeway:
						ChangeMoveMode(MoveType.Rope, true);
						kIMove.SetChangeWayAble(false);
						break;
						
					default:
						ChangeMoveMode(MoveType.Run);
						kIMove.SetChangeWayAble(false);
						break;
					}
					break;
				}
				
			}else{
				Debug.LogError("TranslateNextPiece失败！" + curTrackIndex);
			}
		}
		
		// The track must have at least one point. The first point becomes the target, and its
		// height is stored as startY.
		if(kTrackCur != null)
		{
			_pCount = kTrackCur.trackPoints.Length;
			
			
			//方向终点
			_pTo = kTrackCur.trackPoints[0];
			
			startY = _pTo.y;
		}else{
			Debug.LogError("无路可走" + curTrackIndex);
		}
	}
	
	
	
	public override void FixedUpdate() {
		
		if (pauseAll) 
		{
			return;
		}
		
		
		if(kIMove != null)
			kIMove.FixedUpdate();

	}
	
	
	
	public float flyXLength = 40f;
	public float flyYLength = 40f;
	public float flySpeedSide = 0.005f;
	public float flySpeed = 60f;
	public float flySpeedForward = 1f;
	public float flyRoatX = 50f;
	public float flyRoatY = 50f;
	public float flyRoatSky = 0.2f;
	public float flyHeight = 6f;
	/// <summary>
	/// Shared by every controller. The next NextTrack call consumes it and resets it to false.
	/// </summary>
	public static bool upWay;
	private float shadowDisY;
	/// <summary>
	/// Shadow size follows the height d above yMin. If d is over 4 or not positive, the shadow is
	/// hidden. Otherwise the scale is d*0.1+0.3, so d 2 gives 0.5 and d 4 gives 0.7. A hidden
	/// shadow is moved to y 9999 rather than deactivated. The shadow follows the model's bip on x
	/// and z and sits 0.02 above yMin.
	/// </summary>
	public override void Update () {
		

		if (pauseAll)
		{
			return;
		}
		
		if(kIMove != null)
		{
			kIMove.Update();
			
			shadowDisY = _transform.position.y - yMin;
			
			if(shadowDisY > 0)
			{
				if(shadowDisY > 4)
				{
					shadowVisible = false;
				}else{
					shadowDisY = shadowDisY * 0.1f + 0.3f;
					shadowVisible = true;
					shadowScale.Set(shadowDisY, shadowDisY, 0);
					shadow.localScale = shadowScale;
				}
				
			}else{
				shadowVisible = false;
			}
			
			
			if(shadowVisible)
			{
				shadow.position = new Vector3(kPlayer.kPlayerModel.bip.transform.position.x, yMin + 0.02f, kPlayer.kPlayerModel.bip.transform.position.z);
			}else{
				shadow.position = new Vector3(0, 9999, 0);
			}
			
		}
		
	}

	
	/// <summary>
	/// Casts a 4-unit ray from PlayerPosition against the terrain mask: -1 casts left, 0 casts up
	/// and 1 casts right. Any other side value returns true.
	/// </summary>
	public bool CheckSide(int side)
	{
		switch(side)
		{
		case -1:
			return Physics.Raycast(kPlayer.PlayerPosition, -_transform.right, 4f, KGameManager.layerMaskTerr.value);
		case 0:
			return Physics.Raycast(kPlayer.PlayerPosition, _transform.up, 4f, KGameManager.layerMaskTerr.value);
		case 1:
			return Physics.Raycast(kPlayer.PlayerPosition, _transform.right, 4f, KGameManager.layerMaskTerr.value);
			
		}
		
		return true;
	}
	//================================
	
	public void saveMoveState()
	{
		// Vector3 is a struct, so the points are copied. kTrackCur is a reference, so the snapshot
		// shares the track object.
		moveState.way = way;
		moveState.kTrackCur = kTrackCur;
		moveState.curTrackIndex = curTrackIndex;
		moveState._pCount = _pCount;
		moveState._pIndex = _pIndex;
		moveState._pFrom = _pFrom;
		moveState._pTo = _pTo;
		moveState._moveDir = _moveDir;
		moveState.moveDir = moveDir;
		moveState.moveDirine = moveDirine;
		moveState.movePosition = movePosition;
		moveState._movedLine = _movedLine;
		moveState._overstep = _overstep;
		moveState.moveDirineLength = moveDirineLength;
	}
	
	public void readMoveState()
	{
		way = moveState.way;
		kTrackCur = moveState.kTrackCur;
		curTrackIndex = moveState.curTrackIndex;
		_pCount = moveState._pCount;
		_pIndex = moveState._pIndex;
		_pFrom = moveState._pFrom;
		_pTo = moveState._pTo;
		_moveDir = moveState._moveDir;
		moveDir = moveState.moveDir;
		moveDirine = moveState.moveDirine;
		movePosition = moveState.movePosition;
		_movedLine = moveState._movedLine;
		_overstep = moveState._overstep;
		moveDirineLength = moveState.moveDirineLength;
	}
	
	/// <summary>
	/// Besides the route fields and position, the target receives this controller's transformHelper
	/// object itself, so afterwards both share one helper. The target's forward is then aligned to
	/// that helper.
	/// </summary>
	public void cloneTo(KPlayerController playerController)
	{
		playerController.way = way;
		playerController.kTrackCur = kTrackCur;
		playerController.curTrackIndex = curTrackIndex;
		playerController._pCount = _pCount;
		playerController._pIndex = _pIndex;
		playerController._pFrom = _pFrom;
		playerController._pTo = _pTo;
		playerController._moveDir = _moveDir;
		playerController.moveDir = moveDir;
		playerController.moveDirine = moveDirine;
		playerController.movePosition = movePosition;
		playerController._movedLine = _movedLine;
		playerController._overstep = _overstep;
		playerController.moveDirineLength = moveDirineLength;
		playerController.transform.position = transform.position;
		playerController.transformHelper = transformHelper;
		playerController.transform.forward = playerController.transformHelper.forward;
	}
	//====================================
}
