/*
 * Gathers timestamped log lines in a shared static StringBuilder, which Save hands whole to
 * KFileUtils.WriteLog. Save does not empty it, so every save writes everything logged so far.
 * LogObject skips the buffer and prints to the Unity console, recursing into Hashtable values and
 * ArrayList items.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;

public static class KLog
{
   
    public static StringBuilder _logStringBuilder = new StringBuilder();

    public static void Clear()
    {
        
    }
    
    /// <summary>
    /// Each line is the current-culture timestamp, " [log] " and the message; a null message throws
    /// on ToString.
    /// </summary>
    public static void Log(object message)
    {
        _logStringBuilder.Append(DateTime.Now.ToString());
        _logStringBuilder.Append(" [log] ");
        _logStringBuilder.AppendLine(message.ToString());
    }

    public static void Log(object message, string target)
    {
        _logStringBuilder.Append(DateTime.Now.ToString());
        _logStringBuilder.Append(string.Format(" [{0}] ", target));
        _logStringBuilder.AppendLine(message.ToString());
    }

    public static void LogError(object message)
    {
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
    }

    public static void LogWarning(object message)
    {
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
    }

    public static void LogObject(object obj)
    {
        if (obj == null)
        {
            return;
        }
        else if (obj is Hashtable)
        {
            Hashtable ht = (Hashtable)obj;
            foreach (DictionaryEntry entry in ht)
            {
                // Each key is printed before its value, which may expand into more lines.
                Debug.Log(entry.Key);

                LogObject(entry.Value);
            }
        }
        else if (obj is ArrayList)
        {
            ArrayList al = (ArrayList)obj;
            foreach (object item in al)
            {
                LogObject(item);
            }
        }
        else
        {
            Debug.Log(obj);
        }
    }

    public static void Save()
    {
        KFileUtils.WriteLog(_logStringBuilder.ToString());
    }
}
