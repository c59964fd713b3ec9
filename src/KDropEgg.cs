/*
 * An egg dropped by the boss that tweens toward a point near the player over t2d seconds while
 * falling under its own gravity and spinning. Nearing the player triggers bullet time once per
 * burst, and on the first egg ever it opens a guide that pauses all eggs until a tap. Tapping the
 * egg sends it back to the boss as a hit. Reaching the tween's end or the ground damages the
 * player and may end the game.
 */
using UnityEngine;
using Holoville.HOTween;

public class KDropEgg : MonoBehaviour
{
    public float ySpeed;
    public float gravity;
    /// <summary>
    /// 距离玩家多少范围进入减速
    /// </summary>
    public float disToSlowTime;

    public float t2d = 3;

    public float t2dBack = 0.5f;

    public Transform targetTransform;
    public Transform bossTransform;
    private float yPos;
    private float xPos;
    private bool updateYAble = true;
    public float eggXRandom = 5;
    private float Y;
    private Vector3 roatRandom = new Vector3();
    private Vector3 hideEgg = new Vector3(999999, 999999, 999999);
    public GameObject fxClick;
    private Vector3 offsetFx = new Vector3(0, 0, -4);
    [HideInInspector]
    public Vector3 eggLocalPosition = new Vector3();
    private Vector3 dis = new Vector3();
    public string tipText = string.Empty;

    public int index;

    /// <summary>
    /// Incremented for each caught egg and reset by the boss at the end of every burst.
    /// </summary>
    public static int BOBCount;// 蛋的击中数量计数

    /// <summary>
    /// Shared by all eggs, so the guide pause freezes every egg until the next tap.
    /// </summary>
    private static bool isPause = false;
    public static bool isSlowTimeAble = true;
    private Tweener moveTweener;

    static int showHandOnce = 0;

    private bool isShowHandAble = false;

    void Awake()
    {
        // Subscription happens in Awake and is removed in OnDisable, on a catch, and in HitPlayer.
        KInputManager2.OnClickEvent += OnClick;
    }

    void OnDisable()
    {
        KInputManager2.OnClickEvent -= OnClick;
    }

    void OnEnable()
    {
        isShowHandAble = true;
        isSlowTimeAble = true;
    }

    void Start()
    {
        yPos = Random.Range(10, 20) + 15;
        xPos = Random.Range(-eggXRandom, eggXRandom);
        dis = KPlayer.Instance._transform.position - transform.position;
        roatRandom.Set(
           Random.Range(-10,10), 
            Random.Range(-10, 10), 
            Random.Range(-10, 10));
        // Integer Range gives -10 to 9 per axis, so the spin reaches up to 600 degrees per second.
        roatRandom = roatRandom * 60;
        Y = this.transform.localPosition.y;
        eggLocalPosition.Set(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
        // The target is computed from world positions once, at Start.
        moveTweener = HOTween.To(this, t2d, new TweenParms().
            Prop("eggLocalPosition", KPlayer.Instance.kPlayerController.transformHelper.position - transform.position - Vector3.forward*10).
            OnComplete(HitPlayer).Ease(EaseType.Linear));
    }


    void UpdateY()
    {
        Y -= ySpeed * Time.deltaTime;
        ySpeed += gravity * Time.deltaTime;

        eggLocalPosition.y = Y;
        // Drift scales with tween progress. For example, with xPos 2 at the halfway point, 1 is
        // added per frame.
        eggLocalPosition.x += xPos * Mathf.Abs(moveTweener.position / moveTweener.duration);
        this.transform.localPosition = eggLocalPosition;
    }

   

    void Update()
    {
        // The tween is paused or resumed first, so a paused egg neither moves nor checks
        // collisions.
        if (isPause)
        {
            if (!moveTweener.isPaused)
            {
                moveTweener.Pause();
            }
            return;
        }
        else
        {
            if (moveTweener.isPaused)
            {
                moveTweener.Play();
            }
        }

        if (updateYAble)
        {
            UpdateY();
        }

        transform.localEulerAngles += roatRandom * Time.deltaTime;

        dis = KPlayer.Instance._transform.position - transform.position;

        // isSlowTimeAble is shared, so only the first egg of a burst to come close triggers bullet
        // time, and the guide opens only while the stored "dropEgg" count is 0.
        if (isSlowTimeAble && dis.sqrMagnitude <= disToSlowTime)
        {
            isSlowTimeAble = false;
            isShowHandAble = true;
            KGameManager.Instance.BulletTime(0.2f, 0.05f);
            if (KGameState.GetInt("dropEgg") < 1)
            {
                isPause = true;
                KNGUIController.Instance.OpenGameGuide2(tipText, transform.position);
                KGameState.SetInt("dropEgg", KGameState.GetInt("dropEgg") + 1);
                return;
            }
        }

        // Reaching world height zero counts as hitting the player.
        if (this.transform.position.y <= 0)
        {
            HitPlayer();
            Destroy(this.gameObject);
        }
    }

    public void OnClick(Vector3 v3)
    {
        // Any tap ends the guide pause, even one that misses the egg.
        if(isPause)
        {
            isPause = false;
            moveTweener.Play();
        }
        ray = KGameCamera.Instance.CAMERA.ScreenPointToRay(v3);
        Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
        if (Physics.Raycast(ray.origin, ray.direction, out raycaseHit, 100, KGameManager.layerMaskClick.value))
        {
            if (raycaseHit.collider.gameObject == gameObject)
            {
                KGameSource.Instance.PlaySound("musicBeatCatch");
                updateYAble = false;
                // After a catch the egg stops falling and ignores further taps. Its old tween is
                // killed, so it cannot reach HitPlayer. It then flies 6 units above the boss
                // origin in t2dBack seconds and calls HitBoss.
                KInputManager2.OnClickEvent -= OnClick;
                roatRandom.Set(
                    Random.Range(-10, 10),
                    Random.Range(-10, 10),
                    Random.Range(-10, 10));
                roatRandom = roatRandom * 60;
                if (moveTweener != null)
                {
                    moveTweener.Kill();
                }
                moveTweener = HOTween.To(transform, t2dBack, new TweenParms().
                    Prop("localPosition", Vector3.up * 6).
                    OnComplete(HitBoss).Ease(EaseType.Linear));
                TransformUtils.Instantiate(fxClick).transform.position = transform.position + offsetFx;
                isShowHandAble = false;

                BOBCount++;
                if (BOBCount >= 5)
                {
                    Debug.Log("完美操作");
                }
            }
        }
    }

    private Ray ray;
    private RaycastHit raycaseHit;

    public void HitPlayer()
    {
        // Killing the tween first stops a later completion from calling this again.
        if (moveTweener != null)
        {
            moveTweener.Kill();
        }
        KGameCamera.Instance.PlayAnim("ShakeScreen");
        KInputManager2.OnClickEvent -= OnClick;
        KIGameMode.Instance.DamageHP(KPlayer.Instance);
        if (KPlayer.Instance.hpCur <= 0)
        {
            KIGameMode.Instance.RemoveAllSkillEffect();
            KIGameMode.Instance.RemoveAllParticle();
            KIGameMode.Instance.StartGameOver(KIGameMode.GameOverType.Hit);
        }
        isShowHandAble = false;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Reports the hit to the boss, then removes the egg.
    /// </summary>
    public void HitBoss()
    {
        KBossBigChicken.Instance.HitBoss();
        Destroy(this.gameObject);
    }
}
