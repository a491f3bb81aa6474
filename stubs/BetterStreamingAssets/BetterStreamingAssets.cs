// Stand-in for the BetterStreamingAssets asset: reads files under Application.streamingAssetsPath,
// paths given relative to that folder.
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    // The real asset indexes the packed streaming assets; here they are plain files, so there is nothing to index.
    public static void Initialize()
    {
    }

    public static bool FileExists(string path)
    {
        return File.Exists(FullPath(path));
    }

    public static string ReadAllText(string path)
    {
        return File.ReadAllText(FullPath(path));
    }

    private static string FullPath(string path)
    {
        return Path.Combine(Application.streamingAssetsPath, path);
    }
}
