/*
 * Drives a boss that runs ahead of the player. After a start delay it plays an intro clip and
 * enables movement and attacks, and each frame it sets its speed from the squared distance to the
 * player. In its normal state a timer, or a tap on the boss, spawns a weighted-random group of
 * small chickens, and taps are limited by a budget that refills over time. Once life drops to half
 * it switches to rage and drops bursts of eggs, and eggs sent back call HitBoss. That lowers life
 * and starts a win game-over at zero. animState records which one-shot clip should fall back to
 * "run".
 */
using UnityEngine;
using Holoville.HOTween;

public class KBossBigChicken : KIBoss
{
    /// <summary>
    /// pauseAttack gates the timers, taps, hits and speed tracking, while pauseMove gates only
    /// forward translation. Both stay true until the start delay ends.
    /// </summary>
    public bool pauseAttack = true;
    public bool pauseMove = true;
    public GameObject eggPrefab;

    /// <summary>
    /// Numerator of the speed ratio in Update, which divides it by a squared distance. After the
    /// win clip it becomes 9999999, so the boss pulls far ahead.
    /// </summary>
    public float maxDis = 100;
    private Animation anim;
    /// <summary>
    /// Assigned in Start, and used by eggs to report hits.
    /// </summary>
    public static KBossBigChicken Instance;

    public float autoDelay = 3;
    private float _autoDelay;
    public float attackDelay = 5;
    private float _attackDelay;
    /// <summary>
    /// Becomes true on the first expiry of the auto timer and false on entering rage. Taps are
    /// ignored while it is false.
    /// </summary>
    private bool isClickAble;

    public bool isNotStarted = true;
    public float delayToGo = 2;
    public float speed = 30;
    /// <summary>
    /// Amount added to speed each frame while speed is below the target.
    /// </summary>
    private float aSpeed = 0.5f;
    private float targetSpeed;

    private float _life;
    private float _lifePer;
    /// <summary>
    /// Remaining tap budget. It starts at maxTapCount, each accepted tap spends one, and one is
    /// regained every tapIncreaseIntever seconds up to the maximum.
    /// </summary>
    private float _clickCount;
    private float _tapIncreaseIntever;
    private Transform _transform;
    private Vector3 dis = new Vector3();

    private KLevelChicken.chickenData smallChicken;
    private KLevelChicken kLevelChicken;
    /// <summary>
    /// Loop indices and scratch values are kept as fields and reused, and i is shared by Start,
    /// FixedUpdate and GetASmallChiecken.
    /// </summary>
    private int i;
    private int count;
    /// <summary>
    /// Sum of all chicken weights, used as the upper bound of the weighted pick.
    /// </summary>
    private int randomMax;
    private int random;
    private int checkPgs;

    /// <summary>
    /// Number of eggs dropped so far in the current rage burst.
    /// </summary>
    private int eggCount;
    private float disFromPlayer;
    private RaycastHit raycaseHit;
    private Ray ray;
    private GameObject gameO;
    private int j;
    private KDropEgg kDropEgg;

    public Vector3 eggOffset = new Vector3(0, 3, -2);
    public Vector3 fxOffset = new Vector3(0, 7, -6);
    private Vector3 fxOffset2 = new Vector3(0, 2, -6);

    // 动画状态
    private int animState;// 1开头， 2结尾

    /// <summary>
    /// True until life reaches half, and it selects between spawning chickens and dropping eggs in
    /// FixedUpdate.
    /// </summary>
    private bool stateNormal = true;
    public GameObject fxClickYes;
    public GameObject fxHit;
    public GameObject fxRage;
    private GameObject _fxRage;
    public GameObject fxCry;

    private Transform head;

    public GameObject childs;
    private GameObject _childs;

