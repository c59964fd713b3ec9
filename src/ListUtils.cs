/*
 * IList extensions for emptiness checks, end access and random picks, plus stack use where Push
 * and Pop work on the last element.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ListUtils
{
    /// <summary>
    /// 判断集合是否为空或沒有成员
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IList<T> list)
    {
        if (list != null && list.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 获取集合中第一个成员
    /// </summary>
    public static T FirstObject<T>(this IList<T> list)
    {
        // No count check, so an empty list fails in the indexer; LastObject likewise.
        return list[0];
    }

    /// <summary>
    /// 获取集合中最后一个成员
    /// </summary>
    public static T LastObject<T>(this IList<T> list)
    {
        return list[list.Count - 1];
    }

    /// <summary>
    /// 获取集合中随机一个的成员
    /// </summary>
    public static T AnyObject<T>(this IList<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }
        else
        {
            // Integer Random.Range excludes Count, so every index from 0 to Count - 1 can come up.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }

    /// <summary>
    /// 删除集合中最后一个成员
    /// </summary>
    public static T RemoveLast<T>(this IList<T> list)
    {
        // An empty list returns default(T); for value types this matches a stored default, so it
        // cannot signal emptiness.
        int index = list.Count - 1;
        if (index >= 0)
        {
            T t = list[index];
            list.RemoveAt(index);
            return t;
        }
        return default(T);
    }

    /// <summary>
    /// 入栈
    /// </summary>
    public static void Push<T>(this IList<T> list, T item)
    {
        list.Add(item);
    }

    /// <summary>
    /// 出栈
    /// </summary>
    public static T Pop<T>(this IList<T> list)
    {
        // Same behavior as RemoveLast.
        int index = list.Count - 1;
        if (index >= 0)
        {
            T t = list[index];
            list.RemoveAt(index);
            return t;
        }
        return default(T);
    }
}
