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
    /// Loads Resources/Json/level&lt;wantedLevel&gt;; path is not used. Returns the string "null"
    /// when the asset is missing, which LoadWithString checks for.
    /// </summary>
    public static string ReadFile(int wantedLevel, string path)
    {
        string ret = "null";
        try
        {
           var io = Resources.Load("Json/level"+wantedLevel) as TextAsset;
            if(io == null)
            {
                return ret;
            }
            return io.text;
        }
        catch
        {
            return ret;
        }
    }

    public void WritingToFile(string level, string json, string path)
    {
        var file = "level" + level + ".txt";
    }
}
