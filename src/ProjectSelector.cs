/*
 * Persistent singleton that, on Awake, parses the '^'-separated "config" text asset into project
 * settings. It then attaches the override component for the configured game type, activates the
 * listed objects and loads the Map scene after one second. Static helpers work through the same
 * instance to do project setup in the editor. They copy a project's record from ProjectsData into
 * Resources/config.txt, rewrite the package attribute in the Android manifest, and copy the game
 * type's level folder into Resources/Json. They also save and read project records as <id>.txt and
 * start Android builds. The field order written by SaveProjectData must match the indices read by
 * LoadDataInternal.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProjectSelector : MonoBehaviour
{
    public static ProjectSelector instance;
    public Acc GameAcount;
    public GameType CurrentGameType;
    public int ProjectId;
    public int VersionCode;
    public string GuiType;
    public string GuiId;
    public string BubblesId;
    public string ItemsId;
    public string PathId;
    public string BackgroundId;
    public int MaxLevels;

    public string ProductName;
    public string PackageIdAndroid;
    public string ChartboostId;
    public string ChartboostSecret;
    public string GoogleIAP;

    public int compileAll;
    [HideInInspector]
    public string IconId;

    public GameObject[] EnableAfterConfigLoad;
    public string PackageFind;

    /// <summary>
    /// Order matters: SaveProjectData stores the account as its int value in field 11, and
    /// LoadDataInternal casts it back.
    /// </summary>
    public enum Acc
    {
        cp,
        blmths,
        blmthsgames,
        matchpuzzlegame,
        matchgamesblast
    }

    /// <summary>
    /// The int value is stored in field 12 and also indexes the folders array in CopyLevels, so the
    /// members must keep this order.
    /// </summary>
    public enum GameType
    {
        NON,
        BubbleShooter,
        BlockBlast,
        BrickShooter,
        MatchThreeA
    }

    static string[] compenyName = new string[]
        { "bubble shooter",
            "blast matchs",
            "blast matchs games",
            "match puzzle game",
            "match games blast" };

    void Awake()
    {
        // Must be set first, because LoadDataInternal writes every setting through the static
        // instance.
        instance = this;
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The config text asset must exist in Resources, because its text is read directly.
        var textAsset = Resources.Load("config") as TextAsset;
        LoadDataInternal(textAsset.text);
        // Runs after the config is parsed, so it sees CurrentGameType from config.txt.
        AddOverideEventsByGameType();
        // These objects are activated only after the settings are loaded.
        for (int i = 0; i < EnableAfterConfigLoad.Length; i++)
        {
            EnableAfterConfigLoad[i].SetActive(true);
        }
        StartCoroutine(OnFinishInit());

       
    }

    /// <summary>
    /// Waits one second, then replaces the scene with Map. DontDestroyOnLoad keeps this object
    /// alive through that load.
    /// </summary>
    IEnumerator OnFinishInit()
    {
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("Map");
    }
    
    public static string BundleId()
    {
        return Application.bundleIdentifier;
    }

    /// <summary>
    /// The game types are exclusive, so at most one override component is added, and NON adds none.
    /// </summary>
    private void AddOverideEventsByGameType()
    {
        if (CurrentGameType == GameType.BlockBlast)
        {
            gameObject.AddComponent<BlockBlast.BloackBlastOverRideEvents>();
        }
        if (CurrentGameType == GameType.BrickShooter)
        {
            gameObject.AddComponent<BrickShooter.BrickShooterOverrideEvents>();
        }
        if (CurrentGameType == GameType.BubbleShooter)
        {
            gameObject.AddComponent<BubbleShooter.BubbleShooterOverrideEvents>();
        }
        if (CurrentGameType == GameType.MatchThreeA)
        {
            gameObject.AddComponent<MatchThree.MatchThreeOverRideEvents>();
        }
    }

    void OnEnable()
    {
    }

    public void SetInstance()
    {
        instance = this;
    }

    public string GetIapKey()
    {
        // Reads through the static instance rather than this object.
        return instance.GoogleIAP;
    }

    public static void SetScenes()
    {
    }

    public static void SetUpProject()
    {
        // Copies ProjectsData/<ProjectId>.txt over Resources/config.txt, which Awake loads as
        // "config" on the next run. Then it writes PackageIdAndroid into the Android manifest.
        MoveConfig(instance.ProjectId.ToString());
        ChangePackageApplovin();
    }

    static void ChangePackageApplovin()
    {

        string file = "AndroidManifest.xml";
        string Path = Application.dataPath + "/Plugins/Android/";
        string fullPath = Path+file;

        string AllData = File.ReadAllText(fullPath);
        string package = string.Empty;
        string end = string.Empty;
        // Finds the first package=" in the manifest. package keeps the text up to and including
        // the opening quote, and the inner loop walks to the closing quote. end keeps the rest
        // from that quote on, so only the old value is replaced: package="com.old.app" becomes
        // package="<PackageIdAndroid>".
        for (int i = 9; i < AllData.Length; i++)
        {
            if ( AllData.Substring(i,9).Equals("package=\""))
            {
                package = AllData.Substring(0, i + 9);
                i = i + 9;
                for (; AllData[i] != '\"'; i++) ;
                end = AllData.Substring(i, AllData.Length - i);
                break;
            }
        }
        string newData = package + instance.PackageIdAndroid + end;
        File.WriteAllText(fullPath, newData);
    }

    static void MoveConfig(string projectId)
    {
        
        try
        {
            string file = projectId + ".txt";
            string sourcePath = Application.dataPath + "/ProjectsData/";
            

            string fileConfig = "config.txt";
            string destenationFolder = Application.dataPath + "/Resources/";

            string fullSourcePath = sourcePath + file;
            string fullDestenationPath = destenationFolder + fileConfig;

            // Overwrites any existing config.txt. Failures, such as a missing source record, are
            // only logged.
            File.Copy(fullSourcePath, fullDestenationPath, true);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public static void CopyLevels()
    {
        // Indexed by the GameType int value: BubbleShooter (1) maps to /JsonBubbles/ and
        // BrickShooter (3) to /BrickShooter/JsonBrickShooter/. Index 0 is null for NON, which the
        // check below keeps out.
        string[] folders = { null, "/JsonBubbles/", "/JsonBlockBlast/", "/BrickShooter/JsonBrickShooter/", "/JsonMatchThreeA/" };
        if (instance.CurrentGameType != GameType.NON)
        {
            // The destination is the folder that SaveAndReadFromFile.ReadFile loads from through
            // Resources.Load("Json/level" + n).
            CopyAll(new DirectoryInfo(Application.dataPath + folders[(int)instance.CurrentGameType]), new DirectoryInfo(Application.dataPath + "/Resources/Json/"));
        }
    }

    /// <summary>
    /// Replaces target with a copy of source. The old target's files are deleted first, then the
    /// target with all its subdirectories.
    /// </summary>
    private static void CopyAll(DirectoryInfo source, DirectoryInfo target)
    {

        if (Directory.Exists(target.FullName))//delete old file if exist
        {
            UnityEngine.Debug.Log(target.FullName);
            string[] files = Directory.GetFiles(target.FullName);
            foreach (var file in files)
            {
                File.Delete(file);
            }

            Directory.Delete(target.FullName, true);
        }

        Directory.CreateDirectory(target.FullName);

        // Copy each file into the new directory.
        foreach (FileInfo fi in source.GetFiles())
        {
            Console.WriteLine(@"Copying {0}\{1}", target.FullName, fi.Name);
            fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
        }

        // Copy each subdirectory using recursion.
        foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
        {
            // The matching child is created under target before recursing, so nested folders keep
            // their layout.
            DirectoryInfo nextTargetSubDir =
                target.CreateSubdirectory(diSourceSubDir.Name);
            CopyAll(diSourceSubDir, nextTargetSubDir);
        }
    }

    static void EditorUpdate()
    {
    }

    static void LevelCheck()
    {
        var check = true;

        // Only bubble shooter levels 1 to MapPositioner.MaxLevelAvialable() are walked. The
        // success message is logged unless a catch clears check.
        if (instance.CurrentGameType == GameType.BubbleShooter)
        {
            for (int i = 1; i <= MapPositioner.MaxLevelAvialable(); i++)
            {
                try
                {
                }
                catch
                {
                    check = false;
                    UnityEngine.Debug.LogError("error at level" + i);
                }
            }
        }
        if (check)
        {
            UnityEngine.Debug.Log("all levels are valid");
        }

    }

    static void MoveFiles(string sourceFileName, string sourceFolderName, string destenationFileName)
    {
        try
        {
            // Copies <dataPath><sourceFolderName><sourceFileName>.png to
            // <dataPath><destenationFileName>.png, overwriting the target. Because the destination
            // name is appended directly to the data path, it should begin with a separator. Errors
            // are only logged.
            string file = sourceFileName + ".png";
            string path = Application.dataPath + sourceFolderName;

            string fileName = destenationFileName + ".png";
            string destFolder = Application.dataPath;

            string fullPathSource = path + file;
            string fullPathDest = destFolder + fileName;
            File.Copy(fullPathSource, fullPathDest,true);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.Message);
        }
    }

    public static void SaveProjectData()
    {
        // An icon id is fetched from IconCreator when none is set or when it is "0".
        if (string.IsNullOrEmpty(instance.IconId)|| instance.IconId == "0")
        {
            instance.IconId = IconCreator.GetIcon();
        }
        // Joins 17 fields with '^' in the order LoadDataInternal reads them: ProjectId at index 0
        // through GuiType at index 16. Enums are stored as their int values. The result goes to
        // ProjectsData/<ProjectId>.txt.
        var data = instance.ProjectId.ToString() + '^' + instance.GuiId.ToString() + '^' + instance.BubblesId.ToString()
                        + '^' + instance.BackgroundId.ToString()
                 + '^' + instance.ProductName.ToString() + '^' + instance.PackageIdAndroid.ToString() + '^' + instance.ChartboostId.ToString()
                 + '^' + instance.ChartboostSecret.ToString() + '^' + instance.GoogleIAP.ToString() + '^' + instance.IconId.ToString()
                 + '^' + instance.VersionCode.ToString() + '^' + ((int)instance.GameAcount).ToString()
                 + '^' + ((int)instance.CurrentGameType).ToString() + '^' + instance.ItemsId.ToString()
                 + '^' + instance.PathId.ToString() + '^' + instance.MaxLevels.ToString()+'^'+instance.GuiType.ToString();

        instance.WritingToFile(instance.ProjectId, data);
    }

    public static void LoadProjectData()
    {
        var data = instance.ReadFile(instance.ProjectId);
        // ReadFile signals a missing, empty or unreadable record with "null", and in that case the
        // current settings stay as they are.
        if(data.Equals("null"))
        {
            return;
        }
        LoadDataInternal(data);
    }

    private static void LoadDataInternal(string data)
    {
        // Field 0, the ProjectId, is not read back. Fields 1 to 10 must be present, and fields 11
        // and later are optional. For example, an 11-field record (indices 0 to 10) gets account
        // cp, game type BubbleShooter, an unchanged ItemsId, PathId "1", MaxLevels 900 and GuiType
        // "1".
        string[] fields = data.Split('^');

        instance.GuiId = fields[1];
        instance.BubblesId = fields[2];
        instance.BackgroundId = fields[3];

        instance.ProductName = fields[4];
        instance.PackageIdAndroid = fields[5];

        instance.ChartboostId = fields[6];
        instance.ChartboostSecret = fields[7];
        instance.GoogleIAP = fields[8];
        instance.IconId = fields[9];

        instance.VersionCode = int.Parse(fields[10]);
        instance.GameAcount = (Acc)(fields.Length > 11 ? int.Parse(fields[11]) : 0);
        instance.CurrentGameType = (GameType)(fields.Length > 12 ? int.Parse(fields[12]) : 1);
        instance.ItemsId = fields.Length > 13 ? fields[13] : instance.ItemsId;
        instance.PathId = fields.Length > 14 ? fields[14] :"1";
        instance.MaxLevels = fields.Length > 15 ? int.Parse(fields[15]): 900;
        instance.GuiType = fields.Length > 16 ? fields[16] : "1";
    }

    private static string GetPath()
    {
        return Application.dataPath + "/ProjectsData/";
    }

    private string GetFile(int id)  { 
        return id.ToString() + ".txt";
    }



    /// <summary>
    /// Returns only the first line of ProjectsData/&lt;projectId&gt;.txt. A missing file, an empty
    /// file or any exception all yield the string "null".
    /// </summary>
    public string ReadFile(int projectId)
    {

        string ret = "null";
        try
        {
            if (File.Exists(GetPath() + GetFile(projectId)))
            {
                // Read the first line of text
                using StreamReader sr = File.OpenText(GetPath() + GetFile(projectId));
                string fileContent = sr.ReadLine();
                if (fileContent != null)
                {
                    sr.Close();
                    return fileContent;
                }
            }
            else
            {
                Debug.Log("Could not Open the file: " + GetFile(projectId) + " for reading.");
            }
            return ret;
        }
        catch
        {
            return ret;
        }
    }

    public void WritingToFile(int projectId, string data)
    {
        // Both branches write the same data and overwrite any existing file; only the log message
        // differs.
        if (File.Exists(GetPath() + GetFile(projectId)))
        {
            File.WriteAllText(GetPath() + GetFile(projectId), data);
            UnityEngine.Debug.Log("override new file: "+GetFile(projectId));
        }
        else
        {
            UnityEngine.Debug.Log("creating new file: " + GetFile(projectId));
            File.WriteAllText(GetPath() + GetFile(projectId), data);
            return;
        }
    }

   

    public static void CreateDescription()
    {
    }

    public static void RenameFiles()
    {
        // Renames every file in a fixed folder to sequential numbers starting at 83. Each DS_Store
        // entry lowers count, so the numbers stay contiguous. For files a, .DS_Store, b: a becomes
        // 83.png, and b (i = 2, count 82) becomes 84.png.
        var count = 83;
        string FolderPath = "/Users/peldenor/Desktop/guis/bgs/ScriptFolder/";
        string[] files = Directory.GetFiles(FolderPath);
        for (int i = 0; i < files.Length; i++)
        {
            if (files[i].Contains("DS_Store"))
            {
                count -= 1;
                continue;
            }

            try
            {
                string fullPathSource = files[i];
                string fullPathDest = FolderPath + ((count+i).ToString()) + ".png";
                File.Move(fullPathSource, fullPathDest);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
            }

        }
    }

    public static void AndroidBuildArm()
    {
        // Each build entry point refuses to run while the game type is NON. Otherwise it builds
        // for one Android target device with its own file-name suffix.
        if (instance.CurrentGameType == GameType.NON)
        {
            UnityEngine.Debug.LogError("GAME TYPE IS NON!!!!");
            return;
        }
        Build(UnityEditor.AndroidTargetDevice.ARMv7, "_arm.apk");
    }

    public static void AndroidBuildx86()
    {
        if (instance.CurrentGameType == GameType.NON)
        {
            UnityEngine.Debug.LogError("GAME TYPE IS NON!!!!");
            return;
        }
        Build(UnityEditor.AndroidTargetDevice.x86, "_x86.apk");
    }

    public static void AndroidBuildBoth()
    {
        if (instance.CurrentGameType == GameType.NON)
        {
            UnityEngine.Debug.LogError("GAME TYPE IS NON!!!!");
            return;
        }
        Build(UnityEditor.AndroidTargetDevice.FAT, ".apk");
    }

    static void Build(UnityEditor.AndroidTargetDevice device, string finish)
    {
        // The target device is set in player settings before building, so the build uses it. Every
        // scene in the editor build settings is included.
        UnityEditor.PlayerSettings.Android.targetDevice = device;
        UnityEditor.BuildPipeline.BuildPlayer(UnityEditor.EditorBuildSettings.scenes, GetPathApk(finish), UnityEditor.BuildTarget.Android, UnityEditor.BuildOptions.None);
    }

    static string GetPathApk(string finish)
    {
        string defaultLocations = "/Users/peldenor/Desktop/builds/Android/" + instance.ProjectId.ToString() + "/";

        // Example: ProjectId 12, ProductName "Bubble Pop", VersionCode 7 and suffix "_arm.apk"
        // give <fixed builds folder>/12/Bubble_Pop_V7_arm.apk.
        return defaultLocations + instance.ProductName.Replace(" ", "_") + "_V" + instance.VersionCode.ToString() + finish;
    }

    public static void PackageFindM()
    {
        // Scans project records 1 to 399 and logs the first one whose field 5 (PackageIdAndroid)
        // equals PackageFind. The scan stops at the first missing id, so only ids contiguous from
        // 1 are searched. Errors on a single file are ignored.
        for (int i = 1; i < 400; i++)
        {
            try
            {
                 if (File.Exists(GetPath() + instance.GetFile(i)))
                {
                    // Read the first line of text
                    using StreamReader sr = File.OpenText(GetPath() + instance.GetFile(i));
                    string fileContent = sr.ReadLine();
                    if (fileContent != null)
                    {
                        sr.Close();
                        var fields = fileContent.Split('^');
                        if (fields[5] == instance.PackageFind)
                        {
                            UnityEngine.Debug.Log(fileContent);
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            catch
            {
            }
        }
    }
}
