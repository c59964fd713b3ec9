/*
 * Each LateUpdate sets the particle system's start rotation to a random angle from minRotation to
 * maxRotation minus the object's z Euler angle, scaled before assignment. Example: range 0 to 90
 * with z 30 gives -30 to 60 before scaling.
 */
using System;
using UnityEngine;

public class ParticleSystemRotation : MonoBehaviour {
    public float minRotation;
    public float maxRotation;
    private ParticleSystem m_particleSystem;

    void Start() {
	    m_particleSystem = gameObject.GetComponent<ParticleSystem>();	
    }
	
    void LateUpdate() {
        float rotation = UnityEngine.Random.Range(this.minRotation, this.maxRotation) - this.transform.rotation.eulerAngles.z;
        m_particleSystem.startRotation = (0.01745329f * rotation);
    }
}
