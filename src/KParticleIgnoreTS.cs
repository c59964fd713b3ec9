/*
 * Steps the attached particle system each frame by real elapsed time from realtimeSinceStartup,
 * which Time.timeScale does not change.
 */
using UnityEngine;

public class KParticleIgnoreTS : MonoBehaviour {
    private double lastTime;

    void OnEnable () {
        this.lastTime = Time.realtimeSinceStartup;
    }

    void Update () {
        float deltaTime = Time.realtimeSinceStartup - (float)this.lastTime;
        particleSystem.Simulate(deltaTime, true, false);
        this.lastTime = Time.realtimeSinceStartup;
    }
}
