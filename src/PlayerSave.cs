/*
 * Finds, reads and manages the player's save file on disk. LoadSavedGame walks the known format
 * tags from newest to oldest, reading each file through LoadByType (text, Decrypt, Base64, then
 * BinaryFormatter limited by SaveBinder) and converting the result into a PlayerSave. Unreadable
 * files are set aside by renaming, and a fresh save is written when none loads. Files live in a
 * Saves folder under the persistent data path, named by save name and format tag, with a
 * rename-based delete and a copy-based backup.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class PlayerSave : PlayerSave_Ananas
{
    /// <summary>
    /// Known format tags, oldest first; the last entry is the one new saves are stamped with.
    /// </summary>
    public static List<string> versions = new List<string>
    {
        "ananas"
    };

    public PlayerSave(PlayerSave_Ananas ps) : base(ps)
    {

    }

    private static PlayerSave Load(string _saveType, string _useName)
    {
        if (!System.IO.File.Exists(PlayerSave.GetSavePath(_saveType, _useName)))
        {
            return null;
        }

        PlayerSave res = null;

        // Only these two tags have a reader; any other tag returns null even if its file exists.
        if (_saveType == "ananas" || _saveType == "beta")
        {
            PlayerSave_Ananas loadedSave = LoadByType<PlayerSave_Ananas>(_saveType, _useName);

            if (loadedSave != null)
            {
                res = loadedSave.ConvertToPlayerSave();
            }
        }

        // Cheat builds mark every scene as visited; AddVisitedScene ignores non-save scenes and
        // duplicates, so the repeat in LoadSavedGame adds nothing more.
        if (res != null && SV.isCheatBuild)
        {
            foreach (SceneType sceneType in Enum.GetValues(typeof(SceneType)))
            {
                res.AddVisitedScene(sceneType);
            }
        }

        return res;
    }

    public PlayerSave()
    {
        version = versions[versions.Count - 1];
    }

    public static PlayerSave LoadSavedGame()
    {
        PlayerSave res = default(PlayerSave);

        PlayerSave.CreateSaveDir();

        // Newest tag first; a tag whose file fails to load is renamed out of the way before the
        // next older one is tried.
        for (int i = versions.Count - 1; i >= 0; i--)
        {
            string v = versions[i];
            PlayerSave loadedSave = PlayerSave.Load(v, "Data");

            if (loadedSave != null)
            {
                res = loadedSave;
                break;
            }
            else
            {
                PlayerSave.DeleteSaveGame(v, "Data");
            }
        }

        if (res == null)
        {
            // No readable save: start from defaults and write it at once.
            res = new PlayerSave();
            res.Save(false);
        }

        if (res != null && SV.isCheatBuild)
        {
            foreach (SceneType sceneType in Enum.GetValues(typeof(SceneType)))
            {
                res.AddVisitedScene(sceneType);
            }
        }

        return res;
    }

    private static PlayerSaveType LoadByType<PlayerSaveType>(string saveType, string useName)
    {
        PlayerSave.CreateSaveDir();

        string path             = PlayerSave.GetSavePath(saveType, useName);
        PlayerSaveType playerSave = default(PlayerSaveType);

        if (System.IO.File.Exists(path))
        {
            try
            {
                // Read the array content
                String txt  = System.IO.File.ReadAllText(path);
                // Order matters: the file holds encrypted Base64 text, so it is decrypted before
                // decoding and deserializing.
                txt         = Decrypt(txt);

                byte[] data = System.Convert.FromBase64String(txt);
                MemoryStream dSerialized = new MemoryStream(data);

                // Deserialize the objects into a new list, letting in only the types a save holds
                playerSave = (PlayerSaveType)new BinaryFormatter { Binder = new SaveBinder() }.Deserialize(dSerialized);
            }
            catch (Exception e)
            {
                // Any failure, including a type SaveBinder rejects or a cast to the wrong save
                // class, logs only the exception type, sets the file aside and returns the
                // default, which is null for a class.
                Debug.Log("Can not read saved account file " + path + ": " + e.GetType());

                PlayerSave.DeleteSaveGame(saveType, useName);
            }
        }

        return playerSave;
    }

    // Binds the save's own classes and enums, and lists, dictionaries, arrays and primitives of them; any other type
    // named in the file stops the read.
    private class SaveBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == null || !IsSaveType(type))
            {
                throw new System.Runtime.Serialization.SerializationException("Type not allowed in a save: " + typeName);
            }

            return type;
        }

        private static bool IsSaveType(Type type)
        {
            if (type.IsArray)
            {
                return IsSaveType(type.GetElementType());
            }

            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                // The comparer entries cover the comparer object a serialized Dictionary records
                // alongside its items.
                bool isCollection = definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)
                    || definition.Namespace == "System.Collections.Generic" && definition.Name.EndsWith("EqualityComparer`1");

                // Each generic argument must itself pass: Dictionary<SceneType, List<int>> passes
                // when SceneType is an enum from this assembly, because int is primitive.
                return isCollection && Array.TrueForAll(type.GetGenericArguments(), IsSaveType);
            }

            // Non-generic types pass only as primitives such as int, float and bool, as strings,
            // or as enums or PlayerSave_Base subclasses declared in the same assembly as
            // PlayerSave.
            return type.IsPrimitive || type == typeof(string)
                || type.Assembly == typeof(PlayerSave).Assembly && (type.IsEnum || typeof(PlayerSave_Base).IsAssignableFrom(type));
        }
    }

    public static string GetSavePath(string _mySaveType = "", string _charname = "")
    {
        string path = Application.persistentDataPath + "/Saves/";

        // Both parts are needed for a file path: ("ananas", "Data") gives .../Saves/Data.ananas;
        // otherwise only the folder path is returned.
        if (_charname != "" && _mySaveType != "")
        {
            path += _charname + "." + _mySaveType;
        }

        return path;
    }

    public static void CreateSaveDir()
    {
        string path = GetSavePath();

        try
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }
        catch (Exception e)
        {
            Debug.Log("Can't create save directory '" + path + "'! " + e.GetType());
        }
    }

    public static void DeleteSaveGame(string _saveType, string _saveName)
    {
        string path         = GetSavePath(_saveType, _saveName);
        // Deleting keeps one fallback: the file is renamed with a _deleted suffix after any older
        // _deleted file is removed.
        string deletePath   = path + "_deleted";

        if (!System.IO.File.Exists(path))
        {
            return;
        }

        if (System.IO.File.Exists(deletePath))
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Removing even older file '" + deletePath + "'");
            }

            try
            {
                System.IO.File.Delete(deletePath);
            }
            catch (Exception e)
            {
                Debug.Log("Can not delete old file '" + deletePath + "'! " + e.GetType());
            }
        }

        try
        {
            System.IO.File.Move(path, deletePath);
        }
        catch (Exception e)
        {
            Debug.Log("Can not move file '" + path + " to " + deletePath + "'! " + e.GetType());
        }
    }

    public static void CreateSaveFileCopy(string _saveType, string _saveName)
    {
        string path         = GetSavePath(_saveType, _saveName);
        // The backup puts _backup after the tag, as in Data.ananas_backup; an existing backup is
        // removed first because File.Copy without the overwrite flag fails when the target exists.
        string bkpPath      = GetSavePath(_saveType + "_backup", _saveName);

        if (System.IO.File.Exists(bkpPath))
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Removing even older backup file '" + bkpPath + "'");
            }

            try
            {
                System.IO.File.Delete(bkpPath);
            }
            catch (Exception e)
            {
                Debug.Log("Can not delete old file '" + bkpPath + "'! " + e.GetType());
            }
        }

        try
        {
            System.IO.File.Copy(path, bkpPath);
        }
        catch (Exception e)
        {
            Debug.Log("Can not move file '" + path + " to " + bkpPath + "'! " + e.GetType());
        }
    }
}
