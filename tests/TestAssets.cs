/*
 * Finds the source folder by walking up from the test output directory to the first ancestor that
 * holds src/Game.csproj. It then copies every file under src except .cs and .csproj files into a
 * new temporary folder, keeping their relative paths.
 */
using System;
using System.IO;
using System.Linq;

/// <summary>A fresh copy of the data in src/ (no scripts) for a test to write into.</summary>
public static class TestAssets
{
    public static string Copy()
    {
        var src = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(src, "src", "Game.csproj"))) src = Path.GetDirectoryName(src);
        src = Path.Combine(src, "src");
        var target = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(src, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".cs") && !f.EndsWith(".csproj")))
        {
            var to = Path.Combine(target, Path.GetRelativePath(src, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        // Creates the target folder even when no file was copied.
        Directory.CreateDirectory(target);
        return target;
    }
}
