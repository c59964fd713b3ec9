/*
 * Moves an object along the point list of a KTrack taken from KTerrain. Move advances along the
 * segment from _pFrom to _pTo, NextLine steps to the next point, and NextTrack fetches a new track
 * when the points run out. CheckGround casts rays downward to set the floor height yMin and a
 * slope gradient that scales speed; FixedUpdate then applies gravity and clamps to that floor.
 * StartWay or ChangeTrack must run first, because they set kTrackCur and the first segment.
 */
using System;
using UnityEngine;

public class kMoveController : MonoBehaviour
{
    public float ySpeed;
    [HideInInspector]
    public KTrack kTrackCur;
    [HideInInspector]
    public int way;
    protected int _pCount;
    protected int _pIndex;
    [HideInInspector]
    public Vector3 _pFrom;
    protected Vector3 _pTo;
    protected Vector3 _moveDir;
    protected Vector3 moveDirine;
    [HideInInspector]
    public Vector3 moveDir;
	/// <summary>
	/// Length of the current segment; Move uses it to tell when the object has passed _pTo.
	/// </summary>
	protected float moveDirineLength;
    [HideInInspector]
    public Vector3 _deltaMove;
    [HideInInspector]
    public Vector3 movePosition;
    protected Vector3 _movedLine;
    protected float _overstep;
    [HideInInspector]
    public Transform transformHelper;
    [HideInInspector]
    public float yMin;
    [HideInInspector]
    public float yMinUnreal;
    [HideInInspector]
    public float jumpHighMax = 9999;
    [HideInInspector]
    public float yPoint;
    [HideInInspector]
    public Vector3 rayStart;
    [HideInInspector]
    public Vector3 sideRayStart;
    [HideInInspector]
    public Vector3 groundDir = new Vector3();
    [HideInInspector]
    public RaycastHit raycaseHit;
    [HideInInspector]
    public RaycastHit raycaseHitHidden;  
    [HideInInspector]
    public RaycastHit raycaseExtra;
    [HideInInspector]
    public RaycastHit raycaseHitTop;  
    
    
    public KTrack.Index curTrackIndex;
    public float gravity = 1f;
    public float startY;
    public float speed = 0.05f;
    public float speedMax = 70;
    float rayLength = 600;
    
    [HideInInspector]
    public float gradient;
    public float slopeSpeed = 60;
    public float slopeMaxValid = 3;
    /// <summary>
    /// Static, so one previous floor height is shared by every instance.
    /// </summary>
    static float layYMin = 0;
    
    float x2;
    float y2;
    static float deltaH;
    
    void Start()
    {
        transformHelper = transform;
    }
    
    public virtual void FixedUpdate()
    {
        // Ground is checked before moving, so the clamp below uses this step's yMin.
        CheckGround();
        Move();
        
        // A positive ySpeed means falling. With gravity 1 and a 0.02 s step, ySpeed grows by 0.02
        // each tick.
        movePosition.y -= ySpeed;
        if(movePosition.y <= yMin)
        {
            movePosition.y = yMin;
            ySpeed = 0;   
        }
        else
        {
            ySpeed += gravity * Time.deltaTime;
        }
        transformHelper.position = movePosition;
        transformHelper.forward = moveDir;

        // set the ray start point when calculating the  ground
		rayStart.Set(transform.position.x, transform.position.y + 4, transform.position.z);
	}

    public virtual void Update()
    {
        // Eases the rendered facing toward the physics facing, moving about a tenth of the way per
        // frame at 60 fps.
        transform.forward = Vector3.Lerp(transform.forward,transformHelper.forward, 6 * Time.deltaTime);
        transform.position = new Vector3(transform.position.x,movePosition.y,transform.position.z);

    }

