using System.IO;
using UnityEngine;

/// <summary>
/// Hands out app icon ids.
/// </summary>
public class IconCreator
{
    /// <summary>
    /// One more than the highest IconId (field 9) in ProjectsData/*.txt, so no project has it yet.
    /// </summary>
    public static string GetIcon()
    {
        int max = 0;
        foreach (var file in Directory.GetFiles(Application.dataPath + "/ProjectsData/", "*.txt"))
        {
            var fields = File.ReadAllText(file).Split('^');
            int id;
            if (fields.Length > 9 && int.TryParse(fields[9], out id) && id > max)
            {
                max = id;
            }
        }
        return (max + 1).ToString();
    }
}
