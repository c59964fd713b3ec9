/*
 * Drives a track obstacle through its pooled life: OnEnable resets hit, motion and near-miss state
 * and restarts the idle clip, and FixedUpdate does the per-step work. Each physics step, the
 * obstacle may replace itself with a guitar or snowball obstacle, or turn into a coin, when
 * matching player or pet skills are active and the player is close. It also scores a near miss
 * when the player leaves nearMissDistance without a hit, starts moving with animation and sound
 * once the player comes within distanceToMoveFromCharacter, and animates a fly-away after Flyaway
 * is called. Collisions go through OnTriggerEnter, which raises the static events or applies OnHit
 * or OnBulletHit, and Despawn pools or destroys the object according to onHitBeHaviour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Holoville.HOTween;

public class KItemObstacle : KItem
{
    /// <summary>
    /// Shared by every obstacle: when false, obstacles still animate and play sounds as the player
    /// approaches, but they do not advance.
    /// </summary>
    public static bool isMoveAble;

    public enum ObstacleType
    {
        Normal, RollToAvoid, Dead, CarHit, CanNotHitAway, Camera, Dead_Unlimited, Dead_Hole, Dead_Wall, Dead_MovingCar, iceGuitar,SnowBall
    }

    /// <summary>
    /// Raised for a trigger from anything without KMovingForward; the collider is then disabled
    /// until OnEnable or the multipleTrigger timer turns it back on.
    /// </summary>
    public static event Action<KItemObstacle> HitEvent;
    public static event Action<KItemObstacle> nearMissEvent;
    /// <summary>
    /// Raised when a KMovingForward object of a non-bullet type hits this obstacle.
    /// </summary>
    public static event Action<KItemObstacle> HitObstacleByItemEvent;

    //define different type of obstacle

    public float animationSpeed = 1.0f;

    public bool hitAway;

    public bool hitAwayWhinRoll;

    /// <summary>
    /// When set, OnHit, OnBulletHit and Flyaway do nothing, and the guitar, snowball and coin
    /// skills never replace this obstacle.
    /// </summary>
    public bool canNotBeChange;

    public bool randomAnimStartTime = true;

    public bool canBeDestroy;

    /// <summary>
    /// Player distance at which the obstacle starts moving forward at velocity.
    /// </summary>
    public float distanceToMoveFromCharacter;

    public float velocity;

    /// <summary>
    /// With needToStop set, the obstacle stops once it has travelled initialOffset from
    /// _originalPosition.
    /// </summary>
    public bool needToStop;

    /// <summary>
    /// On the first physics step the obstacle is shifted back by this much along its forward axis;
    /// a needToStop obstacle that then moves straight forward halts where it was placed.
    /// </summary>
    public float initialOffset;

    /// <summary>
    /// Local-space offset at which hitFxPrefab appears, converted to world space with
    /// TransformPoint.
    /// </summary>
    public Vector3 hitPostion;

    public GameObject hitFxPrefab;
    public GameObject smashFxPrefab;

    public KFx movingSoundFx;
    /// <summary>
    /// 0 plays the moving sound every time movement starts, -1 plays it with a one-in-six chance,
    /// and any other value is a minimum gap in seconds between plays of that sound across all
    /// obstacles.
    /// </summary>
    public float repeatDelay;

    public KFx breakSoundFx;

    public KItemObstacle.ObstacleType obstacleType;

    public KItem.handleBehaviour onHitBeHaviour = KItem.handleBehaviour.Despawn;

    public KFx flyAwaySoundFx;
    public float flyAwayDeltaSpeed;

    /// <summary>
    /// Starting HP, copied into _HP_Obstacle on each enable; each bullet removes 50, so the default
    /// of 100 takes two bullets.
    /// </summary>
    public int HP_Obstacle = 100;

    private int _HP_Obstacle;

    public string animName = "move";

    /// <summary>
    /// Near-miss radius. Awake adds the skill handler's bonus once per object, so reusing a pooled
    /// object does not stack it.
    /// </summary>
    public float nearMissDistance;
    public float nearMissScore;

    /// <summary>
    /// When set, the collider is re-enabled about once a second, so an obstacle that disabled it
    /// can trigger again.
    /// </summary>
    public bool multipleTrigger;


    /// <summary>
    /// Last player distance seen inside nearMissDistance while not rolling; a non-zero value marks
    /// a near-miss candidate, and it is zeroed on a hit or after scoring.
    /// </summary>
    private float _lastDistance;

    // temp variable
    protected Collider _collider;
    protected Transform _transform;

    /// <summary>
    /// Position after the initialOffset shift; needToStop measures travel from here.
    /// </summary>
    private Vector3 _originalPosition;

    private Quaternion _originalRotation;

    private bool _firstUpdateFinished;

    private bool _movingHasStated;

    private bool _isHited;

    /// <summary>
    /// Instance of movingSoundFx created under this obstacle on first use and only reactivated
    /// after that; OnEnable hides it.
    /// </summary>
    private KFx _movingSoundFx;

    /// <summary>
    /// Accumulates physics time for the once-a-second collider re-enable.
    /// </summary>
    private float _timer;

    private bool _needFlyAwayByHit;

    private bool _flyAwayStart;

    private float _playerSpeed;

    private Vector3 _flyDeltaDirection;

    /// <summary>
    /// Last play time for each moving-sound name, shared by all obstacles, so the throttle applies
    /// across the whole track.
    /// </summary>
    private static Dictionary<string, float> timestamp = new Dictionary<string, float>();
    private static Dictionary<string, int> cn;

    /// <summary>
    /// Coins from the obstacle-to-coin skill spawn 10 units above the obstacle.
    /// </summary>
    private Vector3 coinOffset = new Vector3(0f, 10.0f, 0f);

    /// <summary>
    /// Set to 0.3 at the start of each fly-away; while it is positive, the climb uses the plus
    /// term.
    /// </summary>
    private float _flyawayUpTime = 0.8f;

    // temp variable end

    //fly up test data
    private float _accelerationSpeed = 30f;
    /// <summary>
    /// Vertical speed and its per-step adjustment in the fly-away arc.
    /// </summary>
    private float _ySpeed = 10f;

    protected virtual void Awake()
    {
        _collider = collider;
        _transform = transform;

        if (KFuncSkillDataHandler.Instance != null)
        {
            nearMissDistance += KFuncSkillDataHandler.Instance.distanceIncreaseForNearMiss;
        }
    }

    /// <summary>
    /// Resets per-life state, because pooled obstacles are re-enabled rather than recreated; the
    /// collider and HP are restored here as well.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (_collider != null)
        {
            _collider.enabled = true;
        }
        _firstUpdateFinished = false;
        _needFlyAwayByHit = false;
        _movingHasStated = false;
        _lastDistance = 0f;
        _isHited = false;
        if (_movingSoundFx != null)
        {
            _movingSoundFx.gameObject.SetActive(false);
        }

        Animation animation = GetComponentInChildren<Animation>();

        if (animation != null && animation.GetClip(animName))
        {
            AnimationState state = animation[animName];
            animation.Play(animName);
            // Setting time after Play restarts the clip from its beginning even if it was already
            // playing.
            state.time = 0f;
        }

        _HP_Obstacle = HP_Obstacle;
    }

    protected virtual void OnDisable()
    {

    }

    protected virtual void Update()
    {
    }

    protected virtual void FixedUpdate()
    {
        //double trigger fix start
        _timer += Time.deltaTime;
        // With a 0.02 s physics step, this fires every 50 steps.
        if (_timer >= 1f)
        {
            _timer = 0f;
            if (multipleTrigger)
            {
                _collider.enabled = true;
            }
        }
        //double trigger fix end

        if (!_firstUpdateFinished)
        {
            _firstUpdateFinished = true;

            transform.Translate(transform.forward * -initialOffset, Space.World);


            _originalPosition = transform.position;

            _originalRotation = transform.rotation;
        }

        if (KPlayer.Instance)
        {
            KPlayer player = KPlayer.Instance;

            Vector3 playerDistance = player.PlayerPosition;


            playerDistance -= transform.position;


            // Guitar skill: applies only while the pet's snowball skill is off, and it excludes
            // iceGuitar, SnowBall and Dead_Hole, so a replacement is never replaced again.
            if (player.playerName.Equals("Player_11") && player.isGuitar)
            {
                if (!KPet.Instance || !KPet.Instance.isSnowBallSkill)
                {
                    KCharacterPropertyItem playerProperty = KPurchasingItemManager.Instance.GetPurchasingItemByName(player.playerName) as KCharacterPropertyItem;
                    if (playerProperty != null && !canNotBeChange)
                    {
                        KSkillFreezeObstacle playerSkill = playerProperty.skills[0] as KSkillFreezeObstacle;
                        if (playerDistance.magnitude <= playerSkill.distanceToEffect &&
                            obstacleType != ObstacleType.SnowBall &&
                            obstacleType != ObstacleType.iceGuitar &&
                            obstacleType != ObstacleType.Dead_Hole)
                        {
                            GameObject guitar = KGameTheme.GetPrefabByName("guitar");
                            if (guitar != null)
                            {
                                if (smashFxPrefab != null)
                                {
                                    // The smash effect is skipped while the player is in flash or
                                    // speed-up.
                                    if (!KPlayer.Instance.isFlash && !KPlayer.Instance.isSpeedUp)
                                        KSpawnPool.Spawn(smashFxPrefab, _transform.position, _transform.rotation);
                                }
                                // The replacement takes this obstacle's parent, local position and
                                // scale and is marked iceGuitar; this object is then hidden and
                                // despawned, and the step ends.
                                GameObject guitarGo = KSpawnPool.Spawn(guitar);
                                guitarGo.transform.parent = transform.parent;
                                guitarGo.transform.localPosition = transform.localPosition;
                                guitarGo.transform.localScale = transform.localScale;
                                KItemObstacle item = guitarGo.GetComponent<KItemObstacle>();
                                if (item != null)
                                {
                                    item.obstacleType = ObstacleType.iceGuitar;
                                }
                                gameObject.SetActive(false);
                                Despawn();
                                return;
                            }
                        }
                    }
                }
            }


            if (KPet.Instance)
            {
                if (KPet.Instance.isSnowBallSkill && !canNotBeChange)
                {
                    if (KPurchasingItemManager.Instance != null)
                    {
                        KPetPropertyItem petProperty = KPurchasingItemManager.Instance.GetPurchasingItemByName("Pet_15") as KPetPropertyItem;
                        if (petProperty != null)
                        {
                            KSkillChangeSnowBall petSkill = petProperty.skills[0] as KSkillChangeSnowBall;
                            // Fallback radius of 50 when the pet's first skill is not a
                            // KSkillChangeSnowBall.
                            float distance = 50f;
                            if (petSkill != null)
                            {
                                distance = petSkill.distanceToEffect;
                            }
                            if (playerDistance.magnitude <= distance && obstacleType != ObstacleType.iceGuitar && obstacleType != ObstacleType.SnowBall && obstacleType != ObstacleType.Dead_Hole)
                            {
                                GameObject snowBall = KGameTheme.GetPrefabByName("snowBall");
                                if (snowBall != null)
                                {
                                    if (smashFxPrefab != null)
                                    {
                                        if (!KPlayer.Instance.isFlash && !KPlayer.Instance.isSpeedUp)
                                            KSpawnPool.Spawn(smashFxPrefab, _transform.position, _transform.rotation);
                                    }
                                    GameObject snowBallGo = KSpawnPool.Spawn(snowBall);
                                    snowBallGo.transform.parent = transform.parent;
                                    snowBallGo.transform.localPosition = transform.localPosition;
                                    snowBallGo.transform.localScale = transform.localScale;
                                    KItemObstacle item = snowBallGo.GetComponent<KItemObstacle>();
                                    if (item != null)
                                    {
                                        item.obstacleType = ObstacleType.SnowBall;
                                    }
                                    // Unlike the guitar path there is no return here, so the rest
                                    // of this step still runs on the now inactive object.
                                    gameObject.SetActive(false);
                                    Despawn();
                                }
                            }
                        }
                    }
                }

                else if (KPet.Instance.isObs2CoinSkill && !canNotBeChange)
                {
                  
                  
                    // Fixed radius of 50 units. The coin spawns at coinOffset above the obstacle,
                    // and OnHit then smashes and despawns the obstacle.
                    if (playerDistance.magnitude <= 50f &&
                                obstacleType != ObstacleType.iceGuitar &&
                                obstacleType != ObstacleType.SnowBall &&
                                obstacleType != ObstacleType.Dead_Hole)
                    {
                        Debug.Log(KPet.Instance.skillShootPrefab);
                        GameObject pickcoin = KSpawnPool.Spawn(KPet.Instance.skillShootPrefab, transform.position + coinOffset, Quaternion.identity);
                        OnHit();

                    }
                }
            }

            // Near-miss example: with nearMissDistance 5, the player at 3 records 3. On the next
            // step at 6, with no hit and no flash, nearMissEvent fires, nearMissScore and one
            // nearMissKey count are added, and the record is cleared, so it scores only once.
            // Distances seen while rolling are not recorded.
            if (playerDistance.magnitude <= nearMissDistance)
            {
                if (!player.isRooling)
                {
                    _lastDistance = playerDistance.magnitude;
                }
            }
            else
            {
                if (!KPlayer.Instance.isFlash && _lastDistance > 0f && _lastDistance <= nearMissDistance && !_isHited)
                {
                    _lastDistance = 0f;
                    if (nearMissEvent != null)
                    {
                        nearMissEvent(this);
                    }
                    ((KTestLevelUIController)KNGUIController.Instance).PlayCameraFx("nearMissFx");
                    KGameManager.Instance.AddScore(nearMissScore);
                    KGameManager.Instance.AddObjectNum(KGameManager.nearMissKey, 1);
                    KGameSource.Instance.PlayVoice(KPlayer.Instance.playerName, "luck", true);
                }
            }



            Vector3 transformDis = transform.position - _originalPosition;

            float disMagnitude = transformDis.magnitude;
            // Stop branch: plays stop once, guarded by _movingHasStated, and, if breakSoundFx is
            // set, spawns it along with a screen shake for fallenStone. If initialOffset is 0,
            // this branch holds from the first step, so such an obstacle never starts moving.
            if (needToStop && disMagnitude >= initialOffset)
            {
                Animation animation = GetComponentInChildren<Animation>();
                if (animation != null && _movingHasStated)
                {
                    _movingHasStated = false;
                    if (animation.GetClip("stop"))
                    {
                        animation.Play("stop");
                    }

                    if (breakSoundFx)
                    {
                        switch (itemName)
                        {
                            case "fallenStone":
                                KGameCamera.Instance.PlayAnim("FootShakeScreen");
                                break;
                        }
                        KSpawnPool.Spawn(breakSoundFx, _transform.position, _transform.rotation);
                    }
                }
            }
            else if (playerDistance.magnitude <= distanceToMoveFromCharacter && !_needFlyAwayByHit)
            {
                // Setup runs once per approach (clip speeds, moving sound and the move clip),
                // while the position advance below runs every step.
                if (!_movingHasStated)
                {
                    _movingHasStated = true;

                    Animation animation = GetComponentInChildren<Animation>();
                    // Without an Animation component, or with zero velocity, no clip or sound is
                    // started, though the position advance below still runs.
                    if (animation != null && velocity > 0)
                    {
                        foreach (AnimationState state in animation)
                        {
                            state.speed = animationSpeed;
                        }

                        if (movingSoundFx != null)
                        {
                            if (repeatDelay == 0f)
                            {
                                if (_movingSoundFx == null)
                                {
                                    _movingSoundFx = TransformUtils.Instantiate<KFx>(movingSoundFx, transform);
                                }
                                else
                                {
                                    _movingSoundFx.gameObject.SetActive(true);
                                }
                            }
                            else if (repeatDelay == -1f)
                            {
                                // Range(0, 6) on ints yields 0 to 5, so this is a one-in-six
                                // chance.
                                if (UnityEngine.Random.Range(0, 6) == 1)
                                {
                                    if (_movingSoundFx == null)
                                    {
                                        _movingSoundFx = TransformUtils.Instantiate<KFx>(movingSoundFx, transform);
                                    }
                                    else
                                    {
                                        _movingSoundFx.gameObject.SetActive(true);
                                    }
                                }
                            }
                            else
                            {
                                if (movingSoundFx != null)
                                {
                                    bool arrived = false;
                                    // Example: repeatDelay 2 with the last play at 10 s; at 11.5 s
                                    // nothing plays, and at 12.5 s it plays and the time is
                                    // updated. The first play of a name always succeeds.
                                    if (timestamp.ContainsKey(movingSoundFx.name))
                                    {
                                        float lastTime = timestamp[movingSoundFx.name];
                                        if (Time.time - lastTime > repeatDelay)
                                        {
                                            timestamp[movingSoundFx.name] = Time.time;
                                            arrived = true;
                                        }
                                    }
                                    else
                                    {
                                        arrived = true;
                                        timestamp.Add(movingSoundFx.name, Time.time);
                                    }
                                    if (arrived)
                                    {
                                        if (_movingSoundFx == null)
                                        {
                                            _movingSoundFx = TransformUtils.Instantiate<KFx>(movingSoundFx, transform);
                                        }
                                        else
                                        {
                                            _movingSoundFx.gameObject.SetActive(true);
                                        }
                                    }
                                }
                            }
                        }

                        if (animation.GetClip(animName))
                        {
                            animation.Play(animName);
                            AnimationState state = animation[animName];
                            if (randomAnimStartTime)
                            {
                                // Starts at a random point between 10% and 100% of the clip
                                // length, so identical obstacles do not animate in step.
                                state.time = state.length * UnityEngine.Random.Range(0.1f, 1f);
                            }
                            else
                            {
                                state.time = 0f;
                            }
                        }
                    }
                }

                if (isMoveAble)
                {
                    transform.position += transform.forward * velocity * Time.deltaTime;
                }
            }
        }

        // Fly-away, started by Flyaway: the obstacle spins at 800 degrees per second, moves along
        // _flyDeltaDirection at twice the player speed, and rises. With a 0.02 s step, y grows by
        // (10 + 0.6) × 0.02 = 0.212 while _flyawayUpTime is positive and by 0.188 afterwards, so
        // it keeps climbing until it is 300 units from the player and is despawned.
        if (_needFlyAwayByHit)
        {
            if (_flyAwayStart)
            {
                _flyAwayStart = false;
                _flyawayUpTime = 0.3f;
                if (!KPlayer.Instance.isFlash && flyAwaySoundFx)
                {
                    KSpawnPool.Spawn(flyAwaySoundFx, _transform.position, _transform.rotation);
                }
            }
            _transform.rotation = _transform.rotation * Quaternion.AngleAxis(800 * Time.deltaTime, new Vector3(1, 0.2f, 0));
            _flyawayUpTime -= Time.deltaTime;
            transform.position += _flyDeltaDirection * _playerSpeed * 2f * Time.deltaTime;
            Vector3 pos = transform.position;

            if (_flyawayUpTime > 0)
            {
                pos.y += (_ySpeed + _accelerationSpeed * Time.deltaTime) * Time.deltaTime;
            }
            else
            {
                pos.y += (_ySpeed - _accelerationSpeed * Time.deltaTime) * Time.deltaTime;
            }
            transform.position = pos;


            Vector3 dis = KPlayer.Instance.PlayerPosition - transform.position;
            if (dis.magnitude >= 300)
            {
                _needFlyAwayByHit = false;
                Despawn();
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Marked as hit before the collider check, so even a trigger that is otherwise ignored
        // cancels a pending near miss.
        _isHited = true;

        if (_collider && _collider.enabled)
        {
            KMovingForward speedUp = col.GetComponent<KMovingForward>();
            if (speedUp != null)
            {


                // The collider is disabled here only when HitObstacleByItemEvent has listeners.
                if (HitObstacleByItemEvent != null && speedUp.theType != KMovingForward.effectType.bulletEffect)
                {
                    HitObstacleByItemEvent(this);
                    _lastDistance = 0f;
                    _collider.enabled = false;
                }

                // For bullets, the bullet's own handler runs and then this obstacle loses HP;
                // default-effect items smash it at once; other effect types only raise the event.
                if (speedUp.theType == KMovingForward.effectType.bulletEffect)
                {
                    speedUp.bulletHit();
                    OnBulletHit();
                }
                else if (speedUp.theType == KMovingForward.effectType.defaultEffect)
                {
                    OnHit();
                }

            }
            else
            {
                if (HitEvent != null)
                {
                    HitEvent(this);
                }
                _lastDistance = 0f;
                _collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Any onHitBeHaviour other than Despawn or Destroy leaves the object in place.
    /// </summary>
    public void Despawn()
    {
        if (onHitBeHaviour == KItem.handleBehaviour.Despawn)
        {
            KSpawnPool.Despawn(gameObject);
        }
        else if (onHitBeHaviour == KItem.handleBehaviour.Destroy)
        {
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// The smash effect takes precedence, hitFxPrefab is used only when there is none, and both
    /// paths despawn.
    /// </summary>
    public virtual void OnHit()
    {
        if (canNotBeChange) return;

        if (smashFxPrefab)
        {
            KSpawnPool.Spawn(smashFxPrefab, _transform.position, _transform.rotation);
            Despawn();
        }
        else
        {
            if (hitFxPrefab)
            {
                KSpawnPool.Spawn(hitFxPrefab, _transform.TransformPoint(hitPostion), _transform.rotation);
            }
            Despawn();
        }
    }

    public virtual void OnBulletHit()
    {
        if (canNotBeChange) return;
        _HP_Obstacle -= 50;
        if (_HP_Obstacle <= 0)
        {
            OnHit();
        }
    }

    /// <summary>
    /// Starts the fly-away that FixedUpdate animates, and the set flag also blocks forward
    /// movement. The direction is the player's forward plus up to half its right vector either way,
    /// normalised, so it leans at most about 27 degrees to the side; one hitAwayKey count is added.
    /// </summary>
    public void Flyaway(float playerSpeed)
    {
        if (canNotBeChange) return;

        _needFlyAwayByHit = true;
        _playerSpeed = playerSpeed;
        _flyAwayStart = true;
        _flyDeltaDirection = KPlayer.Instance._transform.right * UnityEngine.Random.Range(-0.5f, 0.5f);
        _flyDeltaDirection = KPlayer.Instance._transform.forward + _flyDeltaDirection;
        _flyDeltaDirection.Normalize();
        KGameManager.Instance.AddObjectNum(KGameManager.hitAwayKey, 1);
    }

    public void ResponseToTouch()
    {

    }
}
