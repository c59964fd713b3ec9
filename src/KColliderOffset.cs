/*
 * Shifts a child BoxCollider each frame by a depth-dependent offset in camera space. viewPosition
 * moves the object's position into the game camera's local space, nudges it by an amount that
 * grows with the square of depth, and maps it back to world space. Update converts that point to
 * local space and adds the centre cached in Start.
 */
using UnityEngine;

public class KColliderOffset : MonoBehaviour {
    
    private UnityEngine.BoxCollider boxCollider;
    
    private Transform _transform;
    private float z;
    private Vector3 baseCenter;
    
    Vector3 viewPos;
    
    private Vector3 offset = new Vector3(-6, -10f, 0);

    
    Vector3 viewPosition
    {
        get
        {
            Transform _t = KGameCamera.Instance.CAMERA.transform;
            
            Vector3 _p = _t.InverseTransformPoint(transform.position);
            
            // The offset is (6, -10, 0)·z²·0.0001: at depth 100 the shift is (6, -10, 0), and at
            // depth 50 it is (1.5, -2.5, 0).
            _p += new Vector3(6,-10f ,0f)*_p.z*_p.z*0.0001f;
            
            return _t.TransformPoint(_p);
        }
    }
    
    void Start()
    {
        boxCollider = GetComponentInChildren<BoxCollider>();
	_transform = transform;
	baseCenter = boxCollider.center;
    }
    
    
    
	void Update ()
    {
	    // Skipped while no game camera exists, which leaves the last centre in place.
	    if (KGameCamera.Instance != null && KGameCamera.Instance.CAMERA != null)
	    {
	        viewPos = viewPosition;
	        boxCollider.center = _transform.InverseTransformPoint(viewPos) + baseCenter;
	    }
	}
    
    //绘制测试点
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        
        Gizmos.DrawWireSphere(viewPos , 1f);
    }
}
