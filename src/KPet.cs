/*
 * Makes a pet follow the player each frame once startRun is set, placing it by a position mode
 * chosen through setPosType and copying the player's rotation. Awake builds the pet model and a
 * ten-slot ring of past player heights, and Update feeds that ring through addPoint so the Right
 * mode trails the player's vertical motion. Effect prefabs are loaded once into a table shared by
 * every pet. Each pet keeps its own effect instances and back-mounted modules, which are created
 * on first use and afterwards only switched on and off.
 */
using UnityEngine;
using System.Collections;

public class KPet : MonoBehaviour {
	public KPetModel kPetModelPrefab;
	public string petName;

	[HideInInspector]
	public static KPet Instance;

	[HideInInspector]
	public KPetModel kPetModel;

	[HideInInspector]
	public KPetPropertyItem petPro;

	[HideInInspector]
	public KPlayer kPlayer;
	public float comboScore = 1.2f;
	public float lessScore = 1.1f;

	//pet位置随player脚的位置做一次计算
	private Vector3 targetPos;
	[HideInInspector]
	public int countRelationshipSkill = 0;

	private float[] playerPath;
	private float pointY;
	private int pathCount;
	private int pathWriteIndex;
	private int pathReadIndex;
	public GameObject skillShootPrefab;
	/// <summary>
	/// Shared by all pets and filled by the first Awake only. kFx and kFxPrefab are likewise static
	/// and only hold temporary values inside PlayFX and StopFX.
	/// </summary>
	private static Hashtable kFxPrefabs;
	private Hashtable kFxs;
	private static GameObject kFxPrefab;
	private static KFx kFx;
	private static Particle particle;
	private Hashtable modules;
	private GameObject gameO;
	private GameObject prefab;

	void Awake() {
		kPetModel = TransformUtils.Instantiate(kPetModelPrefab, transform);
		// Ten slots are created, then pathCount becomes the highest index, 9. Starting the read
		// index one past the write index keeps it one slot ahead of every write, so it always
		// reads the oldest entry.
		pathCount = 10;
		playerPath = new float[pathCount];
		pathCount--;
		pathWriteIndex = 0;
		pathReadIndex = 1;
		offset = new Vector3();
		// Later pets skip loading and only size their own effect table from the shared one. Two
		// prefabs with the same name make Hashtable.Add throw.
		if(kFxPrefabs == null) {
			GameObject[] gameObjects = Resources.LoadAll<GameObject>("Prefabs/Fx/Fx_Pet");
			kFxPrefabs = new Hashtable(gameObjects.Length);
			kFxs = new Hashtable(gameObjects.Length);
			for(int i = 0; i < gameObjects.Length; i++) {
				kFxPrefabs.Add(gameObjects[i].name, gameObjects[i]);
			}
		} else {
			kFxs = new Hashtable(kFxPrefabs.Count);
		}
		modules = new Hashtable();
	}

	public enum PosType {
		None,
		Right,
		Front,
		CenterFront,
		FlyForward,
		FlyForward2,
		SuperMan,
		Hand,
		InCar,
		InWave,
		InPlane
	}

	/// <summary>
	/// A repeat of the current mode is ignored. While the pet is in FlyForward, only a call with
	/// force set can switch it to another mode.
	/// </summary>
	public void setPosType(PosType posType, bool force = false) {
		if(curPosType == posType) {
			return;
		}
		if(!force){
			switch(curPosType){
			case KPet.PosType.FlyForward:
				return;
			}
		}
		curPosType = posType;
	}

	/// <summary>
	/// Writes y one slot on and reads the slot after it, which was written nine calls earlier, so
	/// pointY lags the player by nine frames. For the first nine calls that slot is still 0: on
	/// call 9 the read index wraps to 0, which is not written until call 10.
	/// </summary>
	public void addPoint(float y) {
		pathWriteIndex++;
		if(pathWriteIndex > pathCount)
			pathWriteIndex = 0;
		playerPath[pathWriteIndex] = y;

		pathReadIndex++;
		if(pathReadIndex > pathCount)
			pathReadIndex = 0;
		pointY = playerPath[pathReadIndex];
	}

