/*
 * Writes and reads the game, ducks and settings files in Application.persistentDataPath with
 * BinaryFormatter, converting between the in-game state objects and serializable data classes.
 * Each save builds a data object from its state object and overwrites its file. Each load returns
 * false without touching its ref argument when the file is missing. Otherwise it deserializes
 * through SaveTypesBinder, so only listed types are built. Game saves live in numbered slot files
 * starting at SaveSlot0.sav, while ducks and settings each have a single file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

public static class SaveSystem
{
    public static bool Save(SaveFile dataToSave, int saveSlot = 0)
    {
        // The file is opened with FileMode.Create, which truncates an existing file, so each save
        // replaces the slot whole. The method always returns true, and errors surface as
        // exceptions.
        BinaryFormatter formatter = new BinaryFormatter();
        using FileStream stream = new FileStream(Application.persistentDataPath + "/SaveSlot" + saveSlot.ToString() + ".sav", FileMode.Create);

        GameData data = new GameData(dataToSave);

        formatter.Serialize(stream, data);
        stream.Close();

        return true;
    }

    public static bool SaveDucks(DucksFile dataToSave)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using FileStream stream = new FileStream(Application.persistentDataPath + "/Ducks.sav", FileMode.Create);

        DucksData data = new DucksData(dataToSave);

        formatter.Serialize(stream, data);
        stream.Close();

        return true;
    }

    public static bool SaveSettings(SettingsFile dataToSave)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using FileStream stream = new FileStream(Application.persistentDataPath + "/Settings" + ".sav", FileMode.Create);

        SettingsData data = new SettingsData(dataToSave);

        formatter.Serialize(stream, data);
        stream.Close();

        return true;
    }

    public static bool Load(ref GameData saveData, int saveSlot = 0)
    {
        string path = Application.persistentDataPath + "/SaveSlot" + saveSlot.ToString() + ".sav";
        if (File.Exists(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder is set before Deserialize, so a file naming any type outside
            // SaveTypesBinder's list throws SerializationException instead of being built.
            formatter.Binder = new SaveTypesBinder();
            using FileStream stream = new FileStream(path, FileMode.Open);

            GameData data = formatter.Deserialize(stream) as GameData;
            // A file with no stageID loads as BaseStage, so callers such as SaveSlot always have
            // an id to look up.
            if (data.stageID == null)
                data.stageID = "BaseStage";
            stream.Close();

            saveData = data;
        }
        else
        {
            Debug.Log("Save file not found in " + path);
            return false;
        }
        return true;
    }

    public static bool LoadDucks(ref DucksData saveData)
    {
        string path = Application.persistentDataPath + "/Ducks.sav";
        if (File.Exists(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveTypesBinder();
            using FileStream stream = new FileStream(path, FileMode.Open);

            DucksData data = formatter.Deserialize(stream) as DucksData;
            stream.Close();

            saveData = data;
        }
        else
        {
            Debug.Log("Save file not found in " + path);
            return false;
        }
        return true;
    }

    public static bool LoadSettings(ref SettingsData saveData)
    {
        string path = Application.persistentDataPath + "/Settings.sav";
        if (File.Exists(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveTypesBinder();
            using FileStream stream = new FileStream(path, FileMode.Open);

            SettingsData data = formatter.Deserialize(stream) as SettingsData;
            stream.Close();

            saveData = data;
        }
        else
        {
            Debug.Log("Settings file not found in " + path);
            return false;
        }
        return true;
    }


    /// <summary>
    /// Deleting a missing slot file does nothing. Unlike the other slot methods, the default slot
    /// here is 1.
    /// </summary>
    public static void Delete(int saveToSlot = 1)
    {
        string path = Application.persistentDataPath + "/SaveSlot" + saveToSlot.ToString() + ".sav";
        if (File.Exists(path)) File.Delete(path);
    }
    public static bool CheckSaves()
    {
        string path = Application.persistentDataPath + "/SaveSlot";
        // Only slots 0 to 5 are checked; any existing file among them makes the result true.
        for(int i = 0; i < 6; i++)
        {
            if (File.Exists(path + i.ToString() + ".sav")) return true;
        }

        return false;
    }

    public static void ConvertSave()
    {
        string oldPath = Application.persistentDataPath + "/SaveSlot.sav";
        string newPath = Application.persistentDataPath + "/SaveSlot0.sav";
        // Renames the unnumbered SaveSlot.sav to slot 0 but never overwrites an existing slot 0
        // file; if both exist, neither is touched.
        if (File.Exists(oldPath) && !File.Exists(newPath))
            File.Move(oldPath, newPath);
    }
    public static bool SaveExists(int saveSlot)
    {
        string path = Application.persistentDataPath + "/SaveSlot" + saveSlot.ToString() + ".sav";
        return System.IO.File.Exists(path);
    }

    /// <summary>
    /// Lets the formatter build only the types that the save files hold; a file holding any other
    /// type is refused.
    /// </summary>
    class SaveTypesBinder : SerializationBinder
    {
        /// <summary>
        /// The generic lists appear as closed types because the formatter asks for each of them by
        /// its full closed name.
        /// </summary>
        static readonly Type[] saveTypes = { typeof(GameData), typeof(DucksData), typeof(SettingsData), typeof(DuckNames), typeof(List<string>), typeof(List<DuckNames>) };

        /// <summary>
        /// Strips assembly details from generic arguments. A match runs from a comma to the next
        /// closing bracket with no bracket in between, so List`1[[System.String, mscorlib, ...]]
        /// becomes List`1[[System.String]]. Names without brackets are left unchanged.
        /// </summary>
        static string WithoutAssemblies(string typeName) => Regex.Replace(typeName, @",[^\[\]]*\]", "]");

        /// <summary>
        /// assemblyName is ignored, so a type matches whatever assembly the file names for it. The
        /// first listed type with the same stripped full name is returned.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in saveTypes)
            {
                if (WithoutAssemblies(type.FullName) == WithoutAssemblies(typeName))
                    return type;
            }
            throw new SerializationException("A save file may not hold " + typeName);
        }
    }
}
