/*
 * Places groups of item prefabs at preset local positions and rotations. KItemGroup spawns its
 * objects from KSpawnPool on the first Update after each enable and moves them to its own parent,
 * so they become siblings rather than children. KItemGroup1 instantiates its objects once, keeps
 * them, places them as children again on every enable, and raises CompletedEvent when no children
 * remain. A static helper returns a per-kind counter for coin or star sounds that climbs from 0 to
 * 5 on rapid calls.
 */
using UnityEngine;



public class KItemGroup : MonoBehaviour
{
    public string groupName;

    public string prefabKey;
    public string[] prefabKeys;

    public Vector3[] positions;

    public Vector3[] rotations;

    private GameObject[] gameObjects;

    /// <summary>
    /// Shared temporaries, used only inside Generate.
    /// </summary>
    private static GameObject prefab;

    private bool _isGenerated;

    static GameObject gameObject = null;

    /// <summary>
    /// Needs positions and rotations of equal, non-zero length, otherwise nothing spawns. With
    /// prefabKey set, every slot uses that prefab; otherwise slot i uses prefabKeys[i], so
    /// prefabKeys must be at least as long as positions, and a key with no prefab leaves that slot
    /// as it was.
    /// </summary>
    private void Generate()
    {
        if (positions != null && rotations != null && positions.Length > 0 && positions.Length == rotations.Length)
        {

            if (gameObjects == null)
            {
                gameObjects = new GameObject[positions.Length];
            }

            if (!string.IsNullOrEmpty(prefabKey))
            {
                if (KGameTheme.GetPrefabByName(prefabKey, out prefab))
                {
                    for (int i = 0; i < positions.Length; i++)
                    {
                        gameObjects[i] = gameObject = KSpawnPool.Spawn(prefab, transform, positions[i], Quaternion.Euler(rotations[i]));
                        // Moved to the group's parent after spawning, so disabling the group does
                        // not disable them.
                        gameObject.transform.parent = transform.parent;
                    }
                }
            }
            else
            {
                for (int i = 0; i < positions.Length; i++)
                {
                    if (KGameTheme.GetPrefabByName(prefabKeys[i], out prefab))
                    {
                        gameObjects[i] = gameObject = KSpawnPool.Spawn(prefab, transform, positions[i], Quaternion.Euler(rotations[i]));
                        gameObject.transform.parent = transform.parent;
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        
    }

    void OnDisable()
    {
        // Clearing the flag makes the next enable spawn a fresh set on its first Update.
        _isGenerated = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isGenerated)
        {
            Generate();
            _isGenerated = true;
        }
    }
    private static int _coinSoundIndex;
    private static int _starSoundIndex;
    private static float _coinSoundTime;
    private static float _starSoundTime;


    /// <summary>
    /// Calls less than a second apart step the index, and a longer gap resets it to 0. For example,
    /// calls at 5.0, 5.5 and 5.9 s return 0, 1 and 2, and a call at 8.0 s returns 0. After 5 the
    /// index wraps to 0, and any other name returns -1.
    /// </summary>
    public static int GetGroupSoundIndex(string groupSound)
    {

        if (groupSound == "coin")
        {
            if (Time.time - _coinSoundTime > 1.0f)
            {
                _coinSoundIndex = 0;
            }
            else
            {
                _coinSoundIndex++;
            }

            _coinSoundIndex = _coinSoundIndex % 6;

            _coinSoundTime = Time.time;

            return _coinSoundIndex;
        }
        else if (groupSound == "star")
        {
            if (Time.time - _starSoundTime > 1.0f)
            {
                _starSoundIndex = 0;
            }
            else
            {
                _starSoundIndex++;
            }

            _starSoundIndex = _starSoundIndex % 6;

            _starSoundTime = Time.time;

            return _starSoundIndex;
        }

        return -1;
    }
}



public class KItemGroup1 : MonoBehaviour
{
    public string groupName;

    public string prefabKey;
    public string[] prefabKeys;

    public string[] fixedPrefabKeys;

    public Vector3[] positions;

    public Vector3[] rotations;

    private bool _complete;
    private GameObject[] _gameObjs;

    public static event System.Action<string, int> CompletedEvent;

    /// <summary>
    /// prefabKey wins; otherwise one random entry of prefabKeys is used.
    /// </summary>
    private string GetPrefabKey()
    {
        if (string.IsNullOrEmpty(prefabKey))
        {
            return prefabKeys[Random.Range(0, prefabKeys.Length)];
        }
        return prefabKey;
    }

    void OnEnable()
    {
        if (positions != null && positions.Length > 0)
        {
            if (_gameObjs == null)
            {
                // Objects are created only on the first enable and reused after that. With
                // fixedPrefabKeys, slot i uses fixedPrefabKeys[i]; otherwise one key is picked and
                // every slot shares that prefab.
                _gameObjs = new GameObject[positions.Length];

                if (fixedPrefabKeys.Length > 0)
                {
                    for (int i = 0; i < positions.Length; i++)
                    {
                        GameObject go = KGameTheme.GetPrefabByName(fixedPrefabKeys[i]);
                        _gameObjs[i] = Instantiate(go) as GameObject;
                    }
                }
                else
                {
                    GameObject go = KGameTheme.GetPrefabByName(GetPrefabKey());

                    if (go)
                    {
                        for (int i = 0; i < positions.Length; i++)
                        {
                            _gameObjs[i] = Instantiate(go) as GameObject;
                        }
                    }
                }
            }

            for (int i = 0; i < positions.Length; i++)
            {
                // Slots that were never filled, or whose objects were destroyed, test as null and
                // are skipped.
                if (_gameObjs[i])
                {
                    _gameObjs[i].SetActive(true);
                    _gameObjs[i].transform.parent = transform;
                    _gameObjs[i].transform.localPosition = positions[i];
                    _gameObjs[i].transform.localRotation = Quaternion.Euler(rotations[i]);
                }
            }
        }

        _complete = false;
    }

    void OnDisable()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Fires once per enable, when all children are gone; the count passed is the number of
        // slots, not the number of objects collected.
        if (!_complete)
        {
            if (transform.childCount == 0)
            {
                _complete = true;
                if (CompletedEvent != null)
                {
                    CompletedEvent(groupName, _gameObjs.Length);
                }
            }
        }
    }

    /// <summary>
    /// Editor markers: a cyan wire sphere of radius 1.2 at each slot's world position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        if (positions != null)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                Gizmos.DrawWireSphere(transform.TransformPoint(positions[i]), 1.2f);
            }
        }
    }
}
