/*
 * Spins the object about its local axis by speed degrees per second.
 */
using UnityEngine;

// 自动旋转
public class KRotator : MonoBehaviour {

	public float speed = 90.0f;
    public Vector3 axis = Vector3.up;

 
    void FixedUpdate() {
        transform.rotation *= Quaternion.AngleAxis(speed * Time.deltaTime, axis);
    }
}