    void Start()
    {
        _transform = transform;
        // Detaching from the parent means the boss no longer follows its former parent's
        // transform.
        _transform.parent = null;

        kLevelChicken = KLevelManager.Instance.loadLevel as KLevelChicken;

        KInputManager2.OnClickEvent += OnClick;

        count = kLevelChicken.chickenArr.Length;
        randomMax = 0;

        // Weights are summed once. For example, weights 3 and 1 give randomMax 4.
        for (i = 0; i < count; i++ )
        {
            smallChicken = kLevelChicken.chickenArr[i];
            randomMax += smallChicken.weight;
        }

        _autoDelay = autoDelay;
        _attackDelay = attackDelay;
        _life = kLevelChicken.bossHP;
        _clickCount = kLevelChicken.maxTapCount;
        _tapIncreaseIntever = kLevelChicken.tapIncreaseIntever;

        Instance = this;
        anim = GetComponentInChildren<Animation>();
        head = KUtils.GetChildByName(transform, "head");
        // test is appended to every guide-state key below.
        test = 0;
    }

    void OnDestroy()
    {
        KInputManager2.OnClickEvent -= OnClick;
    }

    void FixedUpdate()
    {
        // 开启游戏
        if (isNotStarted)
        {
            // Inside FixedUpdate, Time.deltaTime yields the fixed step, so these timers advance
            // once per physics step.
            delayToGo -= Time.deltaTime;
            if (delayToGo <= 0)
            {
                isNotStarted = false;
                anim.Play("fear");
                KGameSource.Instance.PlaySound("bossFear");
                animState = 1;
                pauseAttack = false;
                pauseMove = false;
                _transform.localRotation = new Quaternion();
                KGameBWidget.Instance.BossLife(kLevelChicken.bossHP, kLevelChicken.bossHP);

                // Obstacles are collected before childs is instantiated, so only the ones already
                // present receive OnHit.
                KItemObstacle[] kos = GetComponentsInChildren<KItemObstacle>();
                _childs = TransformUtils.Instantiate(childs, transform);
                KItemObstacle ko;
                i = kos.Length;
                while(i-- > 0)
                {
                    ko = kos[i];
                    ko.OnHit();
                }
            }
        }
        
        // States 1 and 2 (intro and hit clips) return to "run" when the clip ends. State 3 (the
        // win clip) also releases movement and sets a huge maxDis.
        switch (animState)
        {
            case 0:
                break;
            case 1:
            case 2:
                if (!anim.isPlaying)
                {
                    anim.Play("run");
                    animState = 0;
                }
                break;
            case 3:
                if (!anim.isPlaying)
                {
                    anim.Play("run");
                    animState = 0;
                    maxDis = 9999999;
                    pauseMove = false;
                }
                break;
        }

        // Until attacks start, only the animation fallback above runs.
        if (pauseAttack)
        {
            return;
        }

        if (stateNormal)
        {
            _autoDelay -= Time.deltaTime;
            if (_autoDelay <= 0)
            {
                _autoDelay = autoDelay;
                isClickAble = true;

                // On the first expiry for this key suffix, the boss guide and hand hint are shown
                // instead of spawning chickens, and later expiries spawn.
                if (KGameState.GetInt("chickenBossTip" + test) < 1)
                {
                    KGameState.SetInt("chickenBossTip" + test, 1);
                    KNGUIController.Instance.OpenGameGuide(tipBossChicken);
                    KGameTWidget.Instance.RefreshHandOnChicken(transform.position + eggOffset);
                }
                else
                {
                    SwapChicken();
                }
            }

            // The tap budget refills only in the normal state and never beyond maxTapCount.
            _tapIncreaseIntever -= Time.deltaTime;
            if(_tapIncreaseIntever <= 0)
            {
                _tapIncreaseIntever = kLevelChicken.tapIncreaseIntever;
                if(_clickCount<kLevelChicken.maxTapCount)
                {
                    _clickCount++;
                }
            }
        }
        else
        {
            // In rage, the boss drops eggs with eggCount 0 to 4, spaced 0.05 s apart. When
            // eggCount reaches 5 it resets the shared egg statics and waits attackDelay, for
            // example five eggs and then a pause of about 5 s.
            _attackDelay -= Time.deltaTime;
            if (_attackDelay <= 0)
            {
                if (eggCount > 4)
                {
                    KGameSource.Instance.PlaySound("bossEgg");
                    eggCount = 0;
                    KDropEgg.BOBCount = 0;
                    KDropEgg.isSlowTimeAble = true;
                    _attackDelay = attackDelay;
                }
                else
                {
                    _attackDelay = 0.05f;
                    DropEgg(eggCount);
                    eggCount++;
                }
            }
        }
    }

