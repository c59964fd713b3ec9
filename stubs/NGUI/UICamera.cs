/*
 * Stand-in for NGUI's UICamera, the part that turns a touch into events, as a static class of the
 * host (the start program and the tests use it): Find an active object by name or path, Click it
 * as NGUI would deliver a click (the "OnClick" message), Type into a UIInput, and Show the active
 * widgets as text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class UICamera
{
    /// <summary>
    /// The active object with that name, or whose path from its root ends with that path
    /// ("KMainWidget(Clone)/middle/startButton"); the newest such object, or null.
    /// </summary>
    public static GameObject Find(string nameOrPath)
    {
        if (string.IsNullOrEmpty(nameOrPath))
        {
            return null;
        }
        List<GameObject> all = SceneObjects();
        for (int i = all.Count - 1; i >= 0; i--)
        {
            GameObject go = all[i];
            if (!go.activeInHierarchy)
            {
                continue;
            }
            if (go.name == nameOrPath)
            {
                return go;
            }
            string path = PathOf(go.transform, null);
            if (path == nameOrPath || path.EndsWith("/" + nameOrPath))
            {
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// Delivers a click to go as NGUI does: the "OnClick" message to each of its behaviours
    /// (UIEventListener.onClick, UIButton.onClick, UIToggle ...). Only an active object whose
    /// collider, if it has one, is enabled takes clicks; returns whether it took this one.
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Collider collider = go.GetComponent<Collider>();
        if (collider != null && !collider.enabled)
        {
            return false;
        }
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// Sets the value of the UIInput on go (or below it) to text.
    /// </summary>
    public static void Type(GameObject go, string text)
    {
        if (go == null)
        {
            Debug.LogError("UICamera.Type: no object");
            return;
        }
        UIInput input = go.GetComponent<UIInput>();
        if (input == null)
        {
            input = go.GetComponentInChildren<UIInput>();
        }
        if (input == null)
        {
            Debug.LogError("UICamera.Type: no UIInput on " + go.name);
            return;
        }
        input.value = text;
    }

    /// <summary>
    /// One line per active label, sprite and input, depth first in hierarchy order, with its path
    /// from its UIRoot (from its scene root when outside one):
    /// "path: label text", "path [sprite name]", "path [input] value".
    /// </summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in SceneRoots())
        {
            ShowTree(root.transform, null, sb);
        }
        return sb.ToString();
    }

    private static void ShowTree(Transform t, Transform uiRoot, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        UIRoot root = t.GetComponent<UIRoot>();
        if (root != null && root.enabled)
        {
            uiRoot = t;
        }
        else
        {
            string path = null;
            foreach (Component c in t.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (b == null || !b.enabled)
                {
                    continue;
                }
                string text = null;
                if (c is UILabel)
                {
                    text = ": " + ((UILabel)c).text.Replace("\r", "").Replace("\n", "\\n");
                }
                else if (c is UISprite)
                {
                    text = " [sprite " + ((UISprite)c).spriteName + "]";
                }
                else if (c is UIInput)
                {
                    text = " [input] " + ((UIInput)c).value;
                }
                if (text != null)
                {
                    if (path == null)
                    {
                        path = PathOf(t, uiRoot);
                    }
                    sb.Append(path).Append(text).Append('\n');
                }
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            ShowTree(t.GetChild(i), uiRoot, sb);
        }
    }

    // Names from below 'above' (or from the root) down to t, joined by '/'.
    private static string PathOf(Transform t, Transform above)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null && p != above; p = p.parent)
        {
            path = p.name + "/" + path;
        }
        return path;
    }

    // Every object in the scene, oldest first.
    private static List<GameObject> SceneObjects()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Object o in Object.FindObjectsOfType(typeof(GameObject)))
        {
            list.Add((GameObject)o);
        }
        return list;
    }

    // The scene's root objects, oldest first.
    private static List<GameObject> SceneRoots()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject go in SceneObjects())
        {
            if (go.transform.parent == null)
            {
                list.Add(go);
            }
        }
        return list;
    }
}
