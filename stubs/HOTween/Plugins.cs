/*
 * Stand-in for HOTween's plugins the game passes as Prop values: PlugQuaternion (a rotation
 * tweened through its Euler angles, so turns of more than 360 degrees spin fully) and
 * PlugVector3Path (a position moved along a polyline of points at even speed by length).
 */
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public abstract class ABSTweenPlugin
    {
    }

    public class PlugQuaternion : ABSTweenPlugin
    {
        internal Vector3 endEuler;
        internal bool isRelative;

        public PlugQuaternion(Vector3 p_endVal)
        {
            endEuler = p_endVal;
        }

        public PlugQuaternion(Vector3 p_endVal, bool p_isRelative)
        {
            endEuler = p_endVal;
            isRelative = p_isRelative;
        }
    }

    public class PlugVector3Path : ABSTweenPlugin
    {
        internal Vector3[] points;
        internal PathType pathType;

        public PlugVector3Path(Vector3[] p_path, PathType p_type)
        {
            points = p_path;
            pathType = p_type;
        }

        /// <summary>
        /// The point at fraction f (0..1) of the polyline's length.
        /// </summary>
        internal Vector3 GetPoint(float f)
        {
            if (points == null || points.Length == 0)
            {
                return Vector3.zero;
            }
            if (points.Length == 1 || f <= 0)
            {
                return points[0];
            }
            float total = 0;
            for (int i = 1; i < points.Length; i++)
            {
                total += (points[i] - points[i - 1]).magnitude;
            }
            if (f >= 1 || total <= 0)
            {
                return points[points.Length - 1];
            }
            float dist = total * f;
            for (int i = 1; i < points.Length; i++)
            {
                float len = (points[i] - points[i - 1]).magnitude;
                if (dist <= len && len > 0)
                {
                    return Vector3.Lerp(points[i - 1], points[i], dist / len);
                }
                dist -= len;
            }
            return points[points.Length - 1];
        }
    }
}
