/*
 * Logs an object as indented JSON using Unity's JsonUtility serializer.
 */
using UnityEngine;

public static class JsonDebugger
{
    public static void LogObject(object obj)
    {
        Debug.Log(JsonUtility.ToJson(obj, true));
    }
}
