/*
 * Drives a runner character's visible model in Unity. It puts the chosen outfit prefab under this
 * object and gives it the shared Animator controller. It hangs effects and prop modules on bones
 * that it finds by name. Callers pick an animation through PlayAnimation, which writes an integer
 * base mode plus a per-mode sub-state into the Animator. Update then polls layer 0 each frame and
 * moves sub-states on when a mode's entry state is reached or a clip finishes, for example back to
 * Walk after Left or Right. Awake must run before Init, and Init before any speed update, because
 * UpdateAnimatorSpeed reads the All entry that Init adds. Effects and modules are built on first
 * use, cached by name, and afterwards only shown or hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KPlayerModel : MonoBehaviour
{
    /// <summary>
    /// High-level mode used by SetState. Only Run and PlayerSkill get handling there; any other
    /// value is just recorded in lastState.
    /// </summary>
    public enum STATE
    {
        Null,//空状态
        Run,//run
        Show,//展示
        PlayerSkill,//角色技能
        RidePig//骑猪
    }

    private static int _superManState;
    private static int _sliderState;
    private static int _runState;
    private static int _failState;

    /// <summary>
    /// Compared against fixed strings such as "Player_01". ChangeSuit also parses the text after
    /// its seventh character as a float, so "Player_06" gives 6. A name shorter than seven
    /// characters, or with non-numeric text after them, throws in ChangeSuit.
    /// </summary>
    public string playerName;
    /// <summary>
    /// Assigned to every outfit Animator created by ChangeSuit and GetSuitGameObj, so all suits
    /// share one state machine and one set of parameters.
    /// </summary>
    public RuntimeAnimatorController controller;
    /// <summary>
    /// Outfit prefabs indexed by suit number. SetAdvance only ever asks for index 0 or 1.
    /// </summary>
    public GameObject[] clothesModels;
    GameObject movingSoundFx;
    public KFx doubleJumpFxPrefab;

    /// <summary>
    /// Index of the outfit currently built; ChangeSuit writes it before checking that it is in
    /// range.
    /// </summary>
    private int _suitNumber = 0;
    private GameObject _suitGameObj;
    private Animator _animatorObj;
    /// <summary>
    /// Owning player. Its _transform is the parent for most effects and modules, its
    /// _boxColliderSizeY sets the default effect height, and its pauseAnimChange can hold Update
    /// back from leaving Jump or a finished one-shot clip.
    /// </summary>
    [HideInInspector]
    public KPlayer kPlayer;

    public Animator animatorObj { get { return _animatorObj; } }
    public GameObject suitGameObj { get { return _suitGameObj; } }

    /// <summary>
    /// Bone transforms cached by the getters below, each searched under the current suit. Unity's
    /// == reports destroyed objects as null, so a cache that pointed into a destroyed suit is
    /// searched again on the next access.
    /// </summary>
    Transform _bip;
    Transform _handLeft;
    Transform _handRight;
    Transform _rightFoot;
    Transform _shooeLeft;
    Transform _shooeRight;
    Transform _back;
    Transform _backLogo;
    
    
    /// <summary>
    /// Set by SetPause. While true, UpdateAnimatorSpeed only stores the computed speed in
    /// lastAnimatorSpeed instead of applying it, so the Animator stays frozen at 0.
    /// </summary>
    [HideInInspector]
    public bool isPause;

    /// <summary>
    /// Wing object mounted on the back bone for advance levels 2 to 4. It is filled from the
    /// instantiated model's KWing component and is null if that model has none.
    /// </summary>
    public KWing kWing;

    /// <summary>
    /// Speed multiplier per animator state. The All entry, added once by Init, must exist because
    /// UpdateAnimatorSpeed indexes it directly. Any All value other than 1 overrides every
    /// per-state entry.
    /// </summary>
    private Dictionary<AnimatorState, float> animationSpeeds = new Dictionary<AnimatorState, float>();

    /// <summary>
    /// Mode applied by the previous SetState call; removeState uses it to undo that mode's modules.
    /// It starts as Run, which has no cleanup, so the first SetState removes nothing.
    /// </summary>
    STATE lastState = STATE.Run;

    #region suit
    /// <summary>
    /// Outfit key built from the player name, e.g. "Player_01" gives "Player_01_M".
    /// </summary>
    public string suitKey { get { return playerName + "_M"; } }
    public int suitNumber { get { return _suitNumber; } set { _suitNumber = value; } }
    #endregion

    #region Cache
    /// <summary>
    /// Shared by every instance and filled once by the first Awake, keyed by prefab name. Later
    /// instances reuse it without touching Resources again.
    /// </summary>
    static Hashtable kFxPrefabs;
    /// <summary>
    /// This instance's live effect objects, keyed by the same names as kFxPrefabs. Hashtable
    /// returns null for a missing key, which PlayFX treats as "not built yet".
    /// </summary>
    private Hashtable kFxs;
    /// <summary>
    /// Static scratch fields reused by PlayFX and StopFX. They are shared across instances and only
    /// hold the object from the most recent call.
    /// </summary>
    private static GameObject kFxPrefab;
    private static KFx kFx;
    private static Particle particle;
    #endregion

    /// <summary>
    /// This instance's prop modules keyed by module name. SetModule adds an entry once and
    /// afterwards only toggles the object active.
    /// </summary>
    Hashtable modules;

    /// <summary>
    /// Scratch for SetModule. gameO ends each call holding the module that was looked up or built,
    /// and prefab holds the prefab found for it.
    /// </summary>
    GameObject gameO;
    GameObject prefab;

    /// <summary>
    /// Material applied by changeMaterial. After "white" it holds the white material, and "self"
    /// gives it to renderers that have no saved original.
    /// </summary>
    Material tempM;

    SkinnedMeshRenderer[] skinMR;
    SkinnedMeshRenderer smr;
    /// <summary>
    /// Torso of the active pig module, or the module root if it has no Torso. SetModule clears it
    /// when the pig is hidden; pigGO keeps the module object itself.
    /// </summary>
    Transform pig;
    GameObject pigGO;
    /// <summary>
    /// Current base mode, mirrored into the baseState parameter. Its default is the enum's zero
    /// value, RunMode, so a RunMode request made before any other mode has been set is dropped by
    /// PlayAnimation's same-mode check.
    /// </summary>
    AnimatorState animationMode;
    /// <summary>
    /// Sub-state inside the current mode, mirrored into that mode's integer parameter.
    /// targetAnimationState holds a Skill request that stays queued until the next mode switch, and
    /// Update replays it whenever the RunMode entry state is current.
    /// </summary>
    public AnimatorState curAnimationState;
    public AnimatorState targetAnimationState;

    Vector3 pigOffset = new Vector3(0.03739614f, -1.4f, 1.263588f);

    #region materials
    /// <summary>
    /// Material each renderer had before "white" was applied, used by "self" to put it back.
    /// </summary>
    Dictionary<SkinnedMeshRenderer, Material> materials = new Dictionary<SkinnedMeshRenderer, Material>();
    #endregion

    /// <summary>
    /// Scratch values for Update and UpdateAnimatorSpeed. timestamp is the Time.time of the last
    /// idle show change in ShowMode, which keeps those changes at least one second apart.
    /// </summary>
    float animationSpeed;
    AnimatorStateInfo animatorStateInfo;
    int random;
    float timestamp;

    /// <summary>
    /// Animator parameter hashes computed once, so per-frame calls skip string hashing. baseState
    /// selects the mode, the other state parameters carry that mode's sub-state, and the Type
    /// parameters pick clip variants.
    /// </summary>
    static int baseState = Animator.StringToHash("baseState");
    static int superManState = Animator.StringToHash("superManState");
    static int sliderState = Animator.StringToHash("sliderState");
    static int runState = Animator.StringToHash("runState");
    static int runType = Animator.StringToHash("runType");
    static int jumpType = Animator.StringToHash("jumpType");
    static int failState = Animator.StringToHash("failState");
    static int showState = Animator.StringToHash("showState");
    static int ropeState = Animator.StringToHash("ropeState");
    static int skidState = Animator.StringToHash("skidState");
    static int skidJumpType = Animator.StringToHash("skidJumpType");
    static int skillType = Animator.StringToHash("skillType");
    static int floatState = Animator.StringToHash("floatState");
    static int showType = Animator.StringToHash("showType");
    static int rideState = Animator.StringToHash("rideState");
    static int fallType = Animator.StringToHash("fallType");
    static int caoState = Animator.StringToHash("caoState");

    /// <summary>
    /// Full-path hashes of states on the "base" layer, compared with the nameHash of layer 0's
    /// current state in Update. They only match if the controller's layer and state names are
    /// exactly these.
    /// </summary>
    static int RUN_MODE = Animator.StringToHash("base.RunMode");
    static int IDLE = Animator.StringToHash("base.Idle");
    static int WALK = Animator.StringToHash("base.Walk");
    static int JUMP = Animator.StringToHash("base.Jump");
    static int JUMP_END = Animator.StringToHash("base.JumpEnd");
    static int ROLL = Animator.StringToHash("base.Roll");
    static int FALL = Animator.StringToHash("base.Fall");
    static int LEFT = Animator.StringToHash("base.Left");
    static int RIGHT = Animator.StringToHash("base.Right");
    static int HIT_LEFT = Animator.StringToHash("base.HitLeft");
    static int HIT_RIGHT = Animator.StringToHash("base.HitRight");
    static int SAY_HELLO = Animator.StringToHash("base.SayHello");
    static int BIGGER = Animator.StringToHash("base.Bigger");
    static int RUN_HAS = Animator.StringToHash("base.RunHas");
    static int SKILL = Animator.StringToHash("base.Skill");
    static int SLIDER_MODE = Animator.StringToHash("base.SliderMode");
    static int SLIDING = Animator.StringToHash("base.Sliding");
    static int SLIDER_START = Animator.StringToHash("base.SliderStart");
    static int SLIDER_END = Animator.StringToHash("base.SliderEnd");
    static int SUPER_MAN_MODE = Animator.StringToHash("base.SuperManMode");
    static int SUPER_MAN = Animator.StringToHash("base.SuperMan");
    static int SUPER_MAN_LEFT = Animator.StringToHash("base.SuperManLeft");
    static int SUPER_MAN_RIGHT = Animator.StringToHash("base.SuperManRight");
    static int FAIL_MODE = Animator.StringToHash("base.FailMode");
    static int FAILED1 = Animator.StringToHash("base.Failed1");
    static int FAILED2 = Animator.StringToHash("base.Failed2");
    static int FAILED3 = Animator.StringToHash("base.Failed3");
    public static int SHOW_MODE = Animator.StringToHash("base.ShowMode");
    static int STAMD = Animator.StringToHash("base.Stand");
    static int MOVE_LEFT = Animator.StringToHash("base.MoveLeft");
    static int MOVE_RIGHT = Animator.StringToHash("base.MoveRight");
    static int SHOW1 = Animator.StringToHash("base.Show1");
    static int SHOW2 = Animator.StringToHash("base.Show2");
    public static int SHOW3 = Animator.StringToHash("base.Show3");
    static int ROPE_MODE = Animator.StringToHash("base.RopeMode");
    static int ROPE = Animator.StringToHash("base.Rope");
    static int KICK = Animator.StringToHash("base.Kick");
    static int ROPE_LEFT = Animator.StringToHash("base.RopeLeft");
    static int ROPE_RIGHT = Animator.StringToHash("base.RopeRight");
    static int SKID_MODE = Animator.StringToHash("base.SkidMode");
    static int SKID_RUN = Animator.StringToHash("base.SkidRun");
    static int SKID_LEFT = Animator.StringToHash("base.SkidLeft");
    static int SKID_RIGHT = Animator.StringToHash("base.SkidRight");
    static int SKID_JUMP = Animator.StringToHash("base.SkidJump");
    static int SKID_ROLL = Animator.StringToHash("base.SkidRoll");
    static int POSE_MODE = Animator.StringToHash("base.PoseMode");
    static int FLOAT_MODE = Animator.StringToHash("base.FloatMode");
    static int FLOAT_SIT = Animator.StringToHash("base.FloatSit");
    static int FLOAT_DOWN = Animator.StringToHash("base.FloatDown");
    static int RIDE_MODE = Animator.StringToHash("base.RideMode");
    static int RIDE_RUN = Animator.StringToHash("base.RideRun");
    static int RIDE_JUMP = Animator.StringToHash("base.RideJump");
    static int RIDE_ROll = Animator.StringToHash("base.RideRoll");
    static int CAO_SIT = Animator.StringToHash("base.CaoSit");
    static int CAO_MODE = Animator.StringToHash("base.CaoMode");

    /// <summary>
    /// The first instance loads every prefab under Resources "Prefabs/Fx/Fx_Player" into the static
    /// table. Every instance, the first one included, gets its own kFxs sized to the prefab count.
    /// </summary>
    void Awake()
    {
        // Must exist before any SetModule call, since SetModule indexes it directly.
        modules = new Hashtable();
        if (kFxPrefabs == null)
        {
            GameObject[] fxPrefabs = Resources.LoadAll<GameObject>("Prefabs/Fx/Fx_Player");
            kFxPrefabs = new Hashtable(fxPrefabs.Length);
            kFxs = new Hashtable(fxPrefabs.Length);
            for (int i = 0; i < fxPrefabs.Length; i++)
            {
                // Hashtable.Add throws on a repeated key, so two effect prefabs with the same name
                // in that folder make the first Awake throw.
                kFxPrefabs.Add(fxPrefabs[i].name, fxPrefabs[i]);
            }
        }
        else
        {
            kFxs = new Hashtable(kFxPrefabs.Count);
        }
    }

    /// <summary>
    /// Cleans up the previous mode first, then applies the new one. Run enters RunMode through the
    /// KPlayer singleton and forces Walk here. PlayerSkill depends on playerName: "Player_01"
    /// switches to SkidMode with the skid module, and "Player_02" shows the magnet with runType 1
    /// while running. Other names get no skill setup, but the state is still recorded.
    /// </summary>
    public void SetState(STATE state)
    {
        // Undoing before switching means, for example, that going from the "Player_02" skill to
        // Run hides the magnet and resets runType to 0 before Walk plays.
        removeState();
        switch (state)
        {
            case STATE.Run:
                KPlayer.Instance.PlayAnimation(AnimatorState.RunMode);
                // Forced, so runState is written directly and the guards that refuse Walk while a
                // Jump or other one-shot clip is current are skipped.
                PlayAnimation(AnimatorState.Walk, true);
                break;
            case STATE.PlayerSkill:
                switch (playerName)
                {
                    case "Player_01":
                        // Forced as well. The mode switch sets baseState to 7000 and skidState to
                        // the same value, and Update then moves to SkidRun once the SkidMode entry
                        // state is current.
                        PlayAnimation(AnimatorState.SkidMode, true);
                        SetModule("skid", true);
                        break;
                    case "Player_02":
                        SetModule("magnet", true);
                        // removeState sets this back to 0 when the skill ends.
                        SetRunType(1);
                        KPlayer.Instance.PlayAnimation(AnimatorState.RunMode);
                        PlayAnimation(AnimatorState.Walk, true);
                        break;
                }
                break;
        }
        lastState = state;
    }

    /// <summary>
    /// Only PlayerSkill needs undoing. Each case reverses what SetState turned on for that player
    /// name.
    /// </summary>
    void removeState()
    {
        switch (lastState)
        {
            case STATE.PlayerSkill:
                switch (playerName)
                {
                    case "Player_01":
                        SetModule("skid", false);
                        break;
                    case "Player_02":
                        SetModule("magnet", false);
                        SetRunType(0);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Searched under the current suit, so it throws NullReferenceException if called before
    /// ChangeSuit has built one. It stays null, and is searched again on every access, if the suit
    /// has no such child.
    /// </summary>
    public Transform backLogo
    {
        get
        {
            if (_backLogo == null)
                _backLogo = KUtils.GetChildByName(_suitGameObj.transform, "zalroniaModel", true);
            return _backLogo;
        }
    }

    /// <summary>
    /// Tries the second name only when the first isn't found, and returns null when neither exists.
    /// SetAdvance parents the wing models here.
    /// </summary>
    public Transform back
    {
        get
        {
            if (_back == null)
            {
                _back = KUtils.GetChildByName(_suitGameObj.transform, "qugan_05");
                if (_back == null)
                    _back = KUtils.GetChildByName(_suitGameObj.transform, "Loback_A");
            }
            return _back;
        }
    }

    /// <summary>
    /// Same two-name fallback as back. PlayFX parents "revive2" here.
    /// </summary>
    public Transform bip
    {
        get
        {
            if (_bip == null)
            {
                _bip = KUtils.GetChildByName(_suitGameObj.transform, "qugan_01");
                if (_bip == null)
                    _bip = KUtils.GetChildByName(_suitGameObj.transform, "Torso");
            }
            return _bip;
        }
    }

    /// <summary>
    /// Parent for the pulley module when the gender is "Girl_" or "Boy_", or the player is
    /// "Player_09".
    /// </summary>
    public Transform handLeft
    {
        get
        {
            if (_handLeft == null)
            {
                _handLeft = KUtils.GetChildByName(_suitGameObj.transform, "Hand_L");
                if (_handLeft == null)
                    _handLeft = KUtils.GetChildByName(_suitGameObj.transform, "shouzhang_L_01");
            }
            return _handLeft;
        }
    }

    /// <summary>
    /// Parent for the hand-held modules and for the "spark" effect.
    /// </summary>
    public Transform handRight
    {
        get
        {
            if (_handRight == null)
            {
                _handRight = KUtils.GetChildByName(_suitGameObj.transform, "Hand_R");
                if (_handRight == null)
                    _handRight = KUtils.GetChildByName(_suitGameObj.transform, "shouzhang_R_01");
            }

            return _handRight;
        }
    }

    /// <summary>
    /// Parent for the skid module.
    /// </summary>
    public Transform rightFoot
    {
        get
        {
            if (_rightFoot == null)
            {
                _rightFoot = KUtils.GetChildByName(_suitGameObj.transform, "leg_R_03");
            }
            return _rightFoot;
        }
    }

    /// <summary>
    /// Used only for "Player_06" in ChangeSuit, where it and shooeRight are hidden on every new
    /// suit. If that bone is missing, .gameObject throws.
    /// </summary>
    public Transform shooeLeft
    {
        get
        {
            if (_shooeLeft == null)
            {
                _shooeLeft = KUtils.GetChildByName(_suitGameObj.transform, "skill_Feynman_L_01_AModel");
            }
            return _shooeLeft;
        }
    }

    public Transform shooeRight
    {
        get
        {
            if (_shooeRight == null)
            {
                _shooeRight = KUtils.GetChildByName(_suitGameObj.transform, "skill_Feynman_R_01_AModel");
            }
            return _shooeRight;
        }
    }

    /// <summary>
    /// Gets the renderers fresh on each call, so renderers added since the last call are included.
    /// "white" saves each renderer's current material and then applies the white one. "self"
    /// restores saved materials, and renderers with no saved entry receive tempM, which is the last
    /// white material loaded or null if "white" never ran. Any other name does nothing.
    /// </summary>
    public void changeMaterial(string name)
    {
        SkinnedMeshRenderer[] renders = GetComponentsInChildren<SkinnedMeshRenderer>();
        switch (name)
        {
            case "self":
                SkinnedMeshRenderer smr;
                for (int i = 0, len = renders.Length; i < len; i++)
                {
                    smr = renders[i];
                    smr.material = tempM;
                    // The assignment above runs first, so any renderer without a saved original
                    // ends up with tempM.
                    if (materials.ContainsKey(smr))
                    {
                        smr.material = materials[smr];
                    }
                }
                break;
            case "white":
                #region white
                tempM = KGameSource.Instance.GetMaterialName("white");
                for (int i = 0, len = renders.Length; i < len; i++)
                {
                    smr = renders[i];
                    // An existing entry is overwritten with whatever the renderer shows now. Calls
                    // must therefore alternate, because a second "white" before "self" saves the
                    // white material and the original can't be restored afterwards.
                    if (materials.ContainsKey(smr))
                    {
                        materials[smr] = smr.material;
                    }
                    else
                    {
                        materials.Add(smr, smr.material);
                    }
                    smr.material = tempM;
                }
                #endregion
                break;
        }
    }

    #region Action
    /// <summary>
    /// Builds an unparented copy of an outfit with the shared controller and returns it without
    /// storing it, so the caller owns it. A null or empty array, or an index at or past the end,
    /// returns null; a negative index throws.
    /// </summary>
    public GameObject GetSuitGameObj(int number)
    {
        if (clothesModels != null && clothesModels.Length > 0 && number < clothesModels.Length)
        {
            GameObject gameobj = (GameObject)Instantiate(clothesModels[number]);
            if (gameobj)
            {
                Animator animator = gameobj.GetComponent<Animator>();
                if (animator)
                {
                    // With root motion off, clips don't move the object, so its position stays
                    // under script control.
                    animator.applyRootMotion = false;
                    animator.runtimeAnimatorController = controller;
                }
            }
            return gameobj;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Call it once: a second call throws, because Dictionary.Add rejects a second All key. Seeding
    /// All with 1 lets per-state speeds apply. The suit and any wing are then built, and ShowMode
    /// is entered; Update moves on to Stand when the ShowMode entry state is current.
    /// </summary>
    public void Init(int advance = 0)
    {
        animationSpeeds.Add(AnimatorState.All, 1);
        SetAdvance(advance);
        PlayAnimation(AnimatorState.ShowMode);
    }

    /// <summary>
    /// Level 0 uses suit 0, and levels 1 to 4 use suit 1. Levels 2, 3 and 4 also put a
    /// level-specific model from KGameSource on the new suit's back bone and keep its KWing. Any
    /// other value changes nothing.
    /// </summary>
    public void SetAdvance(int l = 0)
    {
        switch (l)
        {
            case 0:
                ChangeSuit(0);
                break;

            case 1:
                ChangeSuit(1);
                break;

            case 2:
                ChangeSuit(1);
                // ChangeSuit runs first so that back is searched in the new suit. The wing becomes
                // a child of that suit and is destroyed with it on the next ChangeSuit.
                kWing = TransformUtils.Instantiate(KGameSource.Instance.GetAdvance2ModelByName(playerName), back).GetComponent<KWing>();
                Debug.Log(kWing);
                break;

            case 3:
                ChangeSuit(1);
                kWing = TransformUtils.Instantiate(KGameSource.Instance.GetAdvance3ModelByName(playerName), back).GetComponent<KWing>();
                Debug.Log(kWing);
                break;

            case 4:
                ChangeSuit(1);
                kWing = TransformUtils.Instantiate(KGameSource.Instance.GetAdvance4ModelByName(playerName), back).GetComponent<KWing>();
                Debug.Log(kWing);
                break;
        }
    }

    /// <summary>
    /// Destroys the current suit and instantiates the chosen outfit under this transform. It sets
    /// up the outfit's Animator, pushes showType from the player name, hides the two shoe objects
    /// for "Player_06" and hides the back logo. If the number isn't below clothesModels.Length, the
    /// old suit is still destroyed and no new one is made; a negative number throws.
    /// </summary>
    public void ChangeSuit(int suitNumber)
    {
        _suitNumber = suitNumber;
        if (_suitGameObj)
        {
            GameObject.Destroy(_suitGameObj);
        }
        if (_suitNumber < clothesModels.Length)
        {
            _suitGameObj = TransformUtils.Instantiate(clothesModels[_suitNumber], transform);
            if (_suitGameObj)
            {
                _suitGameObj.AddComponent<KAnimationPoint>();
                _animatorObj = _suitGameObj.GetComponent<Animator>();
                if (_animatorObj)
                {
                    // AlwaysAnimate keeps the Animator updating while off-screen, so the state
                    // polling in Update keeps advancing.
                    _animatorObj.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                    _animatorObj.applyRootMotion = false;
                    _animatorObj.runtimeAnimatorController = controller;
                }
                // Substring(7) keeps the part after the first seven characters, e.g. "Player_03"
                // gives "03", parsed as 3.
                SetShowType(float.Parse(playerName.Substring(7)));
                if (playerName == "Player_06")
                {
                    shooeLeft.gameObject.SetActive(false);
                    shooeRight.gameObject.SetActive(false);
                }
                if (backLogo != null)
                {
                    backLogo.gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region PlayFX
    /// <summary>
    /// A cached effect is reset, activated and restarted. Otherwise the prefab of that name is
    /// instantiated under a parent chosen by name and cached; a new instance is not reset or
    /// restarted first. A name with neither a cached instance nor a prefab does nothing.
    /// </summary>
    public void PlayFX(string name)
    {
        kFx = kFxs[name] as KFx;

        if (kFx != null)
        {
            kFx.Reset();
            if (!kFx.gameObject.activeSelf)
            {
                kFx.gameObject.SetActive(true);
            }
            if (kFx.particle != null)
            {
                // Stop followed by Play, so an effect that is still running starts over instead of
                // carrying on.
                kFx.particle.Stop();
                kFx.particle.Play();
            }
        }
        else
        {
            kFxPrefab = kFxPrefabs[name] as GameObject;
            if (kFxPrefab != null)
            {
                // The names in the first group sit at the player's origin. "headAirFx" is raised
                // to 2.3 for "Player_09", "revive2" follows the torso and "spark" the right hand.
                // Any other name sits at half the collider height, e.g. a height of 2 gives y = 1.
                switch (name)
                {
                    case "rolling":
                    case "running":
                    case "doubleJump":
                    case "revive":
                    case "shooe":
                        kFx = TransformUtils.Instantiate(kFxPrefab, kPlayer._transform).GetComponent<KFx>();
                        break;
                    case "headAirFx":
                        kFx = TransformUtils.Instantiate(kFxPrefab, kPlayer._transform).GetComponent<KFx>();
                        if (playerName == "Player_09")
                        {
                            kFx.transform.localPosition = new Vector3(0, 2.3f, 0);
                        }
                        break;
                    case "revive2":
                        kFx = TransformUtils.Instantiate(kFxPrefab, bip).GetComponent<KFx>();
                        break;
                    case "spark":
                        kFx = TransformUtils.Instantiate(kFxPrefab, handRight).GetComponent<KFx>();
                        break;
                    default:
                        kFx = TransformUtils.Instantiate(kFxPrefab, kPlayer._transform).GetComponent<KFx>();
                        kFx.transform.localPosition = new Vector3(0, kPlayer._boxColliderSizeY * 0.5f, 0);
                        break;
                }
                // Only reached when the lookup returned null, so the name is normally new to kFxs.
                kFxs.Add(name, kFx);
            }
        }
    }
    #endregion

    #region StopFX
    /// <summary>
    /// Only deactivates the cached instance, which the next PlayFX reactivates and restarts. A name
    /// that was never played is ignored.
    /// </summary>
    public void StopFX(string name)
    {
        kFx = kFxs[name] as KFx;

        if (kFx != null)
        {
            if (kFx.gameObject.activeSelf)
                kFx.gameObject.SetActive(false);
        }

    }
    #endregion

    /// <summary>
    /// Hiding a module that was never built changes nothing except the reset of this model's offset
    /// at the start of SetModule.
    /// </summary>
    public void hideSpecialModules()
    {
        SetModule("float", false);
        SetModule("pulley", false);
        SetModule("rpg", false);
    }

    #region module
    /// <summary>
    /// Looks the module up in the cache. An enabled, cached module is reactivated and its offsets
    /// are applied again. An enabled, uncached module gets a prefab and a parent chosen by name and
    /// is cached. A disabled module is only hidden. Returns the module, or null if it could not be
    /// found or built.
    /// </summary>
    public GameObject SetModule(string name, bool active = true)
    {
        // Runs on every call, so only the offset of the module handled last (car, car2 or cao) is
        // kept, and hiding any module also clears it.
        transform.localPosition = Vector3.zero;
        gameO = modules[name] as GameObject;

        if (active)
        {
            if (gameO)
            {
                if (!gameO.activeSelf)
                {
                    gameO.SetActive(true);
                }
                switch (name)
                {
                    case "car":
                        // car2 trace: this model sits at y -2 in its parent and the module at +2
                        // inside the model, so the module ends at y 0 in the parent's space.
                        transform.localPosition = new Vector3(-1, 0, 0);
                        break;
                    case "car2":
                        transform.localPosition = new Vector3(0, -2, 0);
                        gameO.transform.localPosition = new Vector3(0, 2, 0);
                        break;
                    case "shipWreckFx":
                        // shipWreckFx has no parent (see where it is built), so it is moved to the
                        // player's current world position each time it is shown.
                        gameO.transform.position = kPlayer._transform.position;
                        break;
                    case "pig":
                        pigGO = gameO;
                        pig = KUtils.GetChildByName(gameO.transform, "Torso");
                        if (pig == null)
                        {
                            pig = gameO.transform;
                        }
                        break;
                    case "cao":
                        transform.localPosition = new Vector3(0, 0.2f, 0);
                        break;
                }
            }
            else
            {

                // A player-specific prefab such as "Player_02_pulley" is tried first. Only
                // "pulley" and "blower" keep that result, falling back to the gender prefix plus
                // the name, e.g. "Girl_pulley". Every other module replaces it with the plain-name
                // lookup.
                prefab = KGameSource.Instance.GetPlayerModuleByName(playerName + "_" + name);

                switch (name)
                {
                    case "pulley":
                    case "blower":
                        if (prefab == null)
                        {
                            prefab = KGameSource.Instance.GetPlayerModuleByName(KGameSource.Instance.getGenderByName(playerName) + name);
                        }
                        break;
                    default:
                        prefab = KGameSource.Instance.GetPlayerModuleByName(name);
                        break;
                }

                if (prefab)
                {
                    switch (name)
                    {
                        case "bone":
                        case "magnet":
                        case "bun":
                        case "blower":
                        case "rpg":
                        case "guitar":
                        case "gun":
                            // Hand-held props go on the right-hand bone.
                            gameO = TransformUtils.Instantiate(prefab, handRight);
                            break;
                        case "skid":
                            gameO = TransformUtils.Instantiate(prefab, rightFoot);
                            break;
                        case "groundMusic":
                            gameO = TransformUtils.Instantiate(prefab, KGameCamera.Instance.transform);
                            break;
                        case "pulley":
                            // "Girl_" and "Boy_" take the left hand, and "Man_" takes the right
                            // hand except for "Player_09". For any other gender string no object
                            // is made and gameO stays null.
                            string gender = KGameSource.Instance.getGenderByName(playerName);

                            switch (gender)
                            {
                                case "Girl_":
                                case "Boy_":
                                    gameO = TransformUtils.Instantiate(prefab, handLeft);
                                    break;
                                case "Man_":
                                    switch (playerName)
                                    {
                                        case "Player_09":
                                            gameO = TransformUtils.Instantiate(prefab, handLeft);
                                            break;
                                        default:
                                            gameO = TransformUtils.Instantiate(prefab, handRight);
                                            break;
                                    }
                                    break;
                            }
                            break;
                        case "car":
                            // Parented to the player, while this model is shifted 1 to the left on
                            // x.
                            gameO = TransformUtils.Instantiate(prefab, kPlayer._transform);
                            transform.localPosition = new Vector3(-1, 0, 0);
                            break;
                        case "car2":
                            gameO = TransformUtils.Instantiate(prefab, transform);
                            gameO.transform.localPosition = new Vector3(0, 2, 0);
                            transform.localPosition = new Vector3(0, -2, 0);
                            break;
                        case "float":
                        case "ship":
                        case "wing":
                            gameO = TransformUtils.Instantiate(prefab, kPlayer._transform);
                            break;
                        case "shipWreckFx":
                            // No parent, so the effect stays where it was placed in the world
                            // while the player moves on.
                            gameO = TransformUtils.Instantiate(prefab);
                            gameO.transform.position = kPlayer._transform.position;
                            break;
                        case "pig":
                            // Both fields point at the new module, and pig falls back to the
                            // module root when there is no Torso.
                            pigGO = gameO = TransformUtils.Instantiate(prefab, kPlayer._transform);
                            pig = KUtils.GetChildByName(gameO.transform, "Torso");
                            if (pig == null)
                            {
                                pig = gameO.transform;
                            }
                            break;
                        case "cao":
                            gameO = TransformUtils.Instantiate(prefab, kPlayer._transform);
                            // Module height depends on the player: "Player_09" 0.1, gender "Man_"
                            // -0.1, everyone else -0.3. The model itself is raised 0.2 in every
                            // case.
                            if (playerName == "Player_09")
                                gameO.transform.localPosition = new Vector3(0, 0.1f, 0);
                            else if (KGameSource.Instance.getGenderByName(playerName) == "Man_")
                                gameO.transform.localPosition = new Vector3(0, -0.1f, 0);
                            else
                                gameO.transform.localPosition = new Vector3(0, -0.3f, 0);
                            transform.localPosition = new Vector3(0, 0.2f, 0);
                            break;
                        default:
                            gameO = TransformUtils.Instantiate(prefab, kPlayer._transform);
                            // The same half-collider height that PlayFX uses for unlisted effects.
                            gameO.transform.localPosition = new Vector3(0, kPlayer._boxColliderSizeY * 0.5f, 0);
                            break;
                    }
                    // Added only after a cache miss. Even a null gameO, from an unmatched pulley
                    // gender, is stored here.
                    modules.Add(name, gameO);
                }
                else
                {
                    Debug.LogError("没找到prefab:" + name);
                }
            }
        }
        else
        {
            // The object stays in the cache for reuse. Clearing pig means pig lookups report no
            // ridden pig while it is hidden.
            if (gameO)
            {
                switch (name)
                {
                    case "pig":
                        pig = null;
                        break;
                }
                gameO.SetActive(false);
            }
        }
        return gameO;
    }

    #endregion

    #region Animation

    /// <param name="pause">暂停动画</param>
    public void SetPause(bool pause)
    {
        // Pausing stores the current speed and freezes the Animator; resuming applies
        // lastAnimatorSpeed. UpdateAnimatorSpeed may change that value during a pause, so the
        // newest speed is the one applied on resume. Calling SetPause(true) twice in a row stores
        // 0 as the resume speed.
        isPause = pause;
        if (pause)
        {
            lastAnimatorSpeed = _animatorObj.speed;
            _animatorObj.speed = 0;
        }
        else
        {
            _animatorObj.speed = lastAnimatorSpeed;
        }
    }

    /// <summary>
    /// These float setters write straight to the Animator and throw if no suit Animator exists,
    /// since they have no null check.
    /// </summary>
    public void SetRunType(float type)
    {
        _animatorObj.SetFloat(runType, type);
    }

    public void SetSkillType(float type)
    {
        _animatorObj.SetFloat(skillType, type);
    }

    public void SetShowType(float type)
    {
        _animatorObj.SetFloat(showType, type);
    }

    public void SetFallType(float type)
    {
        _animatorObj.SetFloat(fallType, type);
    }

    /// <summary>
    /// Jumps layer 0 straight to the hashed state at time 0. animationMode and curAnimationState
    /// are not updated, so Update keeps working from the previous mode.
    /// </summary>
    public void PlayAnimationForce(int STATE)
    {
        _animatorObj.Play(STATE, -1, 0);
    }

    /// <summary>
    /// Returns false when there is no Animator, when the request repeats the current mode, or when
    /// a guard refuses it; otherwise it returns true. A mode value switches modes and then also
    /// runs through the sub-state switch. For example, RunMode requested from ShowMode sets
    /// baseState 0 and runState 0, and Update later turns that into Walk.
    /// </summary>
    public bool PlayAnimation(AnimatorState playerState, bool force = false, float type = 0)
    {
        if (_animatorObj == null)
        {
            return false;
        }
        // Sub-state values never equal a mode value, so this check drops only repeated mode
        // requests.
        if (animationMode == playerState)
        {
            return false;
        }
        switch (playerState)
        {
            case AnimatorState.RunMode:
            case AnimatorState.SliderMode:
            case AnimatorState.SuperManMode:
            case AnimatorState.FailMode:
            case AnimatorState.ShowMode:
            case AnimatorState.RopeMode:
            case AnimatorState.SkidMode:
            case AnimatorState.PoseMode:
            case AnimatorState.FloatMode:
            case AnimatorState.RideMode:
            case AnimatorState.CaoMode:
            case AnimatorState.None:
                // A mode switch drops any queued Skill.
                targetAnimationState = AnimatorState.None;
                animationMode = playerState;
                _animatorObj.SetInteger(baseState, (int)animationMode);
                break;
            case AnimatorState.Skill:
                // Skill is stored and, if the mode is RunMode, also played below. The stored copy
                // lets Update play it again when the RunMode entry state comes up.
                targetAnimationState = playerState;
                break;
        }

        switch (animationMode)
        {
            case AnimatorState.RunMode:
                // Forced requests skip the guards and Play calls but still update speed.
                if (force)
                {
                    curAnimationState = playerState;
                    _animatorObj.SetInteger(runState, (int)curAnimationState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                else
                {
                    // While Bigger is current, every unforced run request is refused; only a
                    // forced request or a mode switch leaves it.
                    switch (curAnimationState)
                    {
                        case AnimatorState.Bigger:
                            return false;
                    }
                    switch (playerState)
                    {
                        // Walk is refused while Jump, Roll, Left, Right, HitLeft, HitRight,
                        // SayHello or Skill is current. Update returns to Walk itself when most of
                        // those finish.
                        case AnimatorState.Walk:
                            switch (curAnimationState)
                            {
                                case AnimatorState.Jump:
                                case AnimatorState.Roll:
                                case AnimatorState.Left:
                                case AnimatorState.Right:
                                case AnimatorState.HitLeft:
                                case AnimatorState.HitRight:
                                case AnimatorState.SayHello:
                                case AnimatorState.Skill:
                                    return false;
                            }
                            break;
                        // Refusing Fall while Fall is already current also keeps a repeated
                        // request from resetting it.
                        case AnimatorState.Fall:
                            switch (curAnimationState)
                            {
                                case AnimatorState.Jump:
                                case AnimatorState.Roll:
                                case AnimatorState.Fall:
                                case AnimatorState.Bigger:
                                case AnimatorState.RunHas:
                                case AnimatorState.Skill:
                                    return false;
                            }
                            break;
                        case AnimatorState.Jump:
                            // type 1 selects jump variant 1 and restarts the Jump clip at once.
                            // Otherwise Random.Range(0, 100) gives 0 to 99: the 49 values above 50
                            // pick variant 0 and the other 51 pick variant 2.
                            if (type == 1)
                            {
                                _animatorObj.SetFloat(jumpType, type);
                                _animatorObj.Play(JUMP, -1, 0);
                            }
                            else
                            {
                                _animatorObj.SetFloat(jumpType, UnityEngine.Random.Range(0, 100) > 50 ? 0 : 2);
                            }
                            break;
                        case AnimatorState.Left:
                            // Play from time 0 restarts the clip even if it is already current, so
                            // a repeated Left or Right starts over.
                            _animatorObj.Play(LEFT, -1, 0);
                            break;
                        case AnimatorState.Right:
                            _animatorObj.Play(RIGHT, -1, 0);
                            break;
                        case AnimatorState.RunHas:
                            _animatorObj.Play(RUN_HAS, -1, 0);
                            break;
                        case AnimatorState.Skill:
                            _animatorObj.Play(SKILL, -1, 0);
                            break;
                    }

                    curAnimationState = playerState;
                    _animatorObj.SetInteger(runState, (int)curAnimationState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                break;
            case AnimatorState.SliderMode:
                // Slider and SuperMan sub-states are written with no guards and no speed update.
                curAnimationState = playerState;
                _animatorObj.SetInteger(sliderState, (int)curAnimationState);
                break;
            case AnimatorState.SuperManMode:
                curAnimationState = playerState;
                _animatorObj.SetInteger(superManState, (int)curAnimationState);
                break;
            case AnimatorState.FailMode:
                // Only Failed1 to Failed3 are kept. The value goes into the static _failState,
                // which is shared by all instances and sent again by Update when the FailMode
                // entry state is reached. Other values, including FailMode itself, leave
                // curAnimationState unchanged.
                switch (playerState)
                {
                    case AnimatorState.Failed1:
                    case AnimatorState.Failed2:
                    case AnimatorState.Failed3:
                        _failState = (int)playerState;
                        _animatorObj.SetInteger(failState, _failState);
                        UpdateAnimatorSpeed(playerState);
                        break;
                }
                break;
            case AnimatorState.ShowMode:
                // Show3 restarts at once; other show states change only through showState.
                switch (playerState)
                {
                    case AnimatorState.Show3:
                        _animatorObj.Play(SHOW3, -1, 0);
                        break;
                }
                curAnimationState = playerState;
                _animatorObj.SetInteger(showState, (int)curAnimationState);
                break;
            case AnimatorState.RopeMode:
                switch (playerState)
                {
                    case AnimatorState.RopeLeft:
                        _animatorObj.Play(ROPE_LEFT, -1, 0);
                        break;
                    case AnimatorState.RopeRight:
                        _animatorObj.Play(ROPE_RIGHT, -1, 0);
                        break;
                }
                curAnimationState = playerState;
                _animatorObj.SetInteger(ropeState, (int)curAnimationState);
                break;
            case AnimatorState.SkidMode:

                // Same forced shortcut as in RunMode.
                if (force)
                {
                    curAnimationState = playerState;
                    _animatorObj.SetInteger(skidState, (int)curAnimationState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                else
                {
                    // SkidRun is refused while SkidJump or SkidRoll is current.
                    switch (playerState)
                    {
                        case AnimatorState.SkidRun:
                            switch (curAnimationState)
                            {
                                case AnimatorState.SkidJump:
                                case AnimatorState.SkidRoll:
                                    return false;
                            }
                            break;
                    }

                    switch (playerState)
                    {
                        case AnimatorState.SkidLeft:
                            _animatorObj.Play(SKID_LEFT, -1, 0);
                            break;
                        case AnimatorState.SkidRight:
                            _animatorObj.Play(SKID_RIGHT, -1, 0);
                            break;
                        // The skid jump is requested with the generic Jump value, so
                        // curAnimationState becomes Jump and skidState is set to 2. The variant
                        // split is the same 49 to 51 as the run jump.
                        case AnimatorState.Jump:
                            if (type == 1)
                            {
                                _animatorObj.SetFloat(skidJumpType, type);
                                _animatorObj.Play(SKID_JUMP, -1, 0);
                            }
                            else
                            {
                                _animatorObj.SetFloat(skidJumpType, UnityEngine.Random.Range(0, 100) > 50 ? 0 : 2);
                            }
                            break;
                    }
                    // Unlike RunMode, unforced skid requests don't refresh the animator speed.
                    curAnimationState = playerState;
                    _animatorObj.SetInteger(skidState, (int)curAnimationState);
                }

                break;
            case AnimatorState.FloatMode:
                // Float accepts only FloatSit and FloatDown, Cao only CaoSit and Ride only RideRun
                // and RideJump. PoseMode has no case, so requesting it only sets baseState.
                switch (playerState)
                {
                    case AnimatorState.FloatSit:
                        curAnimationState = playerState;
                        _animatorObj.SetInteger(floatState, (int)curAnimationState);
                        UpdateAnimatorSpeed(curAnimationState);
                        break;
                    case AnimatorState.FloatDown:
                        curAnimationState = playerState;
                        _animatorObj.SetInteger(floatState, (int)curAnimationState);
                        UpdateAnimatorSpeed(curAnimationState);
                        break;
                }
                break;
            case AnimatorState.CaoMode:
                switch (playerState)
                {
                    case AnimatorState.CaoSit:
                        curAnimationState = playerState;
                        _animatorObj.SetInteger(caoState, (int)curAnimationState);
                        UpdateAnimatorSpeed(curAnimationState);
                        break;
                }
                break;
            case AnimatorState.RideMode:
                switch (playerState)
                {
                    case AnimatorState.RideRun:
                    case AnimatorState.RideJump:
                        curAnimationState = playerState;
                        _animatorObj.SetInteger(rideState, (int)curAnimationState);
                        UpdateAnimatorSpeed(curAnimationState);
                        break;
                }
                break;
        }
        // Also returned when the current mode ignored the sub-state, e.g. RideRoll in RideMode.
        return true;
    }

    /// <summary>
    /// The value is stored only. It reaches the Animator the next time UpdateAnimatorSpeed runs for
    /// that state, usually on the next change into it. Storing anything other than 1 under All
    /// makes that value win for every state.
    /// </summary>
    public void SetAnimatorStateSpeed(AnimatorState animatorState, float speed, bool rightNow = true)
    {
        if (animationSpeeds.ContainsKey(animatorState))
        {
            animationSpeeds[animatorState] = speed;
        }
        else
        {
            animationSpeeds.Add(animatorState, speed);
        }
    }

    /// <summary>
    /// Values are written to Animator integer parameters and must match the controller's transition
    /// conditions. Most modes are multiples of 1000 with their sub-states just above. None and All
    /// are never written as states, though Update writes -1 to baseState once a mode's entry state
    /// is reached.
    /// </summary>
    public enum AnimatorState
    {
        None = -2,//空状态
        All = -1,//修改所有动作的速度
        RunMode = 0,
        Walk = 1,
        Jump = 2,
        Roll = 3,
        Left = 4,
        Right = 5,
        Fall = 7,
        HitLeft = 8,
        HitRight = 9,
        Bigger = 1013,
        SayHello = 1014,
        RunHas = 1015,
        Skill = 1016,
        SliderMode = 2000,
        SliderStart = 2001,
        Sliding = 2002,
        SliderEnd = 2003,
        SuperManMode = 3000,
        SuperMan = 3001,
        SuperManLeft = 3002,
        SuperManRight = 3003,
        FailMode = 4000,
        Failed1 = 4001,
        Failed2 = 4002,
        Failed3 = 4003,
        ShowMode = 5000,
        Stand = 5001,
        MoveLeft = 5002,
        MoveRight = 5003,
        Show1 = 5004,
        Show2 = 5005,
        Show3 = 5006,
        RopeMode = 6000,
        Rope = 6001,
        Kick = 6002,
        RopeLeft = 6003,
        RopeRight = 6004,
        SkidMode = 7000,
        SkidRun = 7001,
        SkidLeft = 7002,
        SkidRight = 7003,
        SkidJump = 7004,
        SkidRoll = 7005,
        PoseMode = 8001,
        ShowPose = 8002,
        FloatMode = 9000,
        FloatSit = 9001,
        FloatDown = 9002,
        RideMode = 10000,
        RideRun = 10001,
        RideJump = 10002,
        RideRoll = 10003,
        CaoMode = 11000,
        CaoSit = 11001
    }

    /// <summary>
    /// Speed to restore when SetPause(false) is called; starts at normal speed.
    /// </summary>
    float lastAnimatorSpeed = 1;

    /// <summary>
    /// If All is not 1, it is used for every state. Otherwise the state's own entry is used when
    /// present, and 1 when it is absent. For example, All 1 with Walk 1.5 gives 1.5, while All 0.5
    /// with Walk 1.5 gives 0.5. Throws KeyNotFoundException if Init never added All.
    /// </summary>
    protected virtual void UpdateAnimatorSpeed(AnimatorState animatorState)
    {
        animationSpeed = animationSpeeds[AnimatorState.All];
        if (animationSpeed == 1)
        {
            // With no entry, animationSpeed keeps the 1 read from All.
            if (animationSpeeds.ContainsKey(animatorState))
                animationSpeed = animationSpeeds[animatorState];

            if (isPause)
            {
                lastAnimatorSpeed = animationSpeed;
            }
            else
            {
                _animatorObj.speed = animationSpeed;
            }
        }
        else
        {
            if (isPause)
            {
                lastAnimatorSpeed = animationSpeed;
            }
            else
            {
                _animatorObj.speed = animationSpeed;
            }
        }
    }

    float time;

    /// <summary>
    /// Polls layer 0 each frame. When a mode's entry state is current it writes -1 to baseState and
    /// sets the first sub-state. When a one-shot clip reaches normalizedTime 1 or more, which means
    /// at least one full pass, it returns to the mode's loop state. It also reports finished skill
    /// and fail clips to KIGameMode.
    /// </summary>
    protected virtual void Update()
    {
        if (_animatorObj == null) return;
        animatorStateInfo = _animatorObj.GetCurrentAnimatorStateInfo(0);
        switch (animationMode)
        {
            case AnimatorState.RunMode:
                // At the RunMode entry state, a queued Skill is replayed through PlayAnimation;
                // otherwise Walk is set. baseState is cleared either way.
                if (animatorStateInfo.nameHash == RUN_MODE)
                {
                    if (targetAnimationState != AnimatorState.None)
                    {
                        PlayAnimation(targetAnimationState);
                    }
                    else
                    {
                        curAnimationState = AnimatorState.Walk;
                        _animatorObj.SetInteger(runState, (int)curAnimationState);
                    }
                    _animatorObj.SetInteger(baseState, -1);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                else
                {
                    if (animatorStateInfo.normalizedTime >= 1)
                    {
                        if (animatorStateInfo.nameHash == LEFT ||
                                animatorStateInfo.nameHash == RIGHT ||
                                animatorStateInfo.nameHash == HIT_LEFT ||
                                animatorStateInfo.nameHash == HIT_RIGHT ||
                                animatorStateInfo.nameHash == SAY_HELLO ||
                                animatorStateInfo.nameHash == SKILL)
                        {
                            if (animatorStateInfo.nameHash == SKILL)
                            {
                                // With skillType 0, "Player_03" reports "revive". The Skill branch
                                // doesn't move back to Walk, so the report repeats each frame
                                // while the finished Skill clip stays current.
                                if (_animatorObj.GetFloat(skillType) == 0)
                                {
                                    if (playerName == "Player_03")
                                    {
                                        KIGameMode.Instance.OnPlayerAnimationComplete("revive");
                                    }
                                }
                            }
                            else
                            {
                                // Finished one-shots other than Skill return to Walk unless Roll
                                // was requested in the meantime. If pauseAnimChange is true, the
                                // whole rest of this frame's Update is skipped.
                                if (curAnimationState != AnimatorState.Roll)
                                {
                                    if (kPlayer != null && kPlayer.pauseAnimChange()) return;
                                    curAnimationState = AnimatorState.Walk;
                                    _animatorObj.SetInteger(runState, (int)curAnimationState);
                                    UpdateAnimatorSpeed(curAnimationState);
                                }
                            }
                        }
                    }
                    if (animatorStateInfo.normalizedTime >= 1)
                    {
                        // A finished Jump turns into Fall. If Roll was requested meanwhile,
                        // runState is sent again as Roll instead.
                        if (animatorStateInfo.nameHash == JUMP)
                        {
                            if (kPlayer != null && kPlayer.pauseAnimChange()) return;
                            if (curAnimationState != AnimatorState.Roll)
                            {
                                curAnimationState = AnimatorState.Fall;
                            }
                            _animatorObj.SetInteger(runState, (int)curAnimationState);
                            UpdateAnimatorSpeed(curAnimationState);
                        }
                    }
                }
                break;
            case AnimatorState.SliderMode:
                // Slider chain: SliderMode entry goes to SliderStart, SliderStart to Sliding, and
                // SliderEnd writes RunMode's value 0 to sliderState. None of these wait for a clip
                // to finish.
                if (animatorStateInfo.nameHash == SLIDER_END)
                {
                    curAnimationState = AnimatorState.RunMode;
                    _animatorObj.SetInteger(sliderState, (int)curAnimationState);
                }
                else if (animatorStateInfo.nameHash == SLIDER_START)
                {
                    curAnimationState = AnimatorState.Sliding;
                    _animatorObj.SetInteger(sliderState, (int)curAnimationState);
                }
                else if (animatorStateInfo.nameHash == SLIDER_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.SliderStart;
                    _animatorObj.SetInteger(sliderState, (int)curAnimationState);
                }
                break;
            case AnimatorState.SuperManMode:
                // At the SuperMan entry state the first sub-state is set; the other SuperMan
                // sub-states change only through PlayAnimation.
                if (animatorStateInfo.nameHash == SUPER_MAN_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.SuperMan;
                    _animatorObj.SetInteger(superManState, (int)curAnimationState);
                }
                break;
            case AnimatorState.FailMode:
                // Sends the stored _failState but records Failed1. If Failed3 was requested, the
                // Animator gets 4003 while curAnimationState says Failed1.
                if (animatorStateInfo.nameHash == FAIL_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.Failed1;
                    _animatorObj.SetInteger(failState, _failState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                else if (animatorStateInfo.normalizedTime >= 1)
                {
                    if (animatorStateInfo.nameHash == FAILED1 ||
                            animatorStateInfo.nameHash == FAILED2 ||
                            animatorStateInfo.nameHash == FAILED3)
                    {
                        // Sent on every frame while the finished fail clip stays current, and only
                        // when a game mode instance exists.
                        if (KIGameMode.Instance != null)
                        {
                            KIGameMode.Instance.OnPlayerAnimationComplete("failed");
                        }
                    }
                }
                break;
            case AnimatorState.ShowMode:
                // Idle cycle: Stand and a random show alternate, with each switch waiting until
                // the current clip has finished and at least one second has passed.
                if (animatorStateInfo.nameHash == SHOW_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.Stand;
                    _animatorObj.SetInteger(showState, (int)curAnimationState);
                }
                else if (animatorStateInfo.normalizedTime >= 1)
                {
                    if (animatorStateInfo.nameHash == STAMD ||
                        animatorStateInfo.nameHash == SHOW1 ||
                        animatorStateInfo.nameHash == SHOW2 ||
                        animatorStateInfo.nameHash == SHOW3)
                    {
                        time = Time.time;
                        // Less than a second since the last switch, e.g. 0.4 s, returns and tries
                        // again next frame.
                        if (time - timestamp < 1) return;
                        if (curAnimationState == AnimatorState.Stand)
                        {
                            // Random.Range(1, 90) gives 1 to 89: 61 to 89 (29 values) picks Show1,
                            // 31 to 60 (30) picks Show2, and 1 to 30 (30) picks Show3.
                            random = Random.Range(1, 90);
                            if (random > 60)
                            {
                                curAnimationState = AnimatorState.Show1;
                            }
                            else if (random > 30)
                            {
                                curAnimationState = AnimatorState.Show2;
                            }
                            else
                            {
                                curAnimationState = AnimatorState.Show3;
                            }
                        }
                        else
                        {
                            curAnimationState = AnimatorState.Stand;
                        }
                        timestamp = time;
                        _animatorObj.SetInteger(showState, (int)curAnimationState);
                    }
                    else if (animatorStateInfo.nameHash == MOVE_LEFT ||
                            animatorStateInfo.nameHash == MOVE_RIGHT)
                    {
                        // MoveLeft and MoveRight return to Stand as soon as they finish, without
                        // the one-second wait.
                        curAnimationState = AnimatorState.Stand;
                        _animatorObj.SetInteger(showState, (int)curAnimationState);
                    }
                }
                break;
            case AnimatorState.RopeMode:
                // Kick, RopeLeft and RopeRight all return to Rope when finished.
                if (animatorStateInfo.nameHash == ROPE_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.Rope;
                    _animatorObj.SetInteger(ropeState, (int)curAnimationState);
                }
                else if (animatorStateInfo.normalizedTime >= 1)
                {
                    if (animatorStateInfo.nameHash == KICK ||
                        animatorStateInfo.nameHash == ROPE_LEFT ||
                        animatorStateInfo.nameHash == ROPE_RIGHT)
                    {
                        curAnimationState = AnimatorState.Rope;
                        _animatorObj.SetInteger(ropeState, (int)curAnimationState);
                    }
                }
                break;

            case AnimatorState.SkidMode:
                // SkidJump, SkidLeft and SkidRight return to SkidRun when finished, unless
                // SkidRoll is current. The check uses the clip hash, so it still works though a
                // skid jump is recorded as Jump.
                if (animatorStateInfo.nameHash == SKID_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.SkidRun;
                    _animatorObj.SetInteger(skidState, (int)curAnimationState);
                }
                else if (animatorStateInfo.normalizedTime >= 1)
                {
                    if (
                        animatorStateInfo.nameHash == SKID_JUMP ||
                        animatorStateInfo.nameHash == SKID_LEFT ||
                        animatorStateInfo.nameHash == SKID_RIGHT)
                    {
                        if (curAnimationState != AnimatorState.SkidRoll)
                        {
                            curAnimationState = AnimatorState.SkidRun;
                            _animatorObj.SetInteger(skidState, (int)curAnimationState);
                        }
                    }

                }
                break;
            case AnimatorState.PoseMode:
                // Pose has no sub-state; only baseState is cleared.
                if (animatorStateInfo.nameHash == POSE_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                }
                break;
            case AnimatorState.FloatMode:
                // Float, Cao and Ride each set their first sub-state and speed at their entry
                // state. After that they change only through PlayAnimation.
                if (animatorStateInfo.nameHash == FLOAT_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.FloatSit;
                    _animatorObj.SetInteger(floatState, (int)curAnimationState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                break;
            case AnimatorState.CaoMode:
                if (animatorStateInfo.nameHash == CAO_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.CaoSit;
                    _animatorObj.SetInteger(caoState, (int)curAnimationState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                break;
            case AnimatorState.RideMode:
                if (animatorStateInfo.nameHash == RIDE_MODE)
                {
                    _animatorObj.SetInteger(baseState, -1);
                    curAnimationState = AnimatorState.RideRun;
                    _animatorObj.SetInteger(rideState, (int)curAnimationState);
                    UpdateAnimatorSpeed(curAnimationState);
                }
                break;
        }
    }
    #endregion
}