    //开始出发
    public void StartWay()
    {
        // Clearing kTrackCur makes NextTrack take the Middle track directly instead of translating
        // a terrain piece.
        kTrackCur = null;
        curTrackIndex = KTrack.Index.Middle;
        NextTrack();
        transform.position = _pTo;
        // Trace: NextLine raises the index to 0, and point 0 repeats _pTo, so it recurses to the
        // index 1 segment that runs from point 0 to point 1.
        _pIndex = -1;
        NextLine();
    }
    public virtual void NextTrack()
    {
        Debug.Log("NextTrack " + kTrackCur);
        if(kTrackCur == null)
        {
            kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
        }
        else if(KTerrain.Instance.TranslateNextPiece(curTrackIndex))
        {
            kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
        }
        else
        {
            print ("TranslateNextPiece失败！" + curTrackIndex);
            return;
        }
        
        if (kTrackCur != null)
        {
            _pCount = kTrackCur.trackPoints.Length;
            // NextLine later moves this first point into _pFrom.
            _pTo = kTrackCur.trackPoints [0];
        } else {
            Debug.LogError ("无路可走" + curTrackIndex);
        }
        
    }
    /// <summary>
    /// Depth-first, pre-order search that returns the first match. With like set, a substring match
    /// also counts.
    /// </summary>
    public Transform GetChildByName(Transform parent, string searchName, bool like = false)
    {
        if (parent == null)
            return null;

        foreach (Transform child in parent)
        {
            if (child.name == searchName || (like && child.name.IndexOf(searchName) != -1))
                return child;

            Transform found = GetChildByName(child, searchName, like);
            if (found != null)
                return found;
        }
        return null;
    }

    // switch KTrack.
    public bool ChangeTrack()
    {
        // Reloads the Middle track without translating terrain. After NextLine, _pTo is the end of
        // the first segment, and the object is snapped there.
        kTrackCur = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
        if (kTrackCur != null)
        {
            Debug.Log("更新了kTrackCur" + kTrackCur.name);
            _pCount = kTrackCur.trackPoints.Length;
            _pTo = kTrackCur.trackPoints[0];
            _pIndex = -1;
            NextLine();
            transformHelper.position = movePosition = _pTo;
            transformHelper.forward = moveDir;
            return true;
        }
        return false;
    }

    public void Move()
    {
		// Speed minus gradient, capped at speedMax. For example, speed 20 with gradient 1.2 gives
		// 18.8 units per second along the helper's forward.
		_deltaMove = Mathf.Min(speedMax,speed  - gradient) * Time.deltaTime * transformHelper.forward;

        movePosition = transformHelper.position;
        movePosition += _deltaMove;
        _movedLine = movePosition - _pFrom;
        // Progress along the segment: the travel since _pFrom projected onto the unit direction.
        _overstep = Vector3.Dot(_movedLine, moveDir);

        // Past the segment end, the excess carries into the next segment. For example, progress
        // 5.3 on a 5-long segment puts the object 0.3 into the next one. Only one segment is
        // advanced per step.
        if (_overstep > moveDirineLength)
        {
            _overstep -= moveDirineLength;
            NextLine();
            _movedLine = _overstep * moveDir;
			_overstep = Vector3.Dot(_movedLine,moveDir);
            movePosition = _pFrom + _overstep * moveDir;
            // Height is kept, because ground and gravity control y, not the track points.
            movePosition.y = transformHelper.position.y;
        }
    }

    public void NextLine()
    {
        _pIndex++;
        if (_pIndex >= _pCount)
        {
            // NextTrack replaces _pTo with the new track's point 0. The repeated point is then
            // skipped, so travel continues from new point 0 to point 1.
            NextTrack();
            _pIndex = 0;
        }
		
        _pFrom = _pTo;
        yPoint = _pTo.y;
        _pTo = kTrackCur.trackPoints[_pIndex];

        // An exactly repeated point is skipped by recursion, which keeps the division below away
        // from zero length.
        if (_pTo.x == _pFrom.x && _pTo.z == _pFrom.z && _pTo.y == _pFrom.y)
        {
            NextLine();
        }
        moveDirine = _pTo - _pFrom;
        moveDirineLength = moveDirine.magnitude;
        moveDir = moveDirine / moveDirineLength;
    }

