/*
 * Stand-in for HOTween's HOPath: a path component placed in a scene or prefab (the game's path
 * cameras hold one child named "camera" and one named "target"). It holds the path's points,
 * given relative to its own transform, and makes the PlugVector3Path that moves along them in
 * world space.
 */
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween.Path
{
    public class HOPath : MonoBehaviour
    {
        /// <summary>
        /// The path's points in this object's local space; (0,0,0) is the object's own position.
        /// </summary>
        public Vector3[] points = new Vector3[0];

        public PlugVector3Path MakePlugVector3Path()
        {
            Vector3[] world = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                world[i] = transform.TransformPoint(points[i]);
            }
            return new PlugVector3Path(world, PathType.Linear);
        }
    }
}
