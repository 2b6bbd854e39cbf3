/*
 * Adds Transform and GameObject extension methods that search or retag a whole hierarchy by tag.
 * Each one walks GetComponentsInChildren<Transform>, which includes the parent itself and, by
 * default, only active objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MonoHelper
{
    /// <summary>
    /// Returns the first match in the order GetComponentsInChildren yields, which can be the parent
    /// itself.
    /// </summary>
    public static Transform FindChildWithTag(this Transform parent, string tag)
    {
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        foreach (Transform t in children)
        {
            if (t.tag == tag)
            {
                return t;
            }
        }

        return null;
    }
    /// <summary>
    /// Returns null rather than an empty array when nothing matches, so callers must check for
    /// null.
    /// </summary>
    public static Transform[] FindChildrenWithTag(this Transform parent, string tag)
    {
        List<Transform> childrenFound = new List<Transform>();
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        foreach (Transform t in children)
        {
            if (t.tag == tag)
            {
                childrenFound.Add(t);
            }
        }
        if(childrenFound.Count > 0)
        {
            return childrenFound.ToArray();
        }

        return null;
    }
    public static void ChangeTagRecursively(this GameObject parent, string tag)
    {
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        foreach (Transform t in children)
        {
            t.gameObject.tag = tag;
        }
    }
}