	/// <summary>
	/// A cached instance is reactivated and its particle restarted from the beginning. Otherwise
	/// the shared prefab is instantiated under the pet, 1.2 units up, and cached. A name with
	/// neither a cached instance nor a prefab does nothing.
	/// </summary>
	public void PlayFX(string name) {
		kFx = (KFx)kFxs[name];
		if(kFx != null) {
			if(!kFx.gameObject.activeSelf) {
				kFx.gameObject.SetActive(true);
			}
			if(kFx.particle != null) {
				kFx.particle.Stop();
				kFx.particle.Play();
			}
		} else {
			kFxPrefab = (GameObject)kFxPrefabs[name];
			if(kFxPrefab != null) {
				kFx = TransformUtils.Instantiate(kFxPrefab, transform).GetComponent<KFx>();
				kFx.transform.localPosition = new Vector3(0f, 1.2f, 0f);
				kFxs.Add(name, kFx);
			}
		}
	}

	/// <summary>
	/// Only deactivates the effect and leaves it cached for the next PlayFX.
	/// </summary>
	public void StopFX(string name) {
		kFx = kFxs[name] as KFx;
		if(kFx != null) {
			if(kFx.gameObject.activeSelf) {
				kFx.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A module is built from KGameSource on its first activation and parented to the model's back
	/// node; later calls only toggle it. Deactivating a name that was never built does nothing.
	/// </summary>
	public void SetModule(string name, bool active) {
		gameO = modules[name] as GameObject;
		if(active) {
			if(gameO) {
				if(!gameO.activeSelf) {
					gameO.SetActive(true);
				}
			} else {
				prefab = KGameSource.Instance.GetPetModuleByName(name);
				if(prefab) {
					gameO = TransformUtils.Instantiate(prefab, kPetModel.back);
					modules.Add(name, gameO);
				}
			}
		} else {
			if(gameO && gameO.activeSelf) {
				gameO.SetActive(false);
			}
		}

	}

	private Vector3 vectorSide = new Vector3(1, 0, 1);
	private Vector3 offset;
	[HideInInspector]
	public bool startRun = false;
	[HideInInspector]
	public bool isSnowBallSkill = false;
	[HideInInspector]
	public bool isObs2CoinSkill = false;

	private PosType curPosType;
	void Update() {
		if(startRun) {
			if(Time.timeScale == 0) {
				return;
			}
			addPoint(kPlayer.kPlayerModel.transform.position.y);
			switch(curPosType) {
				case PosType.Right:
 					targetPos = kPlayer.kPlayerModel.transform.position + kPlayer.transform.right * 1.4f;
 					targetPos.y = Mathf.Max(pointY, kPlayer.kPlayerController.yMin);
					if(petName == "Pet_14"){
						targetPos.y += 3;
					}
					// Lerp clamps its factor at 1. At 60 fps, 30 × 0.0167 ≈ 0.5 moves the pet
					// halfway to the target each frame, and at 30 fps or slower it lands straight
					// on the target.
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.Front:
					targetPos = kPlayer.kPlayerModel.transform.position;
					targetPos.y += 6;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.CenterFront:
					targetPos = kPlayer.kPlayerModel.transform.position + Vector3.up * 5 + kPlayer.kPlayerModel.transform.right * 1.4f;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				// Leaves both position and rotation untouched.
				case PosType.None:
					return;
				case PosType.SuperMan:
					targetPos = kPlayer.kPlayerModel.transform.position + kPlayer.kPlayerModel.transform.right * 1.4f;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.Hand:
					targetPos = kPlayer.kPlayerModel.transform.position + kPlayer.kPlayerModel.transform.right * 1.4f;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.InCar:
					targetPos = kPlayer.kPlayerModel.transform.position + kPlayer.kPlayerModel.transform.right * 1.4f;
					targetPos.y += 2;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.InWave:
					targetPos = kPlayer.kPlayerModel.transform.position + kPlayer.kPlayerModel.transform.right * 1.4f;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.InPlane:
					targetPos = kPlayer.kPlayerModel.transform.position - kPlayer.kPlayerModel.transform.forward * 1.4f;
					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.FlyForward:
					// Drops the vertical part of the player's forward so the offset stays
					// horizontal: up to 16 units ahead and 12 above the helper.
					vectorSide = kPlayer.kPlayerModel.transform.forward * 16;
					vectorSide.y = 0;
					targetPos = kPlayer.kPlayerController.transformHelper.position + Vector3.up * 12 + vectorSide;

					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
				case PosType.FlyForward2:
					vectorSide = kPlayer.kPlayerModel.transform.forward * 3;
					vectorSide.y = 0;
					targetPos = kPlayer.kPlayerController.transformHelper.position + Vector3.up * 6 + vectorSide;

					targetPos = Vector3.Lerp(transform.position, targetPos, 30f * Time.deltaTime);
					break;
			}
			transform.position = targetPos;

			transform.rotation = kPlayer.transform.rotation;
		}
	}
}
