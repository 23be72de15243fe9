/*
 * Stores a level's three score thresholds, its move limits and the main and sub type of every
 * level-builder grid cell in a SimpleJSON object, under the keys s3, s2, s1, mmax, mmin and a
 * nested "g" grid. Save, SaveToPath and LoadWithString fill the shared Json field, and SaveToCopy
 * writes whatever that field holds. Level files are named level<Level>.txt and are written and
 * read through SaveAndReadFromFile. When LevelBuilderHandler reports FromWeb, saving and loading
 * go through WebLevelsRequest instead.
 */
using UnityEngine;
using SimpleJSON;

public class LevelData  
{
    public int Level;
    public int ScoreThree;
    public int ScoreTwo;
    public int ScoreOne;
    /// <summary>
    /// Both move limits stay at 100 until LoadWithString overwrites them from the "mmax" and "mmin"
    /// keys.
    /// </summary>
    public int MovesMax = 100;
    public int MovesMin = 100;

    /// <summary>
    /// Set by Save or SaveToPath, or by parsing in LoadWithString. SaveToCopy writes it unchanged,
    /// so one of those must run first.
    /// </summary>
    public JSONClass Json;

    public void Save()
    {
        Json = new JSONClass();
        Json["s3"] = ScoreThree.ToString();
        Json["s2"] = ScoreTwo.ToString();
        Json["s1"] = ScoreOne.ToString();
        Json["mmax"] = MovesMax.ToString();
        Json["mmin"] = MovesMin.ToString();

        foreach (var cell in BubbleShooter.LevelBuilderGrid.instance.AllCells)
        {
            if (cell != null)
            {
                // Each non-null cell becomes an entry keyed by IndexX, then IndexY, with the value
                // "main-sub". For example, a cell at (3,5) with MainType 2 and SubType 4 is stored
                // as g["3"]["5"] = "2-4".
                Json["g"][cell.IndexX.ToString()][cell.IndexY.ToString()] = cell.MainType.ToString() + "-" + cell.SubType.ToString();
            }
        }

        // Local levels are written to Resources/Json/ under the data path, while web levels are
        // handed to WebLevelsRequest as a JSON string.
        if (!BubbleShooter.LevelBuilderHandler.instance.FromWeb)
        {
            SaveAndReadFromFile.instance.WritingToFile(Level.ToString(), Json.ToString(), Application.dataPath + "/Resources/Json/");
        }
        else
        {
            WebLevelsRequest.instance.SaveLevel(Json.ToString());
        }
    }

    /// <summary>
    /// Builds the same JSON as Save but always writes a file. The path is appended directly to
    /// Application.dataPath, so it should start with a separator.
    /// </summary>
    public void SaveToPath(string path)
    {
        Json = new JSONClass();
        Json["s3"] = ScoreThree.ToString();
        Json["s2"] = ScoreTwo.ToString();
        Json["s1"] = ScoreOne.ToString();
        Json["mmax"] = MovesMax.ToString();
        Json["mmin"] = MovesMin.ToString();

        foreach (var cell in BubbleShooter.LevelBuilderGrid.instance.AllCells)
        {
            if (cell != null)
            {
                Json["g"][cell.IndexX.ToString()][cell.IndexY.ToString()] = cell.MainType.ToString() + "-" + cell.SubType.ToString();
            }
        }

        SaveAndReadFromFile.instance.WritingToFile(Level.ToString(), Json.ToString(), Application.dataPath + path);

    }

    public void SaveToCopy(string path)
    {
        SaveAndReadFromFile.instance.WritingToFile(Level.ToString(), Json.ToString(), Application.dataPath + path);
    }

    public void Load(int level, bool isEditor)
    {
        if (!BubbleShooter.LevelBuilderHandler.instance.FromWeb)
        {
            var data = SaveAndReadFromFile.ReadFile(Level, Application.dataPath + "/Resources/Json/");
            LoadWithString(data);

        }
        else
        {
            WebLevelsRequest.instance.LoadLevel(level);
        }
    }

    public bool LoadFromPath(int level, bool isEditor, string path)
    {
        var data = SaveAndReadFromFile.ReadFile(Level, Application.dataPath + path);
        return LoadWithString(data);
        
    }

    public bool LoadWithString(string data)
    {
        // ReadFile returns the literal string "null" when no level text is found, and that case
        // stops here before parsing.
        if (data == "null")
        {
            Debug.Log(" null level");
            return false;
        }

        Json = JSON.Parse(data).AsObject;
        ScoreThree = int.Parse(Json["s3"].Value);
        ScoreTwo = int.Parse(Json["s2"].Value);
        ScoreOne = int.Parse(Json["s1"].Value);
        MovesMax = int.Parse(Json["mmax"].Value);
        MovesMin = int.Parse(Json["mmin"].Value);

        //------------------------- Spawn Grid and All the cells-----------------------
        foreach (var cell in BubbleShooter.LevelBuilderGrid.instance.AllCells)
        {
            if (cell != null)
            {
                // Reverses the "main-sub" encoding used by Save: "2-4" splits on '-' into main
                // type 2 and sub type 4.
                var mainType = int.Parse(Json["g"][cell.IndexX.ToString()][cell.IndexY.ToString()].Value.Split('-')[0]);
                var subType = int.Parse(Json["g"][cell.IndexX.ToString()][cell.IndexY.ToString()].Value.Split('-')[1]);

                cell.SetMainType(mainType);
                cell.SetSubType(subType);
            }
        }
        return true;
    }

   
}
