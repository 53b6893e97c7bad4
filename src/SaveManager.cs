/*
 * Saves and loads a run as JSON in a per-slot folder under persistentDataPath, and handles the
 * shared settings.json. Save builds an empty GlobalSave and lets every scene MonoBehaviour that
 * implements ISerializable write its part. It then writes the JSON and can also take a screenshot.
 * Load reads the file, gives the filled GlobalSave to the same scripts, and then instantiates the
 * saved tents and world items. Start picks the slot folder from the SlotNumber player pref. When a
 * slot has no saveData.json yet, Update makes the first save once the game enters play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// The default bodies only log and return false. Classes that implement this interface supply their
/// own Serialize and Deserialize to write and read their part of the GlobalSave.
/// </summary>
public interface ISerializable
{
    public bool Serialize(GlobalSave save)
    {
        Debug.Log("Systeme de sauvegarde non initialisé");
        return false;
    }

    public bool Deserialize(GlobalSave save)
    {
        Debug.Log("Systeme de chargement non initialisé");
        return false;
    }
}

/// <summary>
/// Root object written to saveData.json. Each section is created empty, so serializers fill it in
/// place and need no null checks.
/// </summary>
[Serializable]
public class GlobalSave
{
    #region propertys
    public GameManagerSave gameManager = new GameManagerSave();
    public PlayerSave player = new PlayerSave();
    public InventorySave inventory = new InventorySave();
    public RepairaibleObjectSave repairaibleObjects = new RepairaibleObjectSave();
    public List<TentSave> tents = new List<TentSave>();
    public List<ItemSave> itemOnMap = new List<ItemSave>();
    #endregion

    #region Methods
    /// <summary>
    /// Child Prints use their default of false, so the whole dump is logged once, here.
    /// </summary>
    public string Print(bool selfPrint = true)
    {
        string rtb = "";

        rtb += "Global : \n";
        rtb += gameManager.Print();
        rtb += player.Print();
        rtb += inventory.Print();
        rtb += repairaibleObjects.Print();
        rtb += "-- Tents : ";
        for (int i = 0; i < tents.Count; i++)
        {
            rtb += "---- Tent " + i + " :\n";
            rtb += tents[i].Print();
        }
        rtb += "-- Items : ";
        foreach (var item in itemOnMap)
        {
            rtb += item.Print();
        }

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }
    #endregion
}

public class SaveManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private Transform itemsContainer;
    [SerializeField] private Transform tentsContainer;
    [SerializeField] private GameObject tentPrefab;
    public bool loadSaveOnStart = true;
    public bool loadSettingsOnStart = true;

    /// <summary>
    /// Set by Start when the chosen slot has no saveData.json, and cleared after Update makes that
    /// first save.
    /// </summary>
    bool firstSave = false;
    /// <summary>
    /// The slot folder. Start puts it under persistentDataPath, and when loadSaveOnStart is true
    /// replaces it with the chosen slot's folder.
    /// </summary>
    String savePath = "/Saves/Slot5";
    #endregion

    #region properties
    public String SavePath => savePath;
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, and 0 is treated as slot 5.
    /// </summary>
    public String SaveName => "Slot" + (PlayerPrefs.GetInt("SlotNumber") != 0 ? PlayerPrefs.GetInt("SlotNumber") : 5);
    #endregion

    #region Methods
    /// <summary>
    /// Keeps only the text after the last '/' or '\'. "C:/Saves/Slot3" gives "Slot3", and a path
    /// ending in a separator gives "".
    /// </summary>
    public static string getDirectoryName(string path)
    {
        string directoryName = "";
        foreach (var character in path)
        {
            directoryName += character;
            if (character == '\\' || character == '/')
            {
                directoryName = "";
            }
        }
        return directoryName;
    }

    /// <summary>
    /// Removes the slot folder with everything in it, and does nothing if the folder is missing.
    /// </summary>
    public static void DeleteSave( string saveName)
    {
        string fullPath = Application.persistentDataPath + "/Saves/" + saveName;

        if (Directory.Exists(fullPath))
        {
            Directory.Delete(fullPath, true);
        }
    }

    public static void SaveUserSettings()
    {
        Debug.Log("Settings Save Start");
        SettingSave settingSave = new SettingSave();
        settingSave.Serialize();
        settingSave.Print(true);
        string jsonSave = JsonUtility.ToJson(settingSave, true);
        // CreateDirectory does nothing if the folder exists, so the settings file always has
        // somewhere to go.
        Directory.CreateDirectory(Application.persistentDataPath + "/Saves");
        File.WriteAllText(Application.persistentDataPath + "/Saves/" + "settings.json", jsonSave);
        Debug.Log("Settings Save End");
    }

    /// <summary>
    /// Does nothing when there is no settings file, which leaves the current live settings as they
    /// are.
    /// </summary>
    public static void LoadUserSettings()
    {
        if (File.Exists(Application.persistentDataPath + "/Saves/" + "settings.json"))
        {
            Debug.Log("Load Start");
            string jsonLoad = File.ReadAllText(Application.persistentDataPath + "/Saves/" + "settings.json");
            SettingSave save = JsonUtility.FromJson<SettingSave>(jsonLoad);
            save.Deserialize();
            save.Print(true);
            Debug.Log("Load End");
        }
    }
    #endregion

    void Start()
    {
        if (loadSettingsOnStart)
        {
            LoadUserSettings();
        }

        if (!loadSaveOnStart)
        {
            // Nothing is loaded, but sleeping still saves, into the default slot's folder.
            savePath = Application.persistentDataPath + savePath;
            Directory.CreateDirectory(savePath);
            return;
        }

        savePath = Application.persistentDataPath + "/Saves";
        if (PlayerPrefs.GetInt("SlotNumber") != 0)
        {
            savePath += "/Slot" + PlayerPrefs.GetInt("SlotNumber");
            // The slot number is cleared once it has been read, so a later Start with no new
            // choice falls back to Slot5.
            PlayerPrefs.SetInt("SlotNumber", 0);
        }
        else
        {
            savePath += "/Slot5";
        }

        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        if (File.Exists(savePath + "/saveData.json"))
        {
            Load();
        }
        else
        {
            firstSave = true;
        }
    }

    public void Update()
    {
        if (firstSave && loadSaveOnStart)
        {
            // Waits for the play state so that every serializing script has live values before the
            // first save.
            if(GameManager.GameState == GameManager.GAME_STATE.PLAY)
            {
                firstSave = false;
                Save();
            }
        }
    }

    #region Methods
    public void Save(bool takeScreen = true)
    {
        Debug.Log("Save Start");
        
        GlobalSave save = new GlobalSave();
        // Scripts are found in no set order, so each Serialize call must write only its own part
        // of the save.
        MonoBehaviour[] scripts = FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);

        foreach (ISerializable script in scripts.OfType<ISerializable>().ToArray())
        {
            script.Serialize(save);
        }
        save.Print(true);

        string json = JsonUtility.ToJson(save, true);

        if (takeScreen)
        {
            // Unity writes the screenshot at the end of the frame, after the JSON file below is
            // already written.
            UnityEngine.ScreenCapture.CaptureScreenshot(savePath + "/saveScreen.png");
        }

        File.WriteAllText(savePath + "/saveData.json", json);

        Debug.Log("Save End");
    }
    public void Load()
    {
        Debug.Log("Load Start");

        if (!File.Exists(savePath + "/saveData.json"))
        {
            Debug.LogWarning(savePath + "/saveData.json don't exist please save before");
            return;
        }

        string json = File.ReadAllText(savePath + "/saveData.json");
        GlobalSave save = JsonUtility.FromJson<GlobalSave>(json);

        MonoBehaviour[] scripts = FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);

        // Scene scripts restore their state before the tents and items below are created.
        foreach (ISerializable script in scripts.OfType<ISerializable>().ToArray())
        {
            script.Deserialize(save);
        }

        foreach (TentSave tentSave in save.tents)
        {
            if (tentsContainer != null)
            {
                if (!Instantiate(tentPrefab, tentSave.position, tentSave.rotation, tentsContainer))
                {
                    Debug.LogWarning("The tent can't be intantiate : \n" + tentSave.Print());
                }
            }
            else
            {
                if (!Instantiate(tentPrefab, tentSave.position, tentSave.rotation))
                {
                    Debug.LogWarning("The tent can't be intantiate : \n" + tentSave.Print());
                }
            }
        }

        foreach (ItemSave itemSave in save.itemOnMap)
        {
            if (itemsContainer != null)
            {
                // The prefab is found by the saved item name in ItemDatabase, and items go under
                // itemsContainer when it is set.
                if (!Instantiate(ItemDatabase.Instance.Get(itemSave.nameItem).WorldPrefab, itemSave.position, itemSave.rotation, itemsContainer))
                {
                    Debug.LogWarning("The item can't be intantiate : \n" + itemSave.Print());
                }
            }
            else
            {
                if (!Instantiate(ItemDatabase.Instance.Get(itemSave.nameItem).WorldPrefab, itemSave.position, itemSave.rotation))
                {
                    Debug.LogWarning("The item can't be intantiate : \n" + itemSave.Print());
                }
            }
        }
        save.Print(true);

        Debug.Log("Load End");
    }
    #endregion
}
