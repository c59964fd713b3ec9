/*
 * A follow camera that picks a named CameraConfig state and, every LateUpdate, eases its rig
 * toward a target according to that state's FollowType; the target is the player, picked up once
 * one exists. State requests go through ChangeState or ChangeLastState into applyCameraConfig,
 * which accepts a config only if its priority is not lower than the current one and otherwise
 * parks it for later. One shared tweener drives both field-of-view changes and the child camera's
 * local animations, so starting either kills whatever the other was running. Awake must run before
 * Start: Awake finds the child camera and applies initState, and Start builds the FX table and the
 * sky.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class KGameCamera : MonoBehaviour
{
	/// <summary>
	/// Floor height for the BaseGround modes: the rig's y never goes below positionOffset.y +
	/// groundY. BaseGroundRealTime overwrites it every frame.
	/// </summary>
	public float groundY = 6;
	//相机上升到关卡加载时的最大高度
	public float groundY2 = -9999;
	[HideInInspector]
	public Camera CAMERA;

	/// <summary>
	/// Selects how LateUpdate places the rig. Absolute uses the offset in the target's frame,
	/// BaseGround adds a y floor, BaseGroundRealTime refreshes that floor each frame, AutoForward
	/// drifts along a direction captured at switch time, and None leaves the rig and sky untouched.
	/// </summary>
	public enum FollowType
	{
		Absolute,
		BaseGround,
		BaseGroundRealTime,
		AutoForward,
		None
	}


	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static KGameCamera Instance;
	public HoTweenConfig.TweenParmsConfig[] animationConfig;
	public Transform target;
	/// <summary>
	/// Child at the rig origin, used only as a LookAt probe to get the angles for lookAtTarget
	/// states.
	/// </summary>
	private Transform roatHelper;
	private bool isFirstTime;
	private Quaternion targetRotation;
	/// <summary>
	/// Per-frame lerp factor at 60 fps that moves the working offsets toward the config's offsets.
	/// </summary>
	public float dampingTarget = 1;
	public CameraConfig[] configArr;
	public GameObject blinkFX;
	public float xOffset = 0;

	public GameObject skyPrefab;
	[HideInInspector]
	public Transform sky;
	static Material skyMaterial;
	public Vector3 skyPositonOffset;

	public string initState;
	//激活进入游戏时的状态

	[HideInInspector]
	public bool isPause;
	private KAnimationEffect _animEffect;
	private string _animName;
	private bool _resetFlag;


	/// <summary>
	/// In each config, first is the priority, force skips the priority check, rightNow snaps
	/// instead of easing, and repeatAble lets the same state be applied again.
	/// </summary>
	[System.Serializable]
	public class CameraConfig
	{
		public string stateName;
		public Vector3 positionOffset;
		public Vector3 rotationOffset;
		public bool lookAtTarget;
		public Vector3 targetPositionOffset;
		public FollowType followType;
		public bool rightNow;
		public float damping;
		public float minYOffset;
		public float autoSpeed;
		public float FOVTime;
		public bool autoBackFOV;
		public float backFOVTime;
		public int first;
		public bool exchangeCtrlLR;
		public bool repeatAble;
		public bool force;
		public int FOV = 75;
		public int backFOV = 75;
	}

	public CameraConfig curCameraConfig;
	[HideInInspector]
	public CameraConfig missCameraConfig;

	/// <summary>
	/// Maps FX prefab names to their instances. It is filled in Start, so the FX methods depend on
	/// Start having run.
	/// </summary>
	Hashtable cameraFxObjs;

	/// <summary>
	/// 关卡开始切换相机状态使用
	/// </summary>
	/// <param name="defaultState">Default state.</param>
	/// <param name="replaceState">Replace state.</param>
	/// <param name="rightNow">If set to <c>true</c> right now.</param>
	/// <param name="init">If set to <c>true</c> init.</param>
	/// <param name="force">If set to <c>true</c> force.</param>
	public void ChangeLastState(string defaultState,string replaceState = "",bool rightNow=false, bool init = false, bool force = false)
	{
		// The parked config is forced when the current state's name contains replaceState.
		force = force || (curCameraConfig.stateName.IndexOf(replaceState) != -1);
		// When a config is parked, defaultState is ignored, and without force nothing changes.
		if (missCameraConfig != null)
		{
			if (force)
			{
				applyCameraConfig(missCameraConfig, rightNow, init, force);
			}
		}
		else
		{
			ChangeState(defaultState,rightNow,init,force);
		}
	}

	public void ChangeState(string state, bool rightNow = false, bool init = false, bool force = false)
	{
		// Asking for the current state reapplies it only when forced or repeatAble; otherwise the
		// call does nothing.
		if (curCameraConfig.stateName == state)
		{
			if (force || curCameraConfig.repeatAble)
			{
				applyCameraConfig(curCameraConfig,rightNow, init, force);
			}
		}
		else
		{
			// The first config with a matching name wins, and an unknown name does nothing.
			foreach (CameraConfig config in configArr)
			{
				if (config.stateName.Equals(state))
				{
					applyCameraConfig(config, rightNow, init, force);
					break;
				}
			}
		}
	}

	private void applyCameraConfig(CameraConfig cameraConfig, bool rightNow = false, bool init = false, bool force = false)
	{
		if (cameraConfig != null)
		{
			// The parked slot is cleared before the priority check and refilled below on
			// rejection, so only the latest rejected config is kept.
			missCameraConfig = null;
			// Example: if the current first is 2, a new config with first 1 is parked unless
			// forced, while one with first 2 is accepted.
			if (force || cameraConfig.force || cameraConfig.first >= curCameraConfig.first)
			{
				curCameraConfig = cameraConfig;
				// Player position and facing are captured once, so turning afterwards does not
				// change the AutoForward direction.
				if (curCameraConfig.followType == FollowType.AutoForward)
				{
					autoBasePos = KPlayer.Instance._transform.position;
					autoDir = KPlayer.Instance._transform.forward;
					autoEulerAngles = KPlayer.Instance._transform.eulerAngles;
				}
				KIMove.exchangeCtrlLR = curCameraConfig.exchangeCtrlLR;
				// Snapping sets the offsets and transform directly, so later lerps start at rest,
				// and returns before the init step. With no target, it falls through to the eased
				// path.
				if (rightNow || curCameraConfig.rightNow)
				{
					if (target != null)
					{
						positionOffset = curCameraConfig.positionOffset;
						rotationOffset = curCameraConfig.rotationOffset;
						transform.position = resultPosition = target.position + target.rotation * positionOffset;
						resultAngles = rotationOffset = curCameraConfig.rotationOffset;
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
						if (tweener != null)
						{
							tweener.Kill();
						}
						tweener = HOTween.To(CAMERA, 1, new TweenParms().Prop("fieldOfView", curCameraConfig.FOV).OnComplete(OnFOVComplete));
						return;
					}
				}
				if (init)
				{
					// Seeds the lerp state from the rig's current pose so that easing starts from
					// where the rig already is.
					resultAngles = transform.eulerAngles;
					resultPosition = transform.position;
				} 
				if (tweener != null)
				{
					tweener.Kill();
				}
				// A FOVTime of zero or less falls back to a one-second tween.
				if(curCameraConfig.FOVTime > 0)
				{
					tweener = HOTween.To(CAMERA, curCameraConfig.FOVTime, new TweenParms().Prop("fieldOfView", curCameraConfig.FOV).OnComplete(OnFOVComplete));
				} else
				{
					tweener = HOTween.To(CAMERA, 1, new TweenParms().Prop("fieldOfView", curCameraConfig.FOV).OnComplete(OnFOVComplete));
				}
			}
			else
			{
				missCameraConfig = cameraConfig;
			}
		}
	}

	/// <summary>
	/// Once the FOV tween finishes, this can return to backFOV. The return tween has no OnComplete,
	/// so the chain stops there.
	/// </summary>
	void OnFOVComplete()
	{
		if (curCameraConfig.autoBackFOV)
		{
			if (curCameraConfig.backFOVTime > 0)
			{
				if (tweener != null && !tweener.isComplete)
				{
					tweener.Complete();
					tweener.Kill();
				}
				tweener = HOTween.To(CAMERA, curCameraConfig.backFOVTime, new TweenParms().Prop("fieldOfView", curCameraConfig.backFOV));
			} else
			{
				// A backFOVTime of zero or less jumps to backFOV at once.
				CAMERA.fieldOfView = curCameraConfig.backFOV;
			}
		}
	}

	public void SetPause(bool pause)
	{
		isPause = pause;
	}

	public void PlayFX(GameObject fx)
	{
		TransformUtils.Instantiate(fx, CAMERA.transform);
	}

	/// <summary>
	/// Animates the child camera's local transform, not the rig. value1 is the duration, and the
	/// meaning of value2 depends on name. An unknown name kills the running tween and starts
	/// nothing.
	/// </summary>
	public void PlayAnimation(string name, float value1, float value2 = 0, bool loop = false)
	{
		this.value1 = value1;
		this.value2 = value2;
		if (tweener != null && !tweener.isComplete)
		{
			tweener.Kill();
		}
		switch (name)
		{
			case "none":
				tweener = HOTween.To(CAMERA.transform, 
					value1, 
					new TweenParms()
						.Prop("localPosition", Vector3.zero)
						.Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 0)))
						.Ease(EaseType.EaseOutSine)
				);
				break;
			// Rolls to +value2 in half of value1, then YoyoLoop swings without end. Example:
			// value1 0.4 and value2 5 give 0.2 s to 5°, then 0.4 s per swing between 5° and -5°,
			// until another tween kills it.
			case "yoyo":
				tweener = HOTween.To(
					CAMERA.transform,
					value1 * 0.5f,
					new TweenParms()
						.Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, value2)))
						.Ease(EaseType.EaseOutSine)
						.OnComplete(YoyoLoop)
				);
				break;
			// Rolls 360 * value2 degrees, so a value2 of 2 gives 720°.
			case "round":
				tweener = HOTween.To(CAMERA.transform, 
					value1, 
					new TweenParms()
						.Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 360 * value2), true))
						.Ease(EaseType.EaseOutSine)
				);
				break;
			// From starts at local z = value2 and eases back to the current local position.
			case "fromZ":
				tweener = HOTween.From(CAMERA.transform, 
					value1, 
					new TweenParms()
						.Prop("localPosition", new Vector3(0, 0, value2))
						.Ease(EaseType.EaseOutSine)
				);
				break;
		}
	}

	public void PlayPathAnimation(PlugVector3Path path)
	{
	}

	private void YoyoLoop()
	{
		tweener = HOTween.To(
			CAMERA.transform,
			value1,
			new TweenParms()
				.Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, -value2)))
				.Ease(EaseType.EaseOutSine)
				.Loops(-1, LoopType.Yoyo)
		);
	}

	private float value1;
	private float value2;

	HoTweenConfig.TweenParmsConfig tweenParmsConfig;
	/// <summary>
	/// Looks up a preset by name, and the first match wins. Unlike PlayAnimation, an unknown name
	/// leaves the running tween alone.
	/// </summary>
	public void PlayAnim(string name)
	{
		tweenParmsConfig = null;
		foreach (HoTweenConfig.TweenParmsConfig tweenParms in animationConfig)
		{
			if (tweenParms.name.Equals(name))
			{
				tweenParmsConfig = tweenParms;
				break;
			}
		}
		if (tweenParmsConfig != null)
		{
			if (tweener != null && !tweener.isComplete)
			{
				tweener.Kill();
			}
			if (tweenParmsConfig.isFrom)
			{
				// The local position is zeroed first so that the From tween ends at the origin.
				CAMERA.gameObject.transform.localPosition = Vector3.zero;
				tweener = HOTween.From(CAMERA.transform, 
					tweenParmsConfig.durationTime,
					HoTweenConfig.GetTweenParms(tweenParmsConfig)
				);
			}
			else
			{
				tweener = HOTween.To(CAMERA.transform, 
					tweenParmsConfig.durationTime,
					HoTweenConfig.GetTweenParms(tweenParmsConfig)
				);
			}
		}
	}

	public void Blink()
	{
		TransformUtils.Instantiate(blinkFX,transform);
	}

	public void BlinkToBonusTime()
	{
		// The FX calls run only if a UI controller exists, and it is cast to
		// KTestLevelUIController.
		if(KNGUIController.Instance)
		{
			(KNGUIController.Instance as KTestLevelUIController).StopAllCameraFx();
			(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("CameraBlinkFx_MiniGame");
		}
	}

	public void BlinkToMusicLevel()
	{
		if(KNGUIController.Instance)
		{
			(KNGUIController.Instance as KTestLevelUIController).StopAllCameraFx();
			(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("CameraBlinkFx_MusicLevel");
		}
	}

	public void BlinkToGold()
	{
		if (KNGUIController.Instance)
		{
			(KNGUIController.Instance as KTestLevelUIController).StopAllCameraFx();
			(KNGUIController.Instance as KTestLevelUIController).PlayCameraFx("CameraBlinkFx_difficulty_transition");
		}
	}

	public void ChangeXOffset(float duration,float offset)
	{
		// This tween is not stored in tweener, so the FOV and shake calls do not kill it.
		HOTween.To(this, duration, "xOffset", offset);
	}

	public void PlayCameraFx(string fxName)
	{
		// An unknown name gives null from the Hashtable and is ignored.
		GameObject cameraFxObj = cameraFxObjs[fxName] as GameObject;
		if(cameraFxObj)
		{
			cameraFxObj.SetActive(true);
		}
	}

	public void showLight(string name)
	{
		// The module is placed under the child named "Camera".
		TransformUtils.Instantiate(KGameSource.Instance.GetGameModuleByName(name), KUtils.GetChildByName(transform, "Camera", false));
	}

	public void StopCameraFx(string fxName)
	{
		GameObject cameraFxObj = cameraFxObjs[fxName] as GameObject;
		if (cameraFxObj)
		{
			cameraFxObj.SetActive(false);
		}
	}

	void Awake()
	{
		Instance = this;
		// The camera must be found before ChangeState, because applying a config tweens its FOV.
		// The initial state snaps into place via rightNow.
		CAMERA = GetComponentInChildren<Camera>();
		_animEffect = CAMERA.GetComponent<KAnimationEffect>();
		roatHelper = new GameObject("roatHelper").transform;
		roatHelper.parent = transform;
		roatHelper.localPosition = Vector3.zero;
		ChangeState(initState,true);
	}

	void Start()
	{
		GameObject[] p_gameCameraFX = Resources.LoadAll<GameObject>("Prefabs/Fx/Fx_Camera");
		cameraFxObjs = new Hashtable(p_gameCameraFX.Length);
		for (int i = 0; i < p_gameCameraFX.Length; i++)
		{
			// Instances are keyed by prefab name; two prefabs with the same name make
			// Hashtable.Add throw.
			cameraFxObjs.Add(p_gameCameraFX[i].name, TransformUtils.Instantiate(p_gameCameraFX[i], transform));
		}
		PlayCameraFx("sceneFx");
		sky = (Instantiate(skyPrefab) as GameObject).transform;
		changeSkyMaterial(KGameManager.Instance.defaultSkyTexture);
	}

	public void changeSkyMaterial(string name)
	{
		// The material is static, so it is shared by every instance. A missing material leaves the
		// sky's current one in place.
		skyMaterial = 
			Resources.Load<Material>("Skybox/Materials/"+name);
		if(skyMaterial)
		{
			sky.GetComponent<MeshRenderer>().material = skyMaterial;
		}
	} 

	void LateUpdate()
	{
		// While time is stopped or isPause is set, the rig and sky stay where they are.
		if (Time.timeScale == 0)
		{
			return;
		}

		if (isPause)
		{
			return;
		}

		if (target)
		{
			// Scaling the factor by deltaTime * 60 keeps easing near frame-rate independent. At 60
			// fps a factor of 0.1 closes 10% of the gap each frame, and since Lerp clamps at 1, a
			// factor of 1 or more snaps.
			positionOffset = Vector3.Lerp(positionOffset, curCameraConfig.positionOffset, dampingTarget * Time.deltaTime * 60);
			rotationOffset = Vector3.Lerp(rotationOffset, curCameraConfig.rotationOffset, dampingTarget * Time.deltaTime * 60);
			switch (curCameraConfig.followType)
			{
				case FollowType.Absolute:
					// The offset is rotated by the target's rotation, so (0,3,-6) stays behind and
					// above the target as it turns.
					resultPosition = target.position + target.rotation * positionOffset;
					transform.position = Vector3.Lerp(transform.position, resultPosition, curCameraConfig.damping * Time.deltaTime * 60);
					if (curCameraConfig.lookAtTarget)
					{
						roatHelper.LookAt(target.position + curCameraConfig.targetPositionOffset);
						resultAngles = Vector3.Lerp(resultAngles, roatHelper.eulerAngles, curCameraConfig.damping * Time.deltaTime * 60);
						// The final rotation is the eased angles plus the target's own euler
						// angles.
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					else
					{
						resultAngles = Vector3.Lerp(resultAngles, rotationOffset, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					break;
				case FollowType.BaseGround:
					resultPosition = target.position + target.rotation * positionOffset;
					// Example: with target y 2, minYOffset 1, positionOffset.y 3 and groundY 6, y
					// = max(3, 9) = 9.
					resultPosition.y = Math.Max(target.position.y + curCameraConfig.minYOffset, positionOffset.y + groundY);
					transform.position = Vector3.Lerp(transform.position, resultPosition, curCameraConfig.damping * Time.deltaTime * 60);
					if (curCameraConfig.lookAtTarget)
					{
						roatHelper.LookAt(target.position + curCameraConfig.targetPositionOffset);
						resultAngles = Vector3.Lerp(resultAngles, roatHelper.eulerAngles, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					else
					{
						resultAngles = Vector3.Lerp(resultAngles, rotationOffset, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					break;
				case FollowType.BaseGroundRealTime:
					if (groundY2 > groundY)
					{
						groundY = groundY2;
					}
					else
					{
						groundY = KPlayer.Instance.kPlayerController.yMinUnreal;
					}

					resultPosition = target.position + target.rotation * positionOffset;
					resultPosition.y = Math.Max(target.position.y + curCameraConfig.minYOffset, positionOffset.y + groundY);
					transform.position = Vector3.Lerp(transform.position, resultPosition, curCameraConfig.damping * Time.deltaTime * 60);
					if (curCameraConfig.lookAtTarget)
					{
						roatHelper.LookAt(target.position + curCameraConfig.targetPositionOffset);
						resultAngles = Vector3.Lerp(resultAngles, roatHelper.eulerAngles, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					else
					{
						resultAngles = Vector3.Lerp(resultAngles, rotationOffset, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					break;
				case FollowType.AutoForward:
					// The base moves autoSpeed units per 60 fps frame along autoDir, and the
					// offset is added unrotated in world space.
					autoBasePos += autoDir * curCameraConfig.autoSpeed * Time.deltaTime * 60;
					resultPosition = autoBasePos + curCameraConfig.positionOffset;
					transform.position = Vector3.Lerp(transform.position, resultPosition,curCameraConfig.damping * Time.deltaTime * 60);
					if (curCameraConfig.lookAtTarget)
					{
						roatHelper.LookAt(target.position + curCameraConfig.targetPositionOffset);
						resultAngles = Vector3.Lerp(resultAngles, roatHelper.eulerAngles, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					else
					{
						resultAngles = Vector3.Lerp(resultAngles, rotationOffset, curCameraConfig.damping * Time.deltaTime * 60);
						transform.rotation = Quaternion.Euler(resultAngles + target.transform.eulerAngles);
					}
					break;
				case FollowType.None:
					// Returns before the sky update, so the sky stays put too.
					return;
			}
			//sky
			sky.position = transform.position + skyPositonOffset;
		}
		else
		{
			if (KPlayer.Instance)
			{
				// With no target, the rig only adopts the player this frame; movement starts on
				// the next frame.
				target = KPlayer.Instance._transform;
			}
		}
	}

	Vector3 resultPosition;
	Vector3 resultAngles;
	Vector3 autoBasePos;
	Vector3 autoDir;
	Vector3 autoEulerAngles;
	Vector3 positionOffset;
	Vector3 rotationOffset;
	static Dictionary<string, int> fb = new Dictionary<string, int>();
	Sequence cameraAnimation;
	/// <summary>
	/// Handle shared by the FOV and local-animation tweens; each new tween kills the one held here.
	/// </summary>
	Tweener tweener;
}
