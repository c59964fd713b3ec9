/*
 * Keeps one item shown under this object and swaps it each time the object is enabled. The item is
 * either a star, whose level comes from the purchased star item, or a key from prefabNameArray,
 * taken in order or at random. Instances are cached per prefab key in _reuseDict, so a later
 * enable with the same key reactivates the earlier copy instead of instantiating a new one. After
 * placement, a random draw against showProbability or an online-config value may hide the item.
 * While enabled, FixedUpdate watches a detector object or the player, and within transformDistance
 * during a transform phase it swaps the item for the objectKeyToTransform prefab, optionally with
 * an effect attached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class KItemGenerator : MonoBehaviour
{
    /// <summary>
    /// Star_Category ignores prefabNameArray; UseArray_Category reads it, but an empty array also
    /// falls back to the star path in OnEnable.
    /// </summary>
    public enum GeneratorCategory
    {
        UseArray_Category,
        Star_Category,
    }

    public string[] prefabNameArray;

    public GeneratorCategory itemCategoryToGenerate;

    public bool isRandomGenerate;

    public string objectKeyToTransform;

    public bool transformActive;

    /// <summary>
    /// Radius in world units around the detector or the player within which the swap to
    /// objectKeyToTransform happens.
    /// </summary>
    public float transformDistance = 50f;

    /// <summary>
    /// Set once a swap has happened and cleared in OnEnable, so each enable allows at most one
    /// swap.
    /// </summary>
    private bool _activeObjectChangingNow;

    /// <summary>
    /// current index of the prefab array
    /// </summary>
    private int _currentIndex;

    /// <summary>
    /// The item currently shown; it is deactivated, not destroyed, before another one takes its
    /// place, so it stays cached in _reuseDict.
    /// </summary>
    private GameObject _currentGameObject;

    private Vector3 _originalScale;

    /// <summary>
    /// whether the object need to reuse
    /// </summary>
    private Dictionary<string, GameObject> _reuseDict = new Dictionary<string, GameObject>();

    //show effect when pet transform skill
    public float distanceForTransform_Pet = 10f;
    /// <summary>
    /// Effect attached to the swapped item on the first swap near the detector; on later swaps
    /// FixedUpdate reactivates the same instance.
    /// </summary>
    public GameObject effectObjectForPetTransformSkill;
    private GameObject _theEffectObject;
    private bool _needShowTransformEffect;

    /// <summary>
    /// Chance in 0..1 that the item stays visible: 1 always keeps it, and 0 always hides it, unless
    /// canAffectByOnlinePara hands the decision to the server value.
    /// </summary>
    public float showProbability = 1f;

    /// <summary>
    /// When set, showProbability can no longer hide the item, and the same random draw is compared
    /// with the online value probabilityForActivityEvent instead.
    /// </summary>
    public bool canAffectByOnlinePara;

    void Awake()
    {
        _currentIndex = 0;
        _originalScale = Vector3.one;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        _activeObjectChangingNow = false;
        _needShowTransformEffect = false;

        GameObject nextObject = null;
        string nextObjectKey = string.Empty;
        // Star level comes from the purchased star item and defaults to 1 when that item is
        // missing, so level 3 gives the key starLevel3.
        if (itemCategoryToGenerate == GeneratorCategory.Star_Category || prefabNameArray.Length <= 0)
        {
            KPurchasingItem star = KPurchasingItemManager.Instance.GetPurchasingItemByName("PurchasingStar");
            int i = star != null ? star.currentItemLevel : 1;
            //object key
            string key = "starLevel" + i;
            nextObjectKey = key;
            nextObject = KGameTheme.GetPrefabByName(key);
        }
        else if (itemCategoryToGenerate == GeneratorCategory.UseArray_Category)
        {
            if (!isRandomGenerate)
            {
                nextObjectKey = prefabNameArray[_currentIndex];
                nextObject = KGameTheme.GetPrefabByName(nextObjectKey);
                // Advance and wrap: with 3 names, successive enables use indices 0, 1, 2, 0.
                _currentIndex = _currentIndex + 1 >= prefabNameArray.Length ? 0 : _currentIndex + 1;
            }
            else
            {
                int newIndex = UnityEngine.Random.Range(0, prefabNameArray.Length);
                // A repeat of the last index is bumped one step, with wrapping, only when there
                // are more than two names; with one or two names a repeat can stand.
                if (newIndex == _currentIndex && prefabNameArray.Length > 2)
                {
                    newIndex = newIndex + 1 >= prefabNameArray.Length ? 0 : newIndex + 1;
                }
                _currentIndex = newIndex;
                nextObjectKey = prefabNameArray[_currentIndex];
                nextObject = KGameTheme.GetPrefabByName(nextObjectKey);
            }
        }

        // No prefab for the key: the current item stays as it is and the probability checks are
        // skipped.
        if (nextObject == null)
        {
            return;
        }

        if (_currentGameObject != null)
        {
            KItemCollectable lastCollect = _currentGameObject.GetComponent<KItemCollectable>();
            if (lastCollect != null)
            {
                KFuncMagnet.Instance.RemoveObjectFromAbsorbArray(lastCollect);
            }
            _currentGameObject.SetActive(false);
        }

        GameObject reuseGameObject = null;
        // Each key maps to one cached instance. An entry whose object has since been destroyed
        // compares equal to null under Unity's rules, so it is removed and replaced by a fresh
        // instance.
        bool canReuse = _reuseDict.TryGetValue(nextObjectKey, out reuseGameObject);

        if (canReuse)
        {
            _currentGameObject = reuseGameObject;
            if (reuseGameObject == null)
            {
                _reuseDict.Remove(nextObjectKey);
                _currentGameObject = Instantiate(nextObject) as GameObject;
                _reuseDict.Add(nextObjectKey, _currentGameObject);
            }
        }
        else
        {
            _currentGameObject = Instantiate(nextObject) as GameObject;
            _reuseDict.Add(nextObjectKey, _currentGameObject);
        }
        _currentGameObject.SetActive(true);
        // Applied to both new and reused instances, so every shown item sits at the generator's
        // origin with unit scale.
        _currentGameObject.transform.parent = transform;
        _currentGameObject.transform.localPosition = Vector3.zero;
        _currentGameObject.transform.localScale = Vector3.one;

        // One draw serves both checks. For example, showProbability 0.3 with rand 0.5 hides the
        // item, while rand 0.2 keeps it.
        float rand = UnityEngine.Random.Range(0f, 1f);
        if (rand > showProbability || showProbability == 0f)
        {
            if (!canAffectByOnlinePara)
            {
                _currentGameObject.SetActive(false);
            }
        }
        // Read on every enable; a server value of 0 hides the item whenever canAffectByOnlinePara
        // is set.
        float probilityFromServer = KUtils.ToFloat(KConfig.Instance.GetOnlineConfig("probabilityForActivityEvent"));
        if (canAffectByOnlinePara)
        {
            if (rand > probilityFromServer || probilityFromServer == 0f)
            {
                _currentGameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        // Hides the attached effect while the generator is off; the effect object itself is kept
        // for reuse.
        if (_theEffectObject != null)
        {
            _theEffectObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        // When a detector object exists it is the only reference point: the player check below is
        // skipped for that step even if the detector is out of range.
        if (KFuncBonusStar.Instance && KFuncBonusStar.Instance.detectTransformObject != null)
        {
            Vector3 dis = KFuncBonusStar.Instance.detectTransformObject.transform.position - transform.position;
            if (dis.magnitude < transformDistance && transformActive && KFuncBonusStar.Instance.isObjectTransformingNow)
            {
                if (effectObjectForPetTransformSkill != null)
                {
                    if (_theEffectObject == null)
                    {
                        // The effect is created after the swap, inside TransformObjcetNow, so it
                        // can be parented to the new item.
                        _needShowTransformEffect = true;
                    }
                    else
                    {
                        _theEffectObject.SetActive(true);
                    }
                }
                TransformObjcetNow();
            }

            return;
        }

        KPlayer player = KPlayer.Instance;
        if (player)
        {
            // Player path: same distance rule, but no effect handling.
            if ((player.PlayerPosition - transform.position).magnitude < transformDistance && transformActive && KFuncBonusStar.Instance.isObjectTransformingNow)
            {
                TransformObjcetNow();
            }
        }


    }

    /// <summary>
    /// Swaps the current item for the objectKeyToTransform prefab through the same cache as
    /// OnEnable; it runs at most once per enable, because _activeObjectChangingNow stays set until
    /// the next OnEnable.
    /// </summary>
    private void TransformObjcetNow()
    {
        if (_activeObjectChangingNow || objectKeyToTransform == null)
        {
            return;
        }

        // A missing prefab returns before the flag is set, so the swap is tried again on later
        // physics steps.
        GameObject prefabObject = KGameTheme.GetPrefabByName(objectKeyToTransform);

        if (prefabObject == null)
        {
            return;
        }

        _activeObjectChangingNow = true;
       
        if (_currentGameObject != null)
        {
            KItemCollectable lastCollect = _currentGameObject.GetComponent<KItemCollectable>();
            if (lastCollect != null)
            {
                KFuncMagnet.Instance.RemoveObjectFromAbsorbArray(lastCollect);
            }
            _currentGameObject.SetActive(false);
        }

        GameObject reuseGameObject = null;
        bool canReuse = _reuseDict.TryGetValue(objectKeyToTransform, out reuseGameObject);

        if (canReuse)
        {
            _currentGameObject = reuseGameObject;
            if (reuseGameObject == null)
            {
                _reuseDict.Remove(objectKeyToTransform);
                _currentGameObject = Instantiate(prefabObject) as GameObject;
                _reuseDict.Add(objectKeyToTransform, _currentGameObject);
            }
        }
        else
        {
            _currentGameObject = Instantiate(prefabObject) as GameObject;
            _reuseDict.Add(objectKeyToTransform, _currentGameObject);
        }
        _currentGameObject.SetActive(true);
        _currentGameObject.transform.parent = transform;
        _currentGameObject.transform.localPosition = Vector3.zero;
        _currentGameObject.transform.localScale = Vector3.one;

        // Only one effect instance is ever made per generator, and it stays under the first
        // swapped item it was attached to.
        if (_needShowTransformEffect && _theEffectObject == null)
        {
            _theEffectObject = TransformUtils.Instantiate(effectObjectForPetTransformSkill, _currentGameObject.transform);
        }
    }
}
