using System.Net.Http;
using UnityEngine;

/// <summary>
/// Loads and stores BubbleShooter levels on the level server at Url (GET and POST level/N).
/// </summary>
public class WebLevelsRequest : MonoBehaviour
{
    public static WebLevelsRequest instance;

    public string Url = "http://localhost:8085/";

    static readonly HttpClient client = new HttpClient();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Fetches the level text and loads it into the bubble editor; a level the server lacks
    /// loads as "null".
    /// </summary>
    public void LoadLevel(int level)
    {
        HttpResponseMessage response = client.GetAsync(Url + "level/" + level).Result;
        BubbleShooter.LevelBuilderHandler.Data.LoadWithString(response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "null");
    }

    /// <summary>
    /// Stores json as the level of the editor's current data.
    /// </summary>
    public void SaveLevel(string json)
    {
        client.PostAsync(Url + "level/" + BubbleShooter.LevelBuilderHandler.Data.Level, new StringContent(json)).Result.EnsureSuccessStatusCode();
    }
}