    public string tipWhiteChicken = "请输入引导文本";
    public string tipBlackChicken = "请输入引导文本";
    public string tipGoldChicken = "请输入引导文本";
    public string tipBossChicken = "请输入引导文本";

    void Update()
    {
        if (isNotStarted) return;

        if (!pauseMove)
        {
            // Movement runs even while attacks are paused, and it stops only through pauseMove.
            _transform.Translate(Vector3.forward * (speed * Time.deltaTime));
        }

        if (pauseAttack)
        {
            return;
        }

        dis = KPlayer.Instance._transform.position - _transform.position;
        disFromPlayer = dis.sqrMagnitude;

        // Target speed equals player speed times maxDis over squared distance. With player speed
        // 20 and maxDis 100, a distance of 10 (squared 100) gives 20, and a distance of 5 (squared
        // 25) gives 80.
        targetSpeed = KPlayer.Instance.kPlayerController.speed * (maxDis / disFromPlayer);
        if (speed < targetSpeed)
        {
            // Speed rises gradually by aSpeed per frame but drops to the target at once.
            speed += aSpeed;
        }
        else
        {
            speed = targetSpeed;
        }
    }

    void OnClick(Vector3 v3)
    {
        if (pauseAttack) return;
        // A tap spends budget whether or not it lands on the boss.
        if (isClickAble && _clickCount > 0)
        {
            _clickCount--;
            Debug.Log(_clickCount);
            ray = KGameCamera.Instance.CAMERA.ScreenPointToRay(v3);
            Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
            if (Physics.Raycast(ray.origin, ray.direction, out raycaseHit, 100, KGameManager.layerMaskClick.value))
            {
                // A hit on the boss restarts the auto timer and spawns chickens immediately. A hit
                // on another collider plays a miss sound, and a tap that hits nothing is silent.
                if (raycaseHit.collider.gameObject == gameObject)
                {
                    _autoDelay = autoDelay;
                    TransformUtils.Instantiate(fxClickYes, transform).transform.localPosition = fxOffset2;
                    SwapChicken();
                }
                else
                {
                    KGameSource.Instance.PlaySound("bossUnClick");
                }
            }
        }
    }

    public void HitBoss()
    {
        if (pauseAttack) return;
        // For example, with bossHP 100 and hitLossBoss 10, the fifth hit gives _lifePer 0.5, and
        // the rage branch runs only once because it clears stateNormal.
        _life -= kLevelChicken.hitLossBoss;
        _lifePer = _life / kLevelChicken.bossHP;
        if (stateNormal && _lifePer <= 0.5f)
        {
            stateNormal = false;
            isClickAble = false;
            KGameSource.Instance.PlaySound("bossRage");
            _fxRage = TransformUtils.Instantiate(fxRage, transform);
            if (_childs)
            {
                Destroy(_childs);
            }
        }

        if (_lifePer > 0)
        {
            // The hit clip is not restarted while a previous hit clip is still playing, because
            // animState stays 2 until it ends.
            if (animState != 2)
            {
                anim.Play("hit");
                animState = 2;
                TransformUtils.Instantiate(fxHit, transform).transform.localPosition = fxOffset;
            }
        }
        else
        {
            anim.Play("fail");
            animState = 0;
        }

        // At zero life the boss stops and the game-over is started as a win, and the rage effect
        // is removed.
        if (_life <= 0)
        {
            pauseAttack = true;
            pauseMove = true;
            KIGameMode.Instance.StartGameOver(KIGameMode.GameOverType.Win);
            KGameSource.Instance.PlaySound("bossLose");
            TransformUtils.Instantiate(fxCry, head);
            if(_fxRage != null)
            {
                Destroy(_fxRage);
            }

        }

        // The life widget is refreshed after every hit, including the final one.
        KGameBWidget.Instance.BossLife(_life, kLevelChicken.bossHP);
    }

