using UnityEngine;

#if UNITY_IPHONE
using UnityEngine.iOS;
#endif

#region KTerrain

public class KTerrain : MonoBehaviour
{
    #region Static Members
    public static KTerrain Instance;
    #endregion
    #region Public Members
    public int   forwardDepth             = 1;
    public int   backwardDepth            = 1;
    public Vector3        initPiecePosition     = new Vector3(0,0,0);
    public KPieceParams   guidePieceParams;
    public KPieceParams   initPieceParams;

    public KPieceParams[] miniGamePieceParams;
    public Vector3[]      miniGamePiecePositions;

    public KPieceParams[] bounsGamePieceParams;
    #endregion
    #region Private Members
    bool _bounsGame;
    bool _miniGame;

    KPiece        _currentPiece;

    KPiece        _miniGamePiece;

    KPiece        _bounsPiece;
    KPieceParams  _bounsPieceParams;
    KPieceParams  _originalPieceParams;
    #endregion

    #region Properties
    public bool bounsGame {
        get { return _bounsGame; }
    }
    public bool miniGame {
        get { return _miniGame; }
    }
    public int maxPieceDepth {
        get { return currPiece.pieceDepth + forwardDepth; } 
    }
    public int minPieceDepth {
        get { return currPiece.pieceDepth - backwardDepth; }
    }
    public KPiece currPiece {
        get { return _miniGame ? _miniGamePiece : _currentPiece; }
        set {
            if (_miniGame)
                _miniGamePiece = value;
            else
                _currentPiece = value;
        }
    }
    public KPieceParams bounsPieceParams {
        get { return _bounsPieceParams; }
    }
    public KPieceParams originalPieceParams {
        get { return _originalPieceParams; }
        set { _originalPieceParams = value; }
    }
    #endregion

    #region << Querys >>
    public KTrack GetTrackByIndex(KTrack.Index trackIndex)
    {
        return currPiece.GetTrackByIndex(trackIndex);
    }
    #endregion
    #region << Commands >>
    public bool TranslateNextPiece(KTrack.Index trackIndex)
    {
        KPiece nextPiece = currPiece.GetPieceByIndex(trackIndex);
        if (nextPiece != null)
        {
            currPiece = nextPiece;
            return true;
        }

        return false;
    }
    public void BeginMiniGame(int index)
    {
        _miniGame = true;
        _miniGamePiece  = KPiece.GeneratePiece(miniGamePieceParams[index - 1], miniGamePiecePositions[index - 1]);
    }
    public void EndMiniGame()
    {
        _miniGame = false;
        _miniGamePiece  = null;
    }
    public void BeginBounsGame(int index)
    {
        _bounsGame       = true;
        _bounsPieceParams = bounsGamePieceParams[index];
    }
    public void EndBounsGame()
    {
        _bounsGame = false;
    }
    #endregion
    #region Unity
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // only add guide piece once
        if (!KUser.gameGuided && guidePieceParams)
        {    
            _currentPiece = KPiece.GeneratePiece(guidePieceParams, initPiecePosition);
        }
        // generate init piece
        else if (initPieceParams)
        {
            _currentPiece = KPiece.GeneratePiece(initPieceParams, initPiecePosition);
        }
    }
    void OnEnable()
    {

    }
    void OnDisable()
    {

    }
    void Update()
    {
    }
    void OnGUI()
    {
    }
    #endregion
}
#endregion
