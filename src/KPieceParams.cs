/*
 * Holds inspector data for one kind of track piece: its model, type and token, the game and scene
 * objects to spawn, and the possible follow-on pieces for each direction. KPiece reads it when a
 * piece is created and when it spawns children.
 */
using UnityEngine;
using System;

#region KPieceParams
public class KPieceParams : MonoBehaviour
{
    #region NextParams
    [Serializable]
    public class NextParams
    {
        public Vector3      position;
        public Vector3      rotation;
        public KPiece.Index pieceIndex;
        public string       nextLevelName;
        public float        nextLevelRatio;
        public KPieceParams nextLevelPieceParams;
        public KPieceParams[] pieceParamsArray;

        /// <summary>
        /// Each read rolls anew. A next-level piece wins when it is set, named and unlocked, and
        /// Random.value falls below nextLevelRatio; with 0.25 that is about one read in four.
        /// Otherwise one entry of pieceParamsArray is chosen at random, or null if the array is
        /// empty.
        /// </summary>
        public KPieceParams pieceParams { 
            get {
                if (nextLevelPieceParams && !String.IsNullOrEmpty(nextLevelName) && UnityEngine.Random.value < nextLevelRatio && KLevelManager.Instance.CheckLevelUnlock(nextLevelName))
                    return nextLevelPieceParams;
                if (pieceParamsArray.Length == 1)
                    return pieceParamsArray[0];
                if (pieceParamsArray.Length == 0)
                    return null;
                return pieceParamsArray[UnityEngine.Random.Range(0, pieceParamsArray.Length)];
            }
        }
    }
    #endregion
    #region SpawnParams
    [Serializable]
    public class SpawnParams
    {
        public String    prefabKey;
        public Vector3[] positions;
        public Vector3[] rotations;
    }
    #endregion
    public string             pieceName;
    /// <summary>
    /// When set, SpawnGame picks one of the three game spawn arrays at random.
    /// </summary>
    public bool               randomLevel;
    /// <summary>
    /// When set, children of this piece are generated normally even during a bonus game.
    /// </summary>
    public bool               noBounsPiece;
    public GameObject         pieceModel;
    public KPiece.Type        pieceType;
    public KPiece.Token       pieceToken;
    public NextParams[]       nextParamsArray;
    public SpawnParams[]      gameSpawnParamsArray;
	public SpawnParams[]      gameSpawnParams1Array;
	public SpawnParams[]      gameSpawnParams2Array;
    public SpawnParams[]      sceneSpawnParamsArray;

    #region Unity
    void OnEnable()
    {
    }
    #endregion
}
#endregion
