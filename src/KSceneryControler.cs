/*
 * Plays a named child animation whenever the object is enabled, then waits for the player. In
 * FixedUpdate, once KPlayer.Instance comes within startDistence, it spawns the optional shout
 * effect once and starts stepping forward. Update then copies the accumulated position onto the
 * transform.
 */
using UnityEngine;

public class KSceneryControler : MonoBehaviour
{
    public string animationName;

    private Animation _animation;

    private bool isMoveAble;
    private bool isMoveStart;
    public float startDistence = 6;
    public float moveSpeed = 0.1f;

    public KFx shoutSoundFx;

    private Vector3 targetPos;
    void Awake()
    {
        // Checked only once, in Awake, so a moveSpeed of zero turns movement off for this object's
        // whole lifetime.
        isMoveAble = moveSpeed != 0;
        targetPos = new Vector3();
        _animation = GetComponentInChildren<Animation>();

    }

    void OnEnable()
    {
        // Cleared on every enable, so a re-enabled object waits for the player again before
        // moving.
        isMoveStart = false;
        if (_animation)
        {
            _animation.Play(animationName);
        }
    }

    void FixedUpdate()
    {
        if (isMoveAble)
        {
            if (isMoveStart)
            {
                // The step is per physics tick and is not scaled by time: 0.1 with a 0.02 s fixed
                // step is 5 units per second.
                targetPos += transform.forward * moveSpeed;
            }
            else
            {
                if (KPlayer.Instance)
                {
                    if ((KPlayer.Instance._transform.position - transform.position).magnitude <= startDistence)
                    {
                        isMoveStart = true;
                        // Starting from the current position keeps the first Update from snapping
                        // the object to the origin.
                        targetPos = transform.position;
                        if (shoutSoundFx)
                        {
                            KSpawnPool.Spawn(shoutSoundFx, transform.position, transform.rotation);
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        if (isMoveStart)
        {
            transform.position = targetPos;
        }
    }
}
