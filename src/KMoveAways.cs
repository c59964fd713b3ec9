/*
 * Leaves the object still until the player comes close, then moves it along its own forward axis
 * each step. Once the player is far enough away, it removes this component.
 */
using UnityEngine;

public class KMoveAways : MonoBehaviour
{
	public float disToMove = 20;
	public float disToRemove = 1000;
	public float moveSpeed = 1f;

	private bool isMoveing;

	private Transform _transform;
	
	void Start()
	{
		_transform = transform;
	}
	static Vector3 distence;
	void FixedUpdate()
	{
		distence = KPlayer.Instance._transform.position - _transform.position;
		if (isMoveing)
		{
			// Both thresholds are compared with squared distance, so 20 means about 4.5 units and
			// 1000 about 31.6 units.
			if (distence.sqrMagnitude >= disToRemove)
			{
				// Only this component is destroyed, so the object stays where it stopped.
				Destroy(this); // be removed
			}
			else
			{
				_transform.Translate(0, 0, moveSpeed * Time.deltaTime);
			}
		}
		else
	    {
			if (distence.sqrMagnitude <= disToMove)
			{
				isMoveing = true;
			}
		}
	}

	void OnEnable()
	{
		isMoveing = false;
		// Detaching from the parent keeps its movement independent of whatever spawned it.
		transform.parent = null;
	}
}
