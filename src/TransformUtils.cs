/*
 * Helpers that copy a prefab under a parent transform, optionally through KSpawnPool, plus
 * hierarchy paths and a parent-chain component search. The plain overloads reapply the prefab's
 * local pose after parenting. The linked overloads create the copy at the world pose the prefab's
 * local pose would have under parent and then keep or drop the parent.
 */
using System;
using UnityEngine;

public class TransformUtils
{
    public TransformUtils()
    {
    }

    public static T Instantiate<T>(T prefab, Transform parent) where T : Component
    {
        // This overload has no null check on prefab.
        T t = UnityEngine.Object.Instantiate(prefab) as T;

        // Copying the name drops the "(Clone)" suffix that Instantiate adds.
        t.name = prefab.name;

        t.transform.parent = parent;
        // Set after parenting, so the copy has the prefab's local pose relative to parent.
        t.transform.localPosition = prefab.transform.localPosition;
        t.transform.localRotation = prefab.transform.localRotation;
        t.transform.localScale = prefab.transform.localScale;

        return t;
    }

    public static T Instantiate<T>(T prefab, Transform parent, bool linked) where T : Component
    {
        if (prefab)
        {
            // parent must not be null; the world pose is read from it before creation.
            Vector3 position = parent.TransformPoint(prefab.transform.localPosition);
            Quaternion rotation = parent.rotation * prefab.transform.localRotation;
            T t = UnityEngine.Object.Instantiate(prefab, position, rotation) as T;

            // Setting transform.parent keeps the world pose, so the copy lands in the same place
            // either way; linked only decides whether it follows parent afterwards.
            t.transform.parent = linked ? parent : null;

            return t;
        }
        return null;
    }

    public static T Instantiate<T>(T prefab, Transform parent, bool linked, bool pooled) where T : Component
    {
        if (prefab)
        {
            Vector3 position = parent.TransformPoint(prefab.transform.localPosition);
            Quaternion rotation = parent.rotation * prefab.transform.localRotation;
            T t = pooled ? KSpawnPool.Spawn(prefab, position, rotation) : UnityEngine.Object.Instantiate(prefab, position, rotation) as T;

            t.transform.parent = linked ? parent : null;

            return t;
        }
        return null;
    }

    public static GameObject Instantiate(GameObject prefab, Transform parent = null)
    {
        if (prefab)
        {
            GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;

            instance.name = prefab.name;

            instance.transform.parent = parent;
            instance.transform.localPosition = prefab.transform.localPosition;
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;

            return instance;
        }
        return null;
    }

    public static GameObject Instantiate(GameObject prefab, Transform parent, bool linked)
    {
        if (prefab)
        {
            Vector3 position = parent.transform.TransformPoint(prefab.transform.localPosition);
            Quaternion rotation = parent.transform.rotation * prefab.transform.localRotation;
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;

            go.transform.parent = linked ? parent : null;

            return go;
        }
        return null;
    }

    public static GameObject Instantiate(GameObject prefab, Transform parent, bool linked, bool pooled)
    {
        if (prefab)
        {
            Vector3 position = parent.transform.TransformPoint(prefab.transform.localPosition);
            Quaternion rotation = parent.transform.rotation * prefab.transform.localRotation;
            GameObject go = pooled ? KSpawnPool.Spawn(prefab, position, rotation) : UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;

            go.transform.parent = linked ? parent : null;

            return go;
        }
        return null;
    }

    public static void Instantiate(GameObject prefab, Transform parent, bool linked, bool pooled, ref GameObject GORef, Vector3 postion, bool collected)
    {
        if (prefab)
        {
            if (collected)
            {
                // With collected, the object already in GORef goes to KSpawnPool.Despawn before
                // being replaced.
                if (GORef)
                    KSpawnPool.Despawn(GORef);
            }

            // GORef is replaced whenever prefab is non-null; a null prefab leaves it untouched.
            GORef = !pooled ? UnityEngine.Object.Instantiate(prefab) as GameObject : KSpawnPool.Spawn(prefab);
            // Only linked copies are parented and given the prefab's scale and the passed local
            // position; unlinked ones get none of these.
            if (linked)
            {
                GORef.transform.parent = linked ? parent : null;
                GORef.transform.localScale = prefab.transform.localScale;
                GORef.transform.localPosition = postion;
            }
        }
    }
    /// <summary>
    /// Returns the path to the transform object.
    /// </summary>

    static public string GetPath(Transform transform)
    {
        // Recurses to the root first, so root A with child B gives "/A/B"; a null transform gives
        // an empty string.
        return transform ? GetPath(transform.parent) + "/" + transform.name : string.Empty;
    }

    /// <summary>
    /// Returns the specified component by looking at this object and all of its parents all the way up to the root.
    /// </summary>

    static public T FindComponentInThisOrParents<T>(Transform transform) where T : Component
    {
        // Checks this transform, then each parent up to the root; null when none has a T.
        for (Transform trans = transform; trans != null; trans = trans.parent)
        {
            T comp = trans.GetComponent<T>();
            if (comp)
                return comp;
        }
        return null;
    }
}
