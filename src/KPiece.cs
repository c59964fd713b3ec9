/*
 * Builds and maintains a chain of track pieces ahead of and behind the player's current piece.
 * Each piece is a GameObject that is created inactive, given a KPieceParams and a parent piece,
 * and then activated. Start fills it with the piece model, its KTrack components and pooled game
 * and scene objects; pieces deeper than 2 queue those objects instead of spawning them at once.
 * Update drains the queues one item per frame. Every 0.2 to 0.4 seconds it also compares the
 * piece's depth with KTerrain's current piece: it despawns pieces that fell behind and spawns
 * children on the current path, switching to bonus params while KTerrain reports a bonus game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#region KPiece
public class KPiece : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Used as slot numbers for _nextPieces and _tracks. Left to Down take the values 0 to 4, which
    /// fit the kMaxTrack slots; None and Start lie outside that range and cannot be used as slot
    /// indexes.
    /// </summary>
    public enum Index {
        None = -1,
        Left,
        Middle,
        Right,
        Up,
        Down,
        Start = 16,
    }
    public enum Token {
        Along,
        Gravity,
        Sensor,
        Ropeway,
        Water,
    }
    /// <summary>
    /// Tri3 is set to 4 explicitly, so the value 3 has no name.
    /// </summary>
    public enum Type {
        Sin,
        Bil,
        Tri,
        Tri3 = 4,
    }
    #endregion
    /// <summary>
    /// One deferred pool spawn: a prefab plus a local position and Euler rotation, placed under the
    /// Game or Scene container when its queue is drained.
    /// </summary>
    struct SpawnParams
    {
        public GameObject prefabObj;
        public Vector3    position;
        public Vector3    rotation;
    }
    /// <summary>
    /// Size of the per-direction slot arrays, covering Index values 0 to 4.
    /// </summary>
    const int kMaxTrack = 5;

    // piece params
    int          _pieceDepth;
    string       _pieceName;
    Token        _pieceToken;
    Type         _pieceType;
    KPieceParams _pieceParams;
    KPiece       _prevPiece;
    /// <summary>
    /// Set once children have been generated, so Update generates them only once per activation;
    /// OnEnable clears it.
    /// </summary>
    bool         _generateNext;

    // next pieces
    KPiece[] _nextPieces = new KPiece[kMaxTrack];

    // tracks
    KTrack[] _tracks = new KTrack[kMaxTrack];

    // game spawn params
    Queue<SpawnParams> _gameSpawnParams = new Queue<SpawnParams>();

    // scene spawn params
    Queue<SpawnParams> _sceneSpawnParams = new Queue<SpawnParams>();

    // bouns game or ori game
    bool _miniGamePiece;
    /// <summary>
    /// Together with _miniGamePiece, holds KTerrain's mini game and bonus game flags as sampled in
    /// Start; they record which mode this piece belongs to.
    /// </summary>
    bool _bounsGamePiece;

    // last update time for improving performance
    float _lastUpdateTime;

    /// <summary>
    /// Cached in Awake, so it stays null until the object is first activated.
    /// </summary>
    Transform _transform;

    #region Properties
    public string pieceName {
        get { return _pieceName; }
    }
    public int pieceDepth {
        get { return _pieceDepth; }
    }
    public Token pieceToken {
        get { return _pieceToken; }
    }
    public Type pieceType {
        get { return _pieceType; }
    }
    public KPieceParams pieceParams {
        get {
            return _pieceParams;
        }
        // A null value is ignored, which keeps the earlier params and the cached name, token and
        // type. A piece that never gets params stays inert, because Start and GenerateNextPieces
        // both check _pieceParams.
        private set {
            if (value != null) {
                _pieceParams = value;

                // properties
                _pieceName  = value.pieceName;
                _pieceToken = value.pieceToken;
                _pieceType  = value.pieceType;
            }
        }
    }
    public KPiece prevPiece {
        get {
            return _prevPiece;
        }
        // Depth is derived from the parent. A root made by GeneratePiece has depth 0, and each
        // generated child is one deeper, e.g. 0, then 1, then 2.
        private set {
            _prevPiece = value;
            _pieceDepth = value._pieceDepth + 1;
        }
    }
    public KPiece[] nextPieces {
        get { return _nextPieces; }
    }
    public KTrack[] tracks {
        get { return _tracks; }
    }
    #endregion
    #region << Querys >>
    /// <summary>
    /// Returns the track that SpawnTrack registered for that slot, or the Middle track when the
    /// slot is empty. The result is still null if no Middle track exists either.
    /// </summary>
    public KTrack GetTrackByIndex(KTrack.Index trackIndex)
    {
        KTrack track = _tracks[(int)trackIndex];
        return track ? track : _tracks[(int)KPiece.Index.Middle];
    }
    /// <summary>
    /// Uses the same Middle fallback for child pieces. KTerrain.TranslateNextPiece advances through
    /// this, so a missing side branch continues down the Middle child.
    /// </summary>
    public KPiece GetPieceByIndex(KTrack.Index trackIndex)
    {
        KPiece piece = _nextPieces[(int)trackIndex];
        return piece ? piece : _nextPieces[(int)KPiece.Index.Middle];
    }
    /// <summary>
    /// Walks the parent chain starting at this piece itself. It returns true when prevPiece is this
    /// piece or any ancestor, so Update extends only the current piece and its descendants.
    /// </summary>
    bool IsPrevPiece(KPiece prevPiece)
    {
        KPiece piece = this;
        while (piece)
        {
            if (piece == prevPiece)
                return true;
            piece = piece._prevPiece;
        }
        return false;
    }
    #endregion
    #region << Commands >>
    /// <summary>
    /// Creates up to four children, one each for Middle, Left, Right and Up; Down is never
    /// generated here. Each child is picked at random from the nextParamsArray entries tagged with
    /// that direction. For a piece at depth 3 the children are named M_4, L_4, R_4 and U_4.
    /// </summary>
    void GenerateNextPieces()
    {
        if (!_pieceParams)
            return;

        // generate next pieces
        KPieceParams.NextParams[] nextParamsArray;
        KPieceParams.NextParams   nextParams;
        // FindAll returns an empty array, not null, when no entry matches, so a direction with no
        // entries is simply skipped.
        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Middle; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "M_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            // The object stays inactive while its params and parent are assigned. Its Awake and
            // OnEnable therefore run only after pieceParams and prevPiece are set, and Start sees
            // both.
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            // The offset is given in this piece's local space and converted through its transform.
            // Children share this piece's parent, so pieces sit side by side rather than nested
            // inside each other.
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            // Reading pieceParams rolls its random choice at this moment, which may pick a
            // next-level piece.
            piece.pieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);

            _nextPieces[(int)Index.Middle] = piece;
        }

        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Left; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "L_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);

            _nextPieces[(int)Index.Left] = piece;
        }

        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Right; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "R_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);

            _nextPieces[(int)Index.Right] = piece;
        }

        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Up; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "U_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);

            _nextPieces[(int)Index.Up] = piece;
        }
    }
    /// <summary>
    /// Places children the same way as the parameterless version, driven by this piece's own
    /// nextParamsArray, but every child gets nextPieceParamss instead of its rolled params. The
    /// rolled params are stored in KTerrain.originalPieceParams. When several directions exist, the
    /// last one written (Up, if present) remains there, and it is what Update later passes in when
    /// a bonus game ends.
    /// </summary>
    private void GenerateNextPieces(KPieceParams nextPieceParamss)
    {
        if (!_pieceParams)
            return;

        // generate next pieces
        KPieceParams.NextParams[] nextParamsArray;
        KPieceParams.NextParams  nextParams;
        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Middle; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "M_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextPieceParamss;
            KTerrain.Instance.originalPieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);
            _nextPieces[(int)Index.Middle] = piece;
        }

        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Left; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "L_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextPieceParamss;
            KTerrain.Instance.originalPieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);
            _nextPieces[(int)Index.Left] = piece;
        }

        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Right; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "R_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextPieceParamss;
            KTerrain.Instance.originalPieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);
            _nextPieces[(int)Index.Right] = piece;
        }

        nextParamsArray = Array.FindAll(_pieceParams.nextParamsArray, (p) => { return p.pieceIndex == Index.Up; });
        if (nextParamsArray.Length > 0) {
            // random select a piece params
            nextParams = nextParamsArray[UnityEngine.Random.Range(0, nextParamsArray.Length)];

            string objectName = "U_" + (_pieceDepth + 1);
            GameObject obj = new GameObject(objectName);
            obj.SetActive(false);

            // set the piece attributes
            Transform transform = obj.transform;
            transform.parent        = _transform.parent;
            transform.localPosition = _transform.TransformPoint(nextParams.position);
            transform.localRotation = _transform.rotation * Quaternion.Euler(nextParams.rotation);

            // add piece component
            KPiece piece = obj.AddComponent<KPiece>();
            piece.pieceParams = nextPieceParamss;
            KTerrain.Instance.originalPieceParams = nextParams.pieceParams;
            piece.prevPiece = this;

            obj.SetActive(true);
            _nextPieces[(int)Index.Up] = piece;
        }
    }
    /// <summary>
    /// Returns every pooled child of the Game and Scene containers to KSpawnPool, then destroys the
    /// piece. The loops take child 0 repeatedly, so they depend on KSpawnPool.Despawn detaching it
    /// from the container. Child pieces are siblings rather than children, so each is left to its
    /// own Update.
    /// </summary>
    void Despawn()
    {
        Transform transform = _transform.Find("Game");
        while (transform.childCount > 0)
            KSpawnPool.Despawn(transform.GetChild(0));

        transform = _transform.Find("Scene");
        while (transform.childCount > 0)
            KSpawnPool.Despawn(transform.GetChild(0));

        Destroy(gameObject);
    }
    /// <summary>
    /// Creates the Game container and spawns each game prefab at its listed local positions.
    /// Objects spawn at once, or are queued for UpdateGameSpawn when queueSpawn is true.
    /// </summary>
    void SpawnGame(bool queueSpawn)
    {
        // create game objects parent
        GameObject gameObj = new GameObject("Game");
        gameObj.transform.parent = _transform;
        gameObj.transform.localPosition = Vector3.zero;
        gameObj.transform.localRotation = Quaternion.identity;
        gameObj.transform.localScale = Vector3.one;

		KPieceParams.SpawnParams[] spawnParamsArray;
		if (_pieceParams.randomLevel) {
			// Range(0, 3) yields 0, 1 or 2 with equal chance: 1 picks gameSpawnParams1Array, 2
			// picks gameSpawnParams2Array and 0 the base array. Each set is therefore used about
			// one time in three.
			int difficulty = UnityEngine.Random.Range(0, 3);
			if (difficulty == 1) {
				spawnParamsArray = _pieceParams.gameSpawnParams1Array;
			}
			else if (difficulty == 2) {
				spawnParamsArray = _pieceParams.gameSpawnParams2Array;
			}
			else {
				spawnParamsArray = _pieceParams.gameSpawnParamsArray;
			}
		}
		else {
			spawnParamsArray = _pieceParams.gameSpawnParamsArray;
		}

        foreach (KPieceParams.SpawnParams spawnParams in spawnParamsArray)
        {
            GameObject prefabObj;

            // Keys with no prefab in the current theme are skipped without notice. The length of
            // positions sets the count, and rotations is read at the same index, so it must be at
            // least as long.
            if (KGameTheme.GetPrefabByName(spawnParams.prefabKey, out prefabObj))
            {
                int count = spawnParams.positions.Length;
                for (int i = 0; i < count; i++)
                {
                    if (queueSpawn)
                    {
                        _gameSpawnParams.Enqueue( new SpawnParams {
                            prefabObj = prefabObj,
                            position  = spawnParams.positions[i],
                            rotation  = spawnParams.rotations[i]
                        });
                    }
                    else
                    {
                        KSpawnPool.Spawn(prefabObj,
                                       gameObj.transform,
                                       spawnParams.positions[i],
                                       Quaternion.Euler(spawnParams.rotations[i]));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Creates the Scene container and spawns scenery with quality filtering. Unlike SpawnGame, it
    /// may drop individual positions at random.
    /// </summary>
    void SpawnScene(bool queueSpawn)
    {
        // create scene objects parent
        GameObject sceneObj = new GameObject("Scene");
        sceneObj.transform.parent = _transform;
        sceneObj.transform.localPosition = Vector3.zero;
        sceneObj.transform.localRotation = Quaternion.identity;
        sceneObj.transform.localScale = Vector3.one;

        int ignoreCullingLayer        = LayerMask.NameToLayer("Ignore Culling");
        int onlyHighQualityLayer      = LayerMask.NameToLayer("Only High Quality");
        int deviceLevel               = KQuality.DeviceLevel;
        // The chance of keeping each position whose prefab is not on the ignore-culling layer,
        // e.g. 0.6 keeps about six in ten. It is 1.0 when no KQuality instance exists.
        float spawnFrameRate          = KQuality.Instance ? KQuality.Instance.spawnFrameRate : 1.0f;

        foreach (KPieceParams.SpawnParams spawnParams in _pieceParams.sceneSpawnParamsArray)
        {
            GameObject prefabObj;

            if (KGameTheme.GetPrefabByName(spawnParams.prefabKey, out prefabObj))
            {
                int count = spawnParams.positions.Length;
                // The layer tests look at the prefab but run once per position, so the random drop
                // applies to each placement separately.
                for (int i = 0; i < count; i++)
                {
                    // do not spawn only high quality prefab on medium device
                    if (prefabObj.layer == onlyHighQualityLayer && deviceLevel != 2)
                        continue;

                    // if prefab is ignore culling then spawn it, or else we random spawn
                    if ((prefabObj.layer == ignoreCullingLayer) || UnityEngine.Random.value < spawnFrameRate)
                    {
                        if (queueSpawn)
                        {
                            _sceneSpawnParams.Enqueue(new SpawnParams {
                                prefabObj = prefabObj,
                                position  = spawnParams.positions[i],
                                rotation  = spawnParams.rotations[i]
                            });
                        }
                        else
                        {
                            KSpawnPool.Spawn(prefabObj,
                                           sceneObj.transform,
                                           spawnParams.positions[i],
                                           Quaternion.Euler(spawnParams.rotations[i]));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Instantiates the visual model and registers its KTrack components by trackIndex. It prefers
    /// a theme prefab with the same name as the model and falls back to the model itself. Only
    /// components on the model's root object are found, and two with the same index leave the last
    /// one.
    /// </summary>
    void SpawnTrack()
    {
        // spawn piece model
        if (_pieceParams.pieceModel)
        {
            GameObject prefabObj;

            if (!KGameTheme.GetPrefabByName(_pieceParams.pieceModel.name, out prefabObj))
                prefabObj = _pieceParams.pieceModel;

            // piece model object
            GameObject pieceObj = Instantiate(prefabObj) as GameObject;
            pieceObj.transform.parent        = _transform;
            pieceObj.transform.localPosition = Vector3.zero;
            pieceObj.transform.localRotation = Quaternion.identity;

            // hide piece mesh
            if (!_pieceParams.enabled)
            {
                // A disabled KPieceParams component leaves the piece and its tracks working but
                // hides every renderer in the model.
                foreach (Renderer renderer in pieceObj.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = false;
                }
            }

            // find the track
            KTrack[] tracks = pieceObj.GetComponents<KTrack>();
            foreach (KTrack track in tracks)
            {
                _tracks[(int)track.trackIndex] = track;
            }
        }
    }
    /// <summary>
    /// Spawns at most one queued game object per call, so a queue of 30 items takes 30 frames. The
    /// Game container is looked up by name on each call.
    /// </summary>
    void UpdateGameSpawn()
    {
        if (_gameSpawnParams.Count > 0)
        {
            Transform gameTransfrom = _transform.Find("Game");
            SpawnParams spawnParams = _gameSpawnParams.Dequeue();
            KSpawnPool.Spawn(spawnParams.prefabObj, gameTransfrom, spawnParams.position, Quaternion.Euler(spawnParams.rotation));
        }
    }
    /// <summary>
    /// The Scene counterpart of UpdateGameSpawn, spawning one item per frame under the Scene
    /// container.
    /// </summary>
    void UpdateSceneSpawn()
    {
        if (_sceneSpawnParams.Count > 0)
        {
            Transform gameTransfrom = _transform.Find("Scene");
            SpawnParams spawnParams = _sceneSpawnParams.Dequeue();
            KSpawnPool.Spawn(spawnParams.prefabObj, gameTransfrom, spawnParams.position, Quaternion.Euler(spawnParams.rotation));
        }
    }
    #endregion
    #region << Static Commands >>
    /// <summary>
    /// Creates a root piece with no parent, so its depth stays 0; KTerrain uses it for the guide,
    /// initial and mini game pieces. The same inactive-then-active order lets Start see the params.
    /// </summary>
    public static KPiece GeneratePiece(KPieceParams pieceParams, Vector3 position)
    {
        GameObject obj = new GameObject(pieceParams.pieceName);
        obj.SetActive(false);
        obj.transform.position = position;

        // add piece component
        KPiece piece = obj.AddComponent<KPiece>();
        piece.pieceParams = pieceParams;

        obj.SetActive(true);

        return piece;
    }
    #endregion
    #region << Unity >>
    void Awake()
    {
        _transform = transform;
    }
    /// <summary>
    /// The flags are sampled only here, so a piece keeps belonging to the mode that was active when
    /// it started.
    /// </summary>
    void Start()
    {
        _miniGamePiece  = KTerrain.Instance.miniGame;
        _bounsGamePiece = KTerrain.Instance.bounsGame;

        // Depths 0 to 2 spawn everything in this frame. From depth 3 on, objects go through the
        // queues and appear over later frames.
        if (_pieceParams)
        {
            // spawn objects
            SpawnGame(_pieceDepth > 2);
            SpawnScene(_pieceDepth > 2);
            SpawnTrack();
        }
    }
    void OnEnable()
    {
        // Cleared on each activation, so a re-enabled piece can generate children again.
        _generateNext = false;
    }
    void OnDisable()
    {

    }
    /// <summary>
    /// The spawn queues advance on every frame; the rest of the method is throttled.
    /// </summary>
    void Update()
    {
        UpdateGameSpawn();
        UpdateSceneSpawn();

        if (Time.time - _lastUpdateTime < 0.3f)
            return;

        // The next full pass comes 0.2 to 0.4 s later, and the jitter keeps pieces from all
        // running on the same frame. For example, at time 10.0 with a jitter of +0.05 the stored
        // value is 10.05, and the check passes again from 10.35.
        _lastUpdateTime = Time.time + UnityEngine.Random.Range(-0.1f, 0.1f);

        // Only pieces of the active mode are managed. Normal pieces simply wait during a mini
        // game, while mini game pieces are despawned once it ends.
        if (KTerrain.Instance.miniGame == _miniGamePiece)
        {
            int maxPieceDepth = KTerrain.Instance.maxPieceDepth;
            int minPieceDepth = KTerrain.Instance.minPieceDepth;
            // With the current piece at depth 5 and backwardDepth 1, the minimum is 4, so a piece
            // at depth 3 is removed. With forwardDepth 1, the maximum is 6, so the current piece
            // spawns children at depth 6, and those stop because 6 is not below 6.
            if (_pieceDepth < minPieceDepth)
            {
                Despawn();
                return;
            }
            else if (!_generateNext && _pieceDepth < maxPieceDepth && IsPrevPiece(KTerrain.Instance.currPiece))
            {
                // use bouns pieces only in bouns game and when current piece is not noBounsPiece
                if (KTerrain.Instance.bounsGame && !_pieceParams.noBounsPiece)
                {
                    if (_bounsGamePiece)
                    {
                        // A piece spawned during the bonus keeps the bonus going while any of its
                        // next entries lists candidate params. When none does, the bonus game ends
                        // and its children are built from KTerrain.originalPieceParams, which
                        // returns to the normal track.
                        bool bounsPiece = false;
                        foreach (KPieceParams.NextParams subParams in _pieceParams.nextParamsArray)
                        {
                            if (subParams.pieceParamsArray.Length > 0)
                            {
                                bounsPiece = true;
                                break;
                            }
                        }
                        if (!bounsPiece)
                        {
                            KTerrain.Instance.EndBounsGame();
                            GenerateNextPieces(KTerrain.Instance.originalPieceParams);
                        }
                        else
                        {
                            GenerateNextPieces();
                        }
                    }
                    else
                    {
                        // this piece was not spawned in bouns game, so start with the bouns piece params
                        GenerateNextPieces(KTerrain.Instance.bounsPieceParams);
                    }
                }
                else
                {
                    GenerateNextPieces();
                }

                // Set whichever branch ran, even when no entry matched, so generation is attempted
                // once per activation.
                _generateNext = true;
                return;
            }
        }
        else
        {
            if (_miniGamePiece)
            {
                Despawn();
                return;
            }
        }
    }
    #endregion
}
#endregion
