/*
 * Collision and intersection tests on the XY plane: a circle swept along a direction against a
 * segment or a point, plus segment, circle and bounding-box checks and small vector helpers. The
 * two swept tests fill a caller-owned KCollision through ref with the circle's center at contact,
 * a normal and the travel distance. The point variant can hand off to the private endpoint test.
 * The other methods are stateless and read Vector3 inputs only through x and y, except Projection
 * and LineInterCircle.
 */
using UnityEngine;

public static class KGeometryUtils
{
    /// <summary>
    /// Sweeps a circle of radius r and center c along dir, for up to dis, against segment p1-p2,
    /// with n the segment's unit direction. Only cross(dir, n) &gt; 0 counts, so the circle must
    /// move against the segment's left normal, and the segment blocks from one side only. Example:
    /// p1 (0,0), p2 (10,0), c (2,5), r 1, dir (0,-1) give num 1, contact 2 along the segment and
    /// travel 5 - 1 = 4, so position (2,1), normal (0,1) and distance 4 when dis is at least 4.
    /// </summary>
    public static bool CircleLineIntersection(Vector2 p1, Vector2 p2, Vector2 c, float r, Vector2 dir, float dis, ref KCollision ci)
    {
        Vector2 length = p2 - p1;
        Vector2 normalized = length.normalized;
        float num = dir.x * normalized.y - dir.y * normalized.x;
        if (num > float.Epsilon)
        {
            Vector2 lhs = c - p1;
            float num2 = dir.x * normalized.x + dir.y * normalized.y;
            // Solving c + t*dir = p1 + s*n and crossing both sides with dir leaves s = cross(dir,
            // c - p1) / num, the distance along the segment where the center's path meets the
            // line.
            float num3 = (dir.x * lhs.y - dir.y * lhs.x) / num;
            float num4 = r / num;
            // Removes the along-segment slide of the last r/num of travel, so s marks where the
            // circle's edge first reaches the line.
            num3 -= num4 * num2;
            if (num3 >= 0f && num3 * num3 <= length.sqrMagnitude)
            {
                // Crossing the same equation with n gives the travel t to reach the line; taking
                // off r/num stops the center a radius short. t is in units of dir's length.
                num3 = (normalized.x * lhs.y - normalized.y * lhs.x) / num;
                num3 -= num4;
                // The -r lower bound still accepts a circle that already overlaps the line at the
                // start, with a negative distance.
                if (num3 >= -r && num3 <= dis)
                {
                    // position is the circle's center at contact, not the touching point on the
                    // segment.
                    ci.position = c + dir * num3;
                    ci.normal = new Vector2(-normalized.y, normalized.x);
                    ci.distance = num3;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same sweep as CircleLineIntersection, but with usePoint set, a contact outside the segment's
    /// span or a direction near parallel to it is retested against one endpoint.
    /// </summary>
    public static bool CircleLinePointIntersection(Vector2 p1, Vector2 p2, Vector2 c, float r, Vector2 dir, float dis, bool usePoint, ref KCollision ci)
    {
        Vector2 length = p2 - p1;
        Vector2 normalized = length.normalized;
        float num = dir.x * normalized.y - dir.y * normalized.x;
        if (num > float.Epsilon)
        {
            Vector2 lhs = c - p1;
            float num2 = dir.x * normalized.x + dir.y * normalized.y;
            float num3 = (dir.x * lhs.y - dir.y * lhs.x) / num;
            float num4 = r / num;
            num3 -= num4 * num2;
            if (num3 >= 0f && num3 * num3 <= length.sqrMagnitude)
            {
                num3 = (normalized.x * lhs.y - normalized.y * lhs.x) / num;
                num3 -= num4;
                if (num3 >= -r && num3 <= dis)
                {
                    ci.position = c + dir * num3;
                    ci.normal = new Vector2(-normalized.y, normalized.x);
                    ci.distance = num3;
                    return true;
                }
            }
            else if (usePoint)
            {
                // num is above float.Epsilon in this branch, so the condition yields p1.
                Vector2 p = ((!(num > 0f)) ? p2 : p1);
                return CirclePointIntersection(p, c, r, dir, dis, ref ci);
            }

        }
        else if (num <= float.Epsilon && num >= -1E-45f && usePoint)
        {
            // Only num between -1E-45f and float.Epsilon gets here; positive values pick p1, zero
            // or negative pick p2.
            Vector2 p = ((!(num > 0f)) ? p2 : p1);
            return CirclePointIntersection(p, c, r, dir, dis, ref ci);
        }

        // Also reached when the contact lies in the span but outside -r..dis; those cases skip the
        // endpoint test.
        return false;
    }

    /// <summary>
    /// With v = p - c, the absolute cross with dir is the point's side distance from the center's
    /// path and the absolute dot its distance along it; contact comes after along minus sqrt(r^2 -
    /// side^2). Example: p (0,5), c (0,0), r 1, dir (0,1) give travel 4, position (0,4), normal
    /// (0,-1).
    /// </summary>
    private static bool CirclePointIntersection(Vector2 p, Vector2 c, float r, Vector2 dir, float dis, ref KCollision ci)
    {
        Vector2 vector = p - c;
        float num = Mathf.Abs(vector.x * dir.y - vector.y * dir.x);
        if (num <= r)
        {
            float num2 = Mathf.Abs(vector.x * dir.x + vector.y * dir.y);
            float num3 = Mathf.Sqrt(r * r - num * num);
            float num4 = num2 - num3;
            // Zero or negative travel is rejected here, unlike the -r allowance of the segment
            // tests.
            if (num4 > 0f && num4 <= dis)
            {
                Vector2 vector2 = c + dir * num4;
                ci.distance = num4;
                ci.position = vector2;
                ci.normal = Vector3.Normalize(vector2 - p);
                // Flags the contact as an endpoint hit; the segment branches leave this field as
                // the caller set it.
                ci.usePoint = true;
                return true;
            }
        }

        return false;
    }

    // 两条线段的交点坐标
    public static bool LinePointIntersection2D(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, ref Vector3 intersection)
    {
        // d is the cross product of the two directions; zero means parallel or collinear, which
        // returns false even for overlapping collinear segments.
        float d = (p4.y - p3.y) * (p2.x - p1.x) - (p4.x - p3.x) * (p2.y - p1.y);
        // Parallel
        if (Mathf.Approximately(d, 0f)) return false;

        float t = (p4.x - p3.x) * (p1.y - p3.y) - (p4.y - p3.y) * (p1.x - p3.x);
        // r and u are the fractions along p1-p2 and p3-p4 where the lines cross; both must lie in
        // 0..1, ends included. Example: (0,0)-(2,2) against (0,2)-(2,0) gives r 0.5, u 0.5 and
        // (1,1,0).
        float r = t / d;
        float u = ((p2.x - p1.x) * (p1.y - p3.y) - (p2.y - p1.y) * (p1.x - p3.x)) / d;
        if (r < 0f || r > 1f || u < 0f || u > 1f)
            return false;

        intersection.x = p1.x + r * (p2.x - p1.x);
        intersection.y = p1.y + r * (p2.y - p1.y);
        intersection.z = 0;
        return true;
    }

    /// <summary>
    /// True when the segment's nearest point to center lies within radius, touching included: p2
    /// when the center projects past p2, p1 when before p1, otherwise the perpendicular foot.
    /// </summary>
    public static bool LineInterCircle(Vector3 p1, Vector3 p2, Vector3 center, float radius)
    {
        //计算线段向量
        Vector3 lineVector = p2 - p1;
        //根据线段中一点到圆心的向量，与线段向量在同一方向上的向量的长短，得出圆心到线段应该垂直向量的长短如果小于半径就相交
        float d = Vector3.Dot(lineVector, p2 - center);
        float d2 = Vector3.Dot(lineVector, center - p1);
        float r2 = radius * radius;

        if (d < 0)
        {
            // 直线是否包含圆点
            Vector3 temp = center - p2;
            if (temp.sqrMagnitude > r2) return false;
        }
        else if (d2 < 0)
        {
            // 直线是否包含定点
            Vector3 temp = center - p1;
            if (temp.sqrMagnitude > r2) return false;
        }
        else
        {
            // 点到直线距离
            float sqrLineVector = lineVector.sqrMagnitude;
            // d + d2 equals sqrLineVector, so this weights p2 by d2 / |L|^2, giving the foot.
            // Example: p1 (0,0,0), p2 (4,0,0), center (1,2,0) give d 12, d2 4, foot (1,0,0),
            // distance 2.
            Vector3 lineVector2 = (1f / sqrLineVector) * (d * p1 + d2 * p2);
            Vector3 temp = center - lineVector2;

            if (temp.sqrMagnitude > r2) return false;
        }

        return true;
    }

    /// <summary>
    /// Compares the points' bounding box with the circle's bounding square, so true means those
    /// boxes overlap; a circle near a box corner can pass without touching the polygon. An empty
    /// array leaves min at float.MaxValue and max at float.MinValue, which returns false for finite
    /// center and radius.
    /// </summary>
    public static bool PolygonCircleIntersection2D(Vector3[] points, Vector3 center, float radius)
    {
        Vector2 minVector = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 maxVector = new Vector2(float.MinValue, float.MinValue);

        foreach (var item in points)
        {
            if (item.x < minVector.x) minVector.x = item.x;
            if (item.y < minVector.y) minVector.y = item.y;
            if (item.x > maxVector.x) maxVector.x = item.x;
            if (item.y > maxVector.y) maxVector.y = item.y;
        }

        if ((minVector.x - center.x > radius || center.y - maxVector.y > radius || minVector.y - center.y > radius || center.x - maxVector.x > radius))
            return false;

        return true;
    }

    /// <summary>
    /// 逆时针90度垂直向量,v.x 多边形环绕中心点 此公式适用
    /// </summary>
    public static Vector2 LeftNormal(Vector2 v)
    {
        return new Vector2(-v.y, v.x);
    }

    /// <summary>
    /// 顺时针90度垂直向量，v.x 多边形反向环绕所有
    /// </summary>
    public static Vector2 RightNormal(Vector2 v)
    {
        return new Vector2(v.y, -v.x);
    }

    #region 计算二维平面两点连线的法线向量，这里的法线只用于碰撞计算，为向量方向，不是一个面的垂直方向。

    /// <summary>
    /// Left normal of the direction p1 to p2: p1 (0,0), p2 (2,0) give (0,1,0). The other overload
    /// skips normalizing, giving (0,2,0), as long as the segment.
    /// </summary>
    public static void CalculateNormal(Vector3 p1, Vector3 p2, out Vector3 normal)
    {
        normal.x = p1.y - p2.y;
        normal.y = p2.x - p1.x;
        normal.z = 0;
        normal.Normalize();
    }

    public static Vector3 CalculateNormal(Vector3 p1, Vector3 p2)
    {
        Vector3 normal;
        normal.x = p1.y - p2.y;
        normal.y = p2.x - p1.x;
        normal.z = 0;
        return normal;
    }

    #endregion

    public static float Dot(Vector2 v1, Vector2 v2)
    {
        return v1.x * v2.x + v1.y * v2.y;
    }

    public static float Cross(Vector2 v1, Vector2 v2)
    {
        return v1.x * v2.y - v1.y * v2.x;
    }

    /// <summary>
    /// Removes the part of vector along normal; exact only for a unit normal. Example: (3,4,0) with
    /// (0,1,0) gives (3,0,0).
    /// </summary>
    public static Vector3 Projection(Vector3 vector, Vector3 normal)
    {
        return vector - normal * Vector3.Dot(vector, normal);
    }
}
