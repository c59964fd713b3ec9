/*
 * Moves this object up 0.002 units every frame and puts it back at its start position each time
 * another 44 seconds pass.
 */
using UnityEngine;

public class KAboutTextureWidget:MonoBehaviour
{
	private float _time;
	private Vector3 _position;
	private float n;

	void Start()
	{
		_time = Time.time;
		_position = transform.position;
		n = 1;
	}

	void Update()
	{
		transform.position += new Vector3(0,0.002f,0);

		if(Time.time - _time > 44*n)
		{
			transform.position = _position;
			n++;
		}
	}
}
