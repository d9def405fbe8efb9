/*
 * Opens text streams on files relative to Unity's game data folder or persistent data folder, and
 * loads TextAssets from Resources. The caller owns each returned stream and should close it.
 */
using System.IO;
using UnityEngine;

public static class FileManager {
    public static StreamReader StreamReaderInGameFolder(string FileName) {
        string FullPath = Application.dataPath + "/" + FileName;
        // A missing file returns null instead of throwing, so callers check for null.
        if (File.Exists(FullPath)) {
            return new StreamReader(FullPath);
        } else
            return null;
    }

    public static StreamReader StreamReaderInPersistentFolder(string FileName) {
        string FullPath = Application.persistentDataPath + "/" + FileName;
        if (File.Exists(FullPath)) {
            return new StreamReader(FullPath);
        } else
            return null;
    }

    public static StreamWriter StreamWriterInGameFolder(string FileName) {
        string FullPath = Application.dataPath + "/" + FileName;
        // Creates any missing folders in the relative path first. The writer then overwrites an
        // existing file.
        Directory.CreateDirectory(Path.GetDirectoryName(FullPath));
        return new StreamWriter(FullPath);
    }

    public static StreamWriter StreamWriterInPersistentFolder(string FileName) {
        string FullPath = Application.persistentDataPath + "/" + FileName;
        Directory.CreateDirectory(Path.GetDirectoryName(FullPath));
        return new StreamWriter(FullPath);
    }

    public static TextAsset TextAssetFromArchive(string FileName) {
        return Resources.Load(FileName) as TextAsset;
    }
}
