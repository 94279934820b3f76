// Replacement for the BetterStreamingAssets library: reads the packaged StreamingAssets folder,
// Application.dataPath + "/StreamingAssets" + path.
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    private static string root;

    public static void Initialize() => root = Application.dataPath + "/StreamingAssets";

    public static string ReadAllText(string path) => File.ReadAllText(root + path);
}
