/*
 * Holds the serializable snapshots that make up a save, plus a text dump of each. Game-state parts
 * (manager stats, player, inventory, repairable objects, world items, tents) are plain field
 * containers that other code fills and reads. The settings parts (inputs, volumes, font) fill
 * themselves from live state through Serialize and push their values back through Deserialize.
 * SettingSave runs those two steps over its three parts. Every Print builds an indented block that
 * a parent Print can append to its own text. TuplePerso is the name/count pair used by the list
 * fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Survival state of the run. All fields are public, so JsonUtility writes and reads them.
/// </summary>
[Serializable]
public class GameManagerSave
{
    #region Variables
    public int difficulty;
    public float timer, timerFood, timerThirst, timerCold;
    public float coldPoints, hungerPoints, thirstPoints, healthPoints, sleepTime;
    public bool inChalet;
    #endregion

    #region Methods
    /// <summary>
    /// Builds one line per field. The number of dashes gives the depth: two for the section, four
    /// for a field. With selfPrint true the text is also logged. It is returned either way, so
    /// GlobalSave.Print can join the sections and log them once.
    /// </summary>
    public string Print(bool selfPrint = false)
    {
        string rtb = "";

        rtb += "-- Game Manager : \n";
        rtb += "---- Difficulty : " + difficulty + "\n";
        rtb += "---- Timer : " + timer + "\n";
        rtb += "---- Timer Food : " + timerFood + "\n";
        rtb += "---- Timer Thirst : " + timerThirst + "\n";
        rtb += "---- TimerCold : " + timerCold + "\n";
        rtb += "---- Cold Points : " + coldPoints + "\n";
        rtb += "---- Hunger Points : " + hungerPoints + "\n";
        rtb += "---- Thirst Points : " + thirstPoints + "\n";
        rtb += "---- Health Points : " + healthPoints + "\n";
        rtb += "---- Sleep Time : " + sleepTime + "\n";
        rtb += "---- In Chalet : " + inChalet + "\n";
        rtb += "---- Visited Zones :\n";

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }
    #endregion
}

/// <summary>
/// Player stats, movement tuning and pose. Both a Vector3 position and a Quaternion rotation are
/// stored, next to a separate rotationY float.
/// </summary>
[Serializable]
public class PlayerSave
{
    #region Variables
    public float healthLooseSpeed;
    public float staminaPoints;
    public bool isThirsty, isHunger, isCold, isExhausted;
    public float walkSpeed, runSpeed, jumpForce, sensitivity, speedMultiplier, runningCost, staminaRestoreValue;
    public float rotationY;
    public Vector3 position;
    public Quaternion rotation;
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";

        rtb += "-- Player : \n";
        rtb += "---- Health Loose Speed : " + healthLooseSpeed + "\n";
        rtb += "---- Stamina Points : " + staminaPoints + "\n";
        rtb += "---- Is Thirsty : " + isThirsty + "\n";
        rtb += "---- Is Hunger : " + isHunger + "\n";
        rtb += "---- Is Cold : " + isCold + "\n";
        rtb += "---- Is Exhausted : " + isExhausted + "\n";
        rtb += "---- Walk Speed : " + walkSpeed + "\n";
        rtb += "---- Run Speed : " + runSpeed + "\n";
        rtb += "---- Jump Force : " + jumpForce + "\n";
        rtb += "---- Sensitivity : " + sensitivity + "\n";
        rtb += "---- Speed Multiplier : " + speedMultiplier + "\n";
        rtb += "---- Running Cost : " + runningCost + "\n";
        rtb += "---- Stamina Restore Value : " + staminaRestoreValue + "\n";
        rtb += "---- Rotation Y : " + rotationY + "\n";
        rtb += "---- Position : \n";
        rtb += "------ x : " + position.x + "\n";
        rtb += "------ y : " + position.y + "\n";
        rtb += "------ z : " + position.z + "\n";
        // The quaternion is printed once as raw components through its ToString. It is then
        // printed again as eulerAngles, which Unity gives in degrees from 0 to 360. For example,
        // the identity rotation prints 0° on each axis.
        rtb += "---- Rotation : " + rotation + "\n";
        rtb += "------ x : " + rotation.eulerAngles.x + "°\n";
        rtb += "------ y : " + rotation.eulerAngles.y + "°\n";
        rtb += "------ z : " + rotation.eulerAngles.z + "°\n";

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }
    #endregion
}

/// <summary>
/// Backpack flag plus carried items, each stored as a name/count pair.
/// </summary>
[Serializable]
public class InventorySave
{
    #region Variables
    public bool haveBagPack;
    public List<TuplePerso<String,int>> items = new List<TuplePerso<string, int>>();
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";

        rtb += "-- Inventory : \n";
        rtb += "---- Have Backpack : " + haveBagPack + "\n";
        rtb += "---- Inventory : \n";
        foreach (TuplePerso<string,int> item in items)
        {
            // The count comes before the name. The pair ("Wood", 3) prints as "------ 3 Wood".
            rtb += "------ " + item.Item2 + " " + item.Item1 + "\n";
        }

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }
    #endregion
}

/// <summary>
/// Name/count pairs for repairable objects. Each pair prints as two lines, name first and count
/// below.
/// </summary>
[Serializable]
public class RepairaibleObjectSave
{
    #region Variables
    public List<TuplePerso<String, int>> repairableObjects = new List<TuplePerso<string, int>>();
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";

        rtb += "-- Repairable Objects :\n";
        foreach (var item in repairableObjects)
        {
            rtb += "---- Name :" + item.Item1 + "\n";
            rtb += "------ Count :" + item.Item2 + "\n";
        }

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }
    #endregion
}

/// <summary>
/// One item lying in the world. nameItem is the key SaveManager.Load uses to find the prefab, and
/// position and rotation place the new instance.
/// </summary>
[Serializable]
public class ItemSave
{
    #region Variables
    public String nameItem;
    public Vector3 position;
    public Quaternion rotation;
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";

        rtb += "---- Item Name :" + nameItem + "\n";
        rtb += "------ Position :\n";
        rtb += "-------- x : " + position.x + "\n";
        rtb += "-------- y : " + position.y + "\n";
        rtb += "-------- z : " + position.z + "\n";
        rtb += "------ Rotation :\n";
        rtb += "-------- x : " + rotation.eulerAngles.x + "\n";
        rtb += "-------- y : " + rotation.eulerAngles.y + "\n";
        rtb += "-------- z : " + rotation.eulerAngles.z + "\n";

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }
    #endregion
}

/// <summary>
/// Pose of one placed tent, used by SaveManager.Load to instantiate the tent prefab.
/// </summary>
[Serializable]
public class TentSave
{
    #region Variables
    public Vector3 position;
    public Quaternion rotation;
    #endregion

    #region Methods
    /// <summary>
    /// Unlike the other classes, the rotation is printed as its raw x, y, z, w components and not
    /// as Euler angles.
    /// </summary>
    public string Print(bool selfPrint = false)
    {
        string rtb = "";

        rtb += "------ Position : \n";
        rtb += "-------- x : " + position.x + "\n";
        rtb += "-------- y : " + position.y + "\n";
        rtb += "-------- z : " + position.z + "\n";
        rtb += "------ Rotation : \n";
        rtb += "-------- x : " + rotation.x + "\n";
        rtb += "-------- y : " + rotation.y + "\n";
        rtb += "-------- z : " + rotation.z + "\n";
        rtb += "-------- w : " + rotation.w + "\n";
        return rtb;
    }
    #endregion
}

/// <summary>
/// User settings, saved to their own settings.json outside any slot folder, so they are shared by
/// all slots.
/// </summary>
[Serializable]
public class SettingSave
{
    #region Variables
    public InputSave inputs = new InputSave();
    public VolumeSave volume = new VolumeSave();
    public FontSave font = new FontSave();
    #endregion

    #region Methods
    /// <summary>
    /// Defaults to logging, unlike its three parts. Each part's Print is called with its default of
    /// false, so only the joined text is logged, once.
    /// </summary>
    public string Print(bool selfPrint = true)
    {
        string rtb = "Settings :\n";
        rtb += inputs.Print();
        rtb += volume.Print();
        rtb += font.Print();
        if (selfPrint)
        {
            Debug.Log(rtb);
        }
        return rtb;
    }

    /// <summary>
    /// Copies current live values into the fields before JSON writing. Deserialize does the reverse
    /// after JSON reading.
    /// </summary>
    public void Serialize()
    {
        inputs.Serialize();
        volume.Serialize();
        font.Serialize();
    }

    public void Deserialize()
    {
        inputs.Deserialize();
        volume.Deserialize();
        font.Deserialize();
    }
    #endregion
}

/// <summary>
/// Key bindings stored as Input System control path strings, one per action binding, plus mouse
/// sensitivity.
/// </summary>
[Serializable]
public class InputSave
{
    #region Variables
    public string forward = "";
    public string backward = "";
    public string left = "";
    public string right = "";
    public string jump = "";
    public string inventory = "";
    public string interaction = "";
    public string sleep = "";
    public string watch = "";
    public string pause = "";

    public float mouseSensitivity;
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";
        rtb += "-- Inputs :\n";

        rtb += "---- Forward : " + forward + "\n";
        rtb += "---- Backward : " + backward + "\n";
        rtb += "---- Left : " + left + "\n";
        rtb += "---- Right : " + right + "\n";
        rtb += "---- Jump : " + jump + "\n";
        rtb += "---- Inventory : " + inventory + "\n";
        rtb += "---- Interaction : " + interaction + "\n";
        rtb += "---- Sleep : " + sleep + "\n";
        rtb += "---- Watch : " + watch + "\n";
        rtb += "---- Pause : " + pause + "\n";

        rtb += "---- Mouse Sensitivity : " + mouseSensitivity + "\n";
        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }

    /// <summary>
    /// effectivePath returns the override path when one is applied and the default path otherwise,
    /// so a rebound key is saved as its rebinding. Each action name looked up here must exist in
    /// the project-wide InputSystem.actions.
    /// </summary>
    public void Serialize()
    {
        // Indices 1 to 4 of the Move action are read as forward, backward, left and right.
        // Deserialize writes to the same indices, so the two methods must stay in step with the
        // Move binding list.
        forward = UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").bindings[1].effectivePath;
        backward = UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").bindings[2].effectivePath;
        left = UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").bindings[3].effectivePath;
        right = UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").bindings[4].effectivePath;
        jump = UnityEngine.InputSystem.InputSystem.actions.FindAction("Jump").bindings[0].effectivePath;
        inventory = UnityEngine.InputSystem.InputSystem.actions.FindAction("Inventory").bindings[0].effectivePath;
        interaction = UnityEngine.InputSystem.InputSystem.actions.FindAction("Interact").bindings[0].effectivePath;
        sleep = UnityEngine.InputSystem.InputSystem.actions.FindAction("Sleep").bindings[0].effectivePath;
        watch = UnityEngine.InputSystem.InputSystem.actions.FindAction("Watch").bindings[0].effectivePath;
        pause = UnityEngine.InputSystem.InputSystem.actions.FindAction("Escape").bindings[0].effectivePath;

        mouseSensitivity = GameManager.MouseSensitivity;
    }

    /// <summary>
    /// Restores each binding by applying the saved path as an override at the index Serialize read
    /// it from. A saved default path becomes an override equal to the default.
    /// </summary>
    public void Deserialize()
    {
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").ApplyBindingOverride(1, forward);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").ApplyBindingOverride(2, backward);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").ApplyBindingOverride(3, left);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Move").ApplyBindingOverride(4, right);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Jump").ApplyBindingOverride(0, jump);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Inventory").ApplyBindingOverride(0, inventory);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Interact").ApplyBindingOverride(0, interaction);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Sleep").ApplyBindingOverride(0, sleep);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Watch").ApplyBindingOverride(0, watch);
        UnityEngine.InputSystem.InputSystem.actions.FindAction("Escape").ApplyBindingOverride(0, pause);

        // Mouse sensitivity lives in GameManager, not in the Input System, so it is copied
        // separately.
        GameManager.MouseSensitivity = mouseSensitivity;
    }
    #endregion
}

/// <summary>
/// Mixer levels mirrored from AudioManager's static volumes. menu maps to InterfaceVolume and
/// prints as "Interface", and sfx maps to PrimarySFX.
/// </summary>
[Serializable]
public class VolumeSave
{
    #region Variables
    public float master;
    public float ambiance;
    public float menu;
    public float music;
    public float sfx;
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";
        rtb += "-- Volumes :\n";

        rtb += "---- Master : " + master + "\n";
        rtb += "---- Ambiance : " + ambiance + "\n";
        rtb += "---- Interface : " + menu + "\n";
        rtb += "---- Music : " + music + "\n";
        rtb += "---- SFX : " + sfx + "\n";

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }

    public void Serialize()
    {
        master = AudioManager.MasterVolume;
        ambiance = AudioManager.AmbianceVolume;
        menu = AudioManager.InterfaceVolume;
        music = AudioManager.MusicVolume;
        sfx = AudioManager.PrimarySFX;
    }

    public void Deserialize()
    {
        AudioManager.MasterVolume = master;
        AudioManager.AmbianceVolume = ambiance;
        AudioManager.InterfaceVolume = menu;
        AudioManager.MusicVolume = music;
        AudioManager.PrimarySFX = sfx;
    }
    #endregion
}

/// <summary>
/// Text color and size mirrored from GameManager's static text settings.
/// </summary>
[Serializable]
public class FontSave
{
    #region Variables
    public Color color;
    public float size;
    #endregion

    #region Methods
    public string Print(bool selfPrint = false)
    {
        string rtb = "";
        rtb += "-- Font :\n";

        // The whole Color is printed through ToString, then each channel is printed on its own as
        // a float.
        rtb += "---- Color : " + color + "\n";
        rtb += "------ R : " + color.r + "\n";
        rtb += "------ G : " + color.g + "\n";
        rtb += "------ B : " + color.b + "\n";
        rtb += "------ A : " + color.a + "\n";
        rtb += "---- Size : " + size + "\n";

        if (selfPrint)
        {
            Debug.Log(rtb);
        }

        return rtb;
    }

    public void Serialize()
    {
        color = GameManager.TextColor;
        size = GameManager.TextSize;
    }

    public void Deserialize()
    {
        GameManager.TextColor = color;
        GameManager.TextSize = size;
    }
    #endregion
}

/// <summary>
/// Generic pair with public, writable fields, so JsonUtility can store it inside lists such as
/// InventorySave.items.
/// </summary>
[Serializable]
public class TuplePerso<T1,T2>
{
    public T1 Item1;
    public T2 Item2;

    public TuplePerso(T1 _item1, T2 _item2) 
    { 
        Item1 = _item1;
        Item2 = _item2;  
    }

    /// <summary>
    /// Leaves both items at their type defaults. For &lt;string,int&gt; that is null and 0.
    /// </summary>
    public TuplePerso()
    {
        Item1 = default(T1);
        Item2 = default(T2);
    }
}
