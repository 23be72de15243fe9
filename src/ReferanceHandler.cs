using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared sprites and prefabs of the scene, and a pool of prefab copies handed out by Get.
/// </summary>
public class ReferanceHandler : MonoBehaviour
{
    public static ReferanceHandler instance;
    public Sprite EditorEmpty, Box, IceBlock, JellyFrame, Ice, Lock, Cloud;
    public Sprite[] MissionKey;
    public Sprite BallQuestion, BallCream, BallBlock, BallIce, BallSpike;
    public Sprite[] Balls;
    public GameObject ScoreText;
    Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Gives back an inactive copy of prefab made earlier, or a new copy when every one is in use.
    /// </summary>
    public static GameObject Get(GameObject prefab)
    {
        List<GameObject> copies;
        if (!instance.pool.TryGetValue(prefab, out copies))
        {
            copies = new List<GameObject>();
            instance.pool[prefab] = copies;
        }
        copies.RemoveAll(c => c == null);
        foreach (var copy in copies)
        {
            if (!copy.activeSelf)
            {
                return copy;
            }
        }
        var go = Instantiate(prefab);
        copies.Add(go);
        return go;
    }
}
