/*
 * Plays a default clip on a child Animation, switches to the grow clip once the player comes
 * within disToGrow, then to the loop clip when grow finishes; disabling resets it to the default.
 */
using UnityEngine;

public class KAnim : MonoBehaviour {

	Animation anim;
	public string defaultAnim = string.Empty;
	public string growAnim = "grow";
	public string loopAnim = "loop";

	Transform _transform;

	bool isGlowStart = false;

	string curAnim;

	public float disToGrow = 10;
	// Use this for initialization
	void Start () {
		anim = GetComponentInChildren<Animation>();
		if(anim && defaultAnim != string.Empty)
		anim.Play(curAnim = defaultAnim);

		_transform = transform;
	}

	void OnDisable () {

		isGlowStart = false;
		if(anim && defaultAnim != string.Empty)
		{
			anim.Stop();
			anim.Play(curAnim = defaultAnim);
		}
	}
	static Vector3 dis;

	void FixedUpdate () {
		if(anim){

			// Runs before the early returns, so the switch to the loop clip still happens after
			// growth has started.
			if(!anim.isPlaying && loopAnim != string.Empty && curAnim == growAnim)
			{
				anim.Stop();
				anim.Play(curAnim = loopAnim);
			}
			if(isGlowStart)
			{
				return;
			}

			if(KPlayer.Instance==null)
			{
				return;
			}
			dis = _transform.position - KPlayer.Instance._transform.position;
			// Compares squared distances; with disToGrow 10, grow starts once sqrMagnitude is at
			// most 100, and it fires only once per enable.
			if(dis.sqrMagnitude <= disToGrow*disToGrow )
			{
				isGlowStart = true;
				anim.Play(curAnim = growAnim);
			}
		}
	}
}
