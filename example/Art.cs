using System;
using UnityEngine;

/// <summary>
/// What the scene files and the asset folders would hold: objects made in code and blank placeholder art.
/// </summary>
public static class Art
{
    /// <summary>A blank square sprite (block sprites are 256 px at 100 px a unit).</summary>
    public static Sprite Blank(int px = 256, float pixelsPerUnit = 100)
    {
        return Sprite.Create(new Texture2D(px, px), new Rect(0, 0, px, px), new Vector2(0.5f, 0.5f), pixelsPerUnit);
    }

    public static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A UI object (its transform is a RectTransform).</summary>
    public static GameObject Ui(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>A prefab: kept out of the scene (no lifecycle, not found, not hit) and only Instantiate'd.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = StandIn.MakeAsset(new GameObject(name));
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>A child of a prefab.</summary>
    public static GameObject Part(GameObject prefab, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(prefab.transform, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }
}
