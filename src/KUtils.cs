/*
 * Bit and half-word helpers for int and long, string parsing extensions that fall back to
 * defaults, and a depth-first child search by name.
 */
using System;
using UnityEngine;

public static class KUtils
{
    /// <summary>
    /// C# masks the shift count, so index 32 on an int, or 64 on a long, tests bit 0.
    /// </summary>
    public static bool GetBit(int source, int index)
    {
        return ((source & (1 << index)) == 0) ? false : true;
    }

    public static bool GetBit(long source, int index)
    {
        return ((source & (1L << index)) == 0) ? false : true;
    }

    /// <summary>
    /// source is passed by value; only result receives the changed value.
    /// </summary>
    public static void SetBit(int source, int index, bool value, out int result)
    {
        result = value ? source | (1 << index) : source & ~(1 << index);
    }

    public static void SetBit(long source, int index, bool value, out long result)
    {
        result = value ? source | (1L << index) : source & ~(1L << index);
    }

    public static byte GetHighByte(short intval)
    {
        return (byte)(intval >> 8);
    }

    public static byte GetLowByte(short intval)
    {
        return (byte)(intval);
    }

    public static int GetHighWord(int intval)
    {
        // The arithmetic shift and short cast keep the sign: 0x80000001 gives -32768.
        return (short)(intval >> 16);
    }

    public static int GetLowWord(int intval)
    {
        // The short cast sign-extends: 0x0001FFFF gives -1.
        return (short)(intval);
    }

    public static int SetHighShort(short high, int intval)
    {
        // Replaces the high half: high 2 with intval 0x00030005 gives 0x00020005.
        return (high << 16) + (intval & 0xFFFF);
    }

    public static int SetLowShort(short low, int intval)
    {
        return (low & 0xFFFF) + ((intval >> 16) << 16);
    }

    public static int ToInt(this string value)
    {
        int r = 0;
        // A failed parse gives 0 here, 0 in ToFloat and false in ToBoolean, without throwing.
        int.TryParse(value, out r);
        return r;
    }

    public static float ToFloat(this string value)
    {
        float r = 0;
        float.TryParse(value, out r);
        return r;
    }

    public static bool ToBoolean(this string value)
    {
        bool r = false;
        bool.TryParse(value, out r);
        return r;
    }

   public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    public static bool IsNullOrWhiteSpace(this string value)
    {
        return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
    }

    /// <summary>
    /// Pre-order search: each child is tested before its own descendants and before later siblings,
    /// so a deeper match under an earlier child beats a later direct child. With like set, any name
    /// containing searchName matches.
    /// </summary>
    public static Transform GetChildByName(Transform parent, string searchName, bool like = false)
    {
        if (parent == null)
        {
            return null;
        }

        foreach (Transform child in parent)
        {
            if (child.name == searchName || (like && child.name.IndexOf(searchName) != -1))
            {
                return child;
            }

            Transform found = GetChildByName(child, searchName, like);

            if (found != null)
            {
                return found;
            }
        }

        return null;
    }


}
