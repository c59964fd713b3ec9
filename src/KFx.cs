/*
 * Marks an effect object and keeps its particle system, so players, pets and game modes can stop
 * and replay it. Reset takes the first ParticleSystem on the effect or below it again; it is
 * Unity's editor Reset message, and KPlayerModel also calls it before replaying a cached effect.
 */
using UnityEngine;

public class KFx : MonoBehaviour
{
	public ParticleSystem particle;

	public void Reset()
	{
		particle = GetComponentInChildren<ParticleSystem>();
	}
}
