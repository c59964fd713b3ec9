/*
 * Moves the object along a polyline of track points each physics step. FixedUpdate fetches the
 * middle track once. CalcPointAlongTrack then shifts the transform position by speed along
 * direction, projects it onto the current segment, and moves on to the next segment (wrapping to
 * the first) when the end is passed; position, direction and trackSegment carry between steps.
 */
using UnityEngine;
using System;

public class KPlayerControllerRunner : MonoBehaviour
{
    public float speed
    {
        get
        {
            return velocity.magnitude;
        }
    }

    public Vector3 direction;
    public Vector3 position;
    public Vector3 velocity;

    public int trackSegment;
    public KTrack track;

    public KPlayerControllerRunner()
    {
    }

    /// <summary>
    /// Needs at least two track points and trackSegment between 0 and trackPoints.Length - 2.
    /// Returns the distance s from the segment start; segments only advance, never step back.
    /// </summary>
    float CalcPointAlongTrack(KTrack track, float preY, out Vector3 pos, out Vector3 dir)
    {
        pos = position;
        dir = direction;

        Vector3[] tp = track.trackPoints;

        Vector3 p1 = tp[trackSegment];
        Vector3 p2 = tp[trackSegment + 1];
        Vector3 t = p2 - p1;
        float l = t.magnitude;

        t /= l;

        // Inside FixedUpdate, Time.deltaTime yields the fixed step length.
        Vector3 v = speed * Time.deltaTime * dir;

        pos = transform.position;
        pos.y = preY;
        pos = pos + v;

        Vector3 delta = pos - p1;

        float s = Vector3.Dot(delta, t);

        int prevTrackSegment = trackSegment;

        // Example: points (0,0,0),(10,0,0),(10,0,10) and a move to x=12 give s=12>10, so segment 1
        // projects (2,0,0) onto (0,0,1), s=0, snapping to the corner.
        while (s > l)
        {
            s -= l;
            trackSegment++;

            if (trackSegment >= tp.Length - 1)
            {
                trackSegment = 0;
            }

            p1 = tp[trackSegment];
            p2 = tp[trackSegment + 1];
            t = p2 - p1;
            l = t.magnitude;
            t /= l;
            delta = pos - p1;
            s = Vector3.Dot(delta, t);

            // Stops after a full lap back to the starting segment.
            if (prevTrackSegment == trackSegment)
            {
                break;
            }
        }
        delta = t * s;

        delta += p1;

        dir = t;
        pos = delta;

        return s;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        if (!track)
        {
            track = KTerrain.Instance.GetTrackByIndex(KTrack.Index.Middle);
        }
        CalcPointAlongTrack(track, 1f, out position, out direction);

        transform.position = position;
        transform.forward = direction;
    }
}
