/*
 * Keeps a singleton registry of player characters. Prefabs and model prefabs are loaded from
 * Resources on first request and cached per name in one dictionary, with model entries keyed by
 * name plus "Model". SpawnPlayer reuses one instance per name, activating it or instantiating it
 * once, and DespawnPlayer only deactivates it. Fixed name tables link fathers to children and
 * families. Awake must run before other calls, since it sets Instance and resets the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class KPlayerManager : MonoBehaviour
{
    /// <summary>
    /// Cache entry for one name; a player entry uses playerPrefab and playerObj, a model entry only
    /// playerModel.
    /// </summary>
    class PlayerParams
    {
        public KPlayer playerObj;
        public KPlayer playerPrefab;
        public KPlayerModel playerModel;

        public PlayerParams()
        {
        }

        /// <summary>
        /// Reactivates and returns the existing instance, otherwise clones the prefab once and
        /// keeps the clone; returns null when neither is set. A destroyed instance tests false, so
        /// a new clone replaces it.
        /// </summary>
        public KPlayer SpawnPlayer()
        {
            if (playerObj)
            {
                playerObj.gameObject.SetActive(true);
            }
            else if (playerPrefab)
            {
                playerObj = GameObject.Instantiate(playerPrefab) as KPlayer;
            }

            return playerObj;
        }

        /// <summary>
        /// Returns false when no live instance exists.
        /// </summary>
        public bool DespawnPlayer()
        {
            if (playerObj)
            {
                playerObj.gameObject.SetActive(false);
                return true;
            }

            return false;
        }
    }

    public static KPlayerManager Instance;

    Dictionary<string, PlayerParams> _playerParamsDictionary = new Dictionary<string, PlayerParams>();
    private string[] fatherNames = { "Player_01", "Player_03", "Player_05", "Player_07", "Player_09", "Player_10", "Player_11" };
    private string[] childNames = { "Player_02", "Player_04", "Player_06", "Player_08", "Player_12", "Player_13" };
    private string[] allPlayerNames = { "Player_01", "Player_03", "Player_05", "Player_07", "Player_09", "Player_10", "Player_11", "Player_02", "Player_04", "Player_06", "Player_08", "Player_12", "Player_13", };
	/// <summary>
	/// Comma-separated family groups; Player_09 and Player_10 are single-member entries, giving
	/// seven groups.
	/// </summary>
	string[] familys= { "Player_01,Player_02"
                        , "Player_03,Player_04"
                        , "Player_05,Player_06"
                        , "Player_07,Player_08"
                        , "Player_09", "Player_10"
                        , "Player_11,Player_12,Player_13" };
    /// <summary>
    /// Child and father pairs in that order, e.g. Player_02 then Player_01.
    /// </summary>
    private string[] familyNames={ "Player_02", "Player_01"
                        , "Player_04", "Player_03"
                        , "Player_06", "Player_05"
                        , "Player_08", "Player_07"
                        , "Player_12", "Player_11"};

    KCharacterPropertyItem playerPro;
    KPlayerModel kPlayerModel;

    public GameObject GetPlayerModelPrefab(string playerName)
    {
        PlayerParams cachedPlayerParams;
        // Model entries use the key name + "Model" so they never collide with player entries.
        if (!_playerParamsDictionary.TryGetValue(playerName + "Model", out cachedPlayerParams))
        {
            KPlayerModel playerModelPrefab = Resources.Load<KPlayerModel>("Prefabs/PlayerModels/" + playerName + "Model");
            cachedPlayerParams = new PlayerParams();
            cachedPlayerParams.playerModel = playerModelPrefab;
            _playerParamsDictionary.Add(playerName + "Model", cachedPlayerParams);
        }
        return cachedPlayerParams.playerModel.gameObject;
    }

    /// <summary>
    /// 获取进化的人物模型
    /// </summary>
    public GameObject GetPlayerModelWithAdvance(string playerName, int advance = -1)
    {
        PlayerParams cachedPlayerParams;
        if (!_playerParamsDictionary.TryGetValue(playerName + "Model", out cachedPlayerParams))
        {
            KPlayerModel playerModelPrefab = Resources.Load<KPlayerModel>("Prefabs/PlayerModels/" + playerName + "Model");
            cachedPlayerParams = new PlayerParams();
            cachedPlayerParams.playerModel = playerModelPrefab;
            _playerParamsDictionary.Add(playerName + "Model", cachedPlayerParams);
        }

        // An advance of -1 means use the character's current evolution level from its purchase
        // item.
        if (advance == -1)
        {
            playerPro = KPurchasingItemManager.Instance.GetPurchasingItemByName(playerName) as KCharacterPropertyItem;
            advance = playerPro.current_evolution_level;
        }
        // Each call instantiates a new model copy; only the prefab is cached, and the field keeps
        // the latest copy.
        kPlayerModel = (GameObject.Instantiate(cachedPlayerParams.playerModel.gameObject) as GameObject).GetComponent<KPlayerModel>();
        kPlayerModel.Init(advance);
        return kPlayerModel.gameObject;
    }

    //获取所有父名字
    public string[] GetFatherNames()
    {
        return fatherNames;
    }

    //随机获取父名字
    public string GetAFatherName()
    {
        // Random.Range with int bounds excludes the maximum, so every index it returns is valid.
        return fatherNames[UnityEngine.Random.Range(0, fatherNames.Length)];
    }

    //获取所有子名字
    public string[] GetChildNames()
    {
        return childNames;
    }

    //随机获取子名字
    public string GetAChildName()
    {
        int ran = UnityEngine.Random.Range(0, childNames.Length);
        return childNames[ran];
    }

    //获取所有人物名字
    public string[] getAllPlayerNames(bool clone = true)
    {
        // Without cloning, callers get the internal array and changes to it alter the manager's
        // list.
        if (clone)
        {
            return (string[])allPlayerNames.Clone();
        }
        else
        {
            return allPlayerNames;
        }
    }

    /// <summary>
    /// 获取所在家庭，逗号分隔
    /// </summary>
	public string GetFamily(string memberName)
	{
        // Substring match returns the first group containing the name, e.g. "Player_12" gives
        // "Player_11,Player_12,Player_13".
        for (int i = 0; i < familys.Length; i++)
        {
            if (familys[i].IndexOf(memberName) != -1)
            {
                return familys[i];
            }
        }
        return string.Empty;
	}

    // 通过父亲角色名字，获取孩子，逗号分隔
    public string GetChiclNameByFatherName(string fatherName)
    {
        switch (fatherName)
        {
            case "Player_01":
                return "Player_02";
            case "Player_03":
                return "Player_04";
            case "Player_05":
                return "Player_06";
            case "Player_07":
                return "Player_08";
            case "Player_11":
                return "Player_12,Player_13";
            // Player_09, Player_10 and unknown names have no child.
            default:
                return string.Empty;
        }
    }

    public string GetFatherNameByChildName(string childName)
    {
        switch (childName)
        {
            case "Player_02":
                return "Player_01";
            case "Player_04":
                return "Player_03";
            case "Player_06":
                return "Player_05";
            case "Player_08":
                return "Player_07";
            case "Player_12":
            // Both children of Player_11 map back to it.
            case "Player_13":
                return "Player_11";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the internal array, not a copy.
    /// </summary>
    public string[] getPickFimalyNames()
    {
        return familyNames;
    }

    /// <summary>
    /// 获取预设
    /// </summary>
    public KPlayer GetPlayerPrefab(string playerName)
    {
        PlayerParams cachedPlayerParams;
        if (!_playerParamsDictionary.TryGetValue(playerName, out cachedPlayerParams))
        {
            KPlayer playerPrefab = Resources.Load<KPlayer>("Prefabs/Players/" + playerName);
            cachedPlayerParams = new PlayerParams();
            cachedPlayerParams.playerPrefab = playerPrefab;
            // The entry is stored under the prefab's own playerName, so later lookups hit the
            // cache only when that equals the requested name.
            _playerParamsDictionary.Add(playerPrefab.playerName.ToString(), cachedPlayerParams);
        }

        return cachedPlayerParams.playerPrefab;
    }

    /// <summary>
    /// 激活
    /// </summary>
    public KPlayer SpawnPlayer(string playerName)
    {
        PlayerParams cachedPlayerParams;
        if (!_playerParamsDictionary.TryGetValue(playerName, out cachedPlayerParams))
        {
            KPlayer playerPrefab = Resources.Load<KPlayer>("Prefabs/Players/" + playerName);
            cachedPlayerParams = new PlayerParams();
            cachedPlayerParams.playerPrefab = playerPrefab;
            _playerParamsDictionary.Add(playerPrefab.playerName.ToString(), cachedPlayerParams);
        }

        // Spawning goes through the cached entry, so repeated calls for one name yield the same
        // instance.
        return cachedPlayerParams.SpawnPlayer();
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public bool DespawnPlayer(string playerName)
    {
        PlayerParams cachedPlayerParams;
        // Names never spawned or fetched have no entry, so nothing is hidden and false is
        // returned.
        if (_playerParamsDictionary.TryGetValue(playerName, out cachedPlayerParams))
        {
            return cachedPlayerParams.DespawnPlayer();
        }

        return false;
    }

    void Awake()
    {
        Instance = this;
        // Replaces the field initializer's dictionary, dropping any cached entries.
        _playerParamsDictionary = new Dictionary<string, PlayerParams>();
    }

}
