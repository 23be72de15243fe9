/*
 * Singleton that holds the level file I/O. ReadFile loads a level's JSON text from a folder or
 * from Resources, and WritingToFile writes level<level>.txt into a folder, overwriting any
 * existing file.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public class SaveAndReadFromFile : MonoBehaviour
{
    public Text MessegeDisplayText;
    public static SaveAndReadFromFile instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Reads path + level&lt;wantedLevel&gt;.txt; without a path, Resources/Json/level&lt;wantedLevel&gt;.
    /// Returns the string "null" when the file is missing, which LoadWithString checks for.
    /// </summary>
    public static string ReadFile(int wantedLevel, string path)
    {
        string ret = "null";
        try
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Any I/O exception here, including a missing file, ends in the catch, which
                // returns "null".
                return System.IO.File.ReadAllText(path + "level" + wantedLevel + ".txt");
            }
           var textAsset = Resources.Load("Json/level"+wantedLevel) as TextAsset;
            if(textAsset == null)
            {
                return ret;
            }
            return textAsset.text;
        }
        catch
        {
            return ret;
        }
    }

    public void WritingToFile(string level, string json, string path)
    {
        // The path is concatenated directly, so it must end with a separator; callers pass folders
        // ending in "/".
        var file = "level" + level + ".txt";
        System.IO.File.WriteAllText(path + file, json);
    }
}
