// BulletValley碰撞检测用到的信息
using UnityEngine;

/// <summary>
/// Holds one collision result; a distance equal to int.MaxValue marks no hit.
/// </summary>
public struct KCollision
{
	public Vector3 position;			// 碰撞位置
	public Vector3 normal;			// 法线（碰撞位置到最接近的边界顶点的向量）
	public Vector3 velocity;			// 速率
	public float  normalSpeed;	// 弹道和边界的法线角速度
	public float  speed;			// 速度
	public float  speedAngle;		// 弹道和速度的偏角
	public float  distance; 		// 距离
	public bool  usePoint;			// 采用了点碰撞检测
	public bool visible;          //可视化，子弹在碰到东西后，是否变成不可见，用于回弹道具的消失
	public float bounce;
	public float friction;
	
	/// <summary>
	/// A zero-initialised value has distance 0 and counts as valid, so Invalidate must run before a
	/// KCollision serves as an empty result.
	/// </summary>
	public bool IsValid()
	{
		return distance != int.MaxValue;
	}
	
	public void Invalidate()
	{
		// Also resets the flags: visible returns to true, and bounce and friction return to zero.
		// Position, normal and the speeds keep their old values.
		distance = int.MaxValue;
		usePoint = false;
		visible = true;
		bounce = 0.0f;
		friction = 0.0f;
	}
	
	public static KCollision defaultCollision;
}
