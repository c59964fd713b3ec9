/*
 * Subclass of KTrack that adds nothing, so it behaves as a plain lane path.
 */
using UnityEngine;

public class KTrackMusic : KTrack {
}