    /// <summary>
    /// Builds a horizontal vector perpendicular to moveDir (its dot with moveDir is zero in all
    /// three branches). Crossing it with the last downward hit's normal gives a vector that, on
    /// flat ground, is parallel to moveDir's horizontal direction. Call it after CheckGround.
    /// </summary>
    public void CalculateGroundDir()
    {
        x2 = moveDir.x > 0 ? 1 : -1;
        y2 = moveDir.z > 0 ? -1 : 1;
        if (moveDir.z == 0)
        {
            groundDir.Set(0, 0, x2);
        }
        else if (moveDir.x == 0)
        {
            groundDir.Set(y2, 0, 0);
        }
        else
        {
            groundDir.Set(x2, 0, -moveDir.x * x2 / moveDir.z);
        }

        if ((moveDir.x > 0 && moveDir.z > 0) || (moveDir.x < 0 && moveDir.z < 0))
        {
            groundDir = Vector3.Cross(groundDir, raycaseHit.normal);
        }
        else
        {
            groundDir = Vector3.Cross(raycaseHit.normal, groundDir);
        }
    }


    static bool getGroundHidden;
    static bool getGround;

    static bool getGroundExtra;
    public void CheckGround(bool checkHidden = false)
    {
        
        
        // Three downward casts share one start point, each against a different layer mask. The
        // hidden layer is cast only when checkHidden is true.
        getGround = Physics.Raycast(rayStart, Vector3.down, out raycaseHit, rayLength, KGameManager.layerMaskTerr.value);           //ground

        getGroundExtra = Physics.Raycast(rayStart, Vector3.down, out raycaseExtra, rayLength, KGameManager.layerMaskTerrExtra.value);

        if (checkHidden)
        {
            getGroundHidden = Physics.Raycast(rayStart, Vector3.down, out raycaseHitHidden, rayLength, KGameManager.layerMaskTerrHidden.value);
        }
        else
        {
            getGroundHidden = false;
        }

        
        // yMin becomes the highest surface among the layers that were hit.
        if (getGroundHidden)//有隐藏地板
        {
            yMin = raycaseHitHidden.point.y;
            if (getGround)
            {
                yMin = Mathf.Max(yMin, raycaseHit.point.y);
            }

            if (getGroundExtra)
            {
                yMin = Mathf.Max(yMin, raycaseExtra.point.y);
            }
        }
        else if (getGroundExtra && getGround)//没有隐藏地板，但有地板
        {
            yMin = Mathf.Max(raycaseExtra.point.y, raycaseHit.point.y);
        }
        else if (getGroundExtra)//没有地板，但有别的路可以走
        {
            yMin = raycaseExtra.point.y;
        }
        else if (getGround)
        {
            yMin = raycaseHit.point.y;
        }
        else
        {
            // With nothing hit, the object falls freely. The return leaves gradient and layYMin at
            // their previous values.
            yMin = -99999;
            return;
        }
        yMinUnreal = yMin;

        // Example: the floor rises 0.02 since the last check, and 0.02 × 60 gives a gradient of
        // 1.2. A jump of slopeMaxValid or more, such as a 5-unit ledge, leaves the gradient
        // unchanged.
        deltaH = yMin - layYMin;
        if (Mathf.Abs(deltaH) < slopeMaxValid)
        {
            gradient = (yMin - layYMin) * slopeSpeed;
        }
        layYMin = yMin;
    }

    public void CheckTop()
    {
        // The ceiling found above becomes the jump limit; with no hit, the limit is 99999.
        if (Physics.Raycast(rayStart, Vector3.up, out raycaseHitTop, rayLength, KGameManager.layerMaskTerr.value))
        {
            jumpHighMax = raycaseHitTop.point.y;
        }
        else
        {
            jumpHighMax = 99999;
        }
    }
}
