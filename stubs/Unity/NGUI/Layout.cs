// Stand-in for NGUI's layout: the grid lays its children out by cell size and sorting, the
// scroll view holds its scroll bars, NGUITools adds children from prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Sorting { None, Custom }

    public Sorting sorting = Sorting.None;
    public float cellWidth = 200f;
    public bool hideInactive = true;
    public bool repositionNow;
    public Comparison<Transform> onCustomSort;

    /// <summary>The children that take part, in the grid's sorting order.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform)
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        switch (sorting)
        {
            case Sorting.Custom: if (onCustomSort != null) Stable(list, onCustomSort); break;
        }
        return list;
    }

    static void Stable(List<Transform> list, Comparison<Transform> comparison)
    {
        Transform[] sorted = list.ToArray();
        int[] order = new int[sorted.Length];
        for (int i = 0; i < order.Length; i++) order[i] = i;
        Array.Sort(order, (a, b) => { int c = comparison(sorted[a], sorted[b]); return c != 0 ? c : a.CompareTo(b); });
        list.Clear();
        foreach (int i in order) list.Add(sorted[i]);
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    /// <summary>Places the children on the grid's cells.</summary>
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            Vector3 pos = list[i].localPosition;
            list[i].localPosition = new Vector3(cellWidth * i, 0, pos.z);
        }
    }

    void Start() { Reposition(); }

    void Update() { if (repositionNow) Reposition(); }
}

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar verticalScrollBar;
    public Vector2 scrollPosition;

    public void ResetPosition()
    {
        scrollPosition = Vector2.zero;
        if (verticalScrollBar != null) verticalScrollBar.value = 0f;
    }

    public void Scroll(float delta) { scrollPosition.y += delta; }
}

public static class NGUITools
{
    /// <summary>A copy of the prefab under the parent, at its origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        Transform t = go.transform;
        t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }
}