    /// <summary>
    /// Plays the win clip and stops movement and attacks. Through animState 3, FixedUpdate later
    /// resumes running with a huge maxDis, and the rage and helper objects are removed.
    /// </summary>
    public void win()
    {
        pauseAttack = true;
        anim.Play("win");
        animState = 3;
        pauseMove = true;
        KGameSource.Instance.PlaySound("bossWin");
        // 取消怒气
        if (_fxRage != null)
        {
            Destroy(_fxRage);
        }
        // 取消辅助角色
        if (_childs)
        {
            Destroy(_childs);
        }
    }

    GameObject[] chickenPs;
    Transform piece;

    private int test = 0;
    bool isTipOnce;

    /// <summary>
    /// 切换小鸡位置
    /// </summary>
    private void SwapChicken()
    {
        KGameSource.Instance.PlaySound("bossEgg");
        piece = KUtils.GetChildByName(KTerrain.Instance.currPiece.transform, "Game");
        isTipOnce = false;

        chickenPs = GetASmallChiecken();
        for (j = chickenPs.Length; j-- > 0; )
        {
            gameO = TransformUtils.Instantiate(chickenPs[j], piece);
            gameO.transform.position = _transform.position;
            Debug.Log(gameO.name);
            switch (gameO.name)
            {
                case "chickenBlack":
                    gameO.transform.forward = _transform.forward*-1;
                    if (KGameState.GetInt("chickenBlackTip" + test) < 1 && !isTipOnce)
                    {
                        KGameState.SetInt("chickenBlackTip" + test, 1);
                        KNGUIController.Instance.OpenGameGuide(tipBlackChicken);
                        isTipOnce = true;
                    }
                    break;
                case "chickenWhite":
                    gameO.transform.forward = _transform.forward;
                    if (KGameState.GetInt("chickenWhiteTip" + test) < 1 && !isTipOnce)
                    {
                        KGameState.SetInt("chickenWhiteTip" + test, 1);
                        KNGUIController.Instance.OpenGameGuide(tipWhiteChicken);
                        isTipOnce = true;
                    }
                    break;
                case "chickenGold":
                    gameO.transform.forward = _transform.forward;
                    if (KGameState.GetInt("chickenGoldTip" + test) < 1 && !isTipOnce)
                    {
                        KGameState.SetInt("chickenGoldTip" + test, 1);
                        KNGUIController.Instance.OpenGameGuide(tipGoldChicken);
                        isTipOnce = true;
                    }
                    break;
            }
            // Each chicken is spread in world space along its own axes: sideways by an integer
            // from -4 to 3 and forward by 2 units per index j.
            gameO.transform.Translate(gameO.transform.right * Random.Range(-4, 4) + gameO.transform.forward* j * 2, Space.World);
        }
    }

    /// <summary>
    /// 释放蛋
    /// </summary>
    private void DropEgg(int index)
    {
        gameO = TransformUtils.Instantiate(eggPrefab, transform);
        gameO.transform.position = _transform.position + eggOffset;
        gameO.transform.forward = _transform.forward;
        kDropEgg = gameO.GetComponent<KDropEgg>();
        kDropEgg.index = index;
    }

    /// <summary>
    /// 获取小鸡列表
    /// </summary>
    public GameObject[] GetASmallChiecken()
    {
        checkPgs = 0;
        random = Random.Range(0, randomMax)+1;
        for (i = 0; i < count; i++)
        {
            smallChicken = kLevelChicken.chickenArr[i];
            checkPgs += smallChicken.weight;
            if (checkPgs >= random)
            {
                return smallChicken.chicken;
            }
        }
        Debug.LogError("靠 你的随机权重写的有问题 快给我改！");
        return kLevelChicken.chickenArr[0].chicken;
    }

    /// <summary>
    /// 射击蛋
    /// </summary>
    /// <param name="trans">蛋身上的trasform</param>
    public void shootChicken(Transform trans)
    {
        trans.parent = this.transform;
        HOTween.To(trans, 0.5f, new TweenParms().
            Prop("localPosition", Vector3.up * 6).
            OnComplete(OnShootComplete, trans).Ease(EaseType.Linear));
    }

    //蛋击中boss
    private void OnShootComplete(TweenEvent e)
    {
        if (stateNormal)
        {
            Destroy((e.parms[0] as Transform).gameObject);
            HitBoss();
        }
    }

}
