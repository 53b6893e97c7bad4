/*
 * Lazily loads one database asset named ItemDatabase from Resources. It keeps a name-to-item
 * dictionary built from the asset's Items list. Get uses that dictionary to turn keys such as
 * "arrow" into ItemData.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Dev/Item Database")]
public class ItemDatabase : ScriptableObject
{
    public List<ItemData> Items = new();

    private Dictionary<string, ItemData> byName;
    private static ItemDatabase _instance;

    public static ItemDatabase Instance {
        get {
            if(_instance==null)
            {
                // Loading happens on first access. If the asset is missing, an error is logged,
                // _instance stays null and the next access tries again.
                _instance = Resources.Load<ItemDatabase>("ItemDatabase");
                if(_instance != null)
                {
                    _instance.BuildLookup();
                }
                else
                {
                    Debug.LogError("ItemDatabase not found.");
                }
            }

            return _instance;
        }
    }

    void OnEnable()
    {
        
    }

    public ItemData Get(string itemName)
    {
        if(byName == null)
        {
            BuildLookup();
        }

        // An unknown name yields null rather than throwing.
        return byName.TryGetValue(itemName, out var itemData) ? itemData : null;
    }

    public void BuildLookup()
    {
        if(byName == null)
        {
            byName = new Dictionary<string, ItemData>();
        }
        else
        {
            byName.Clear();
        }

        foreach(var item in Items)
        {
            if(item == null)
            {
                continue;
            }

            // Keys are asset names. Null entries are skipped, and on duplicate names the first
            // item in the list wins.
            if(!byName.ContainsKey(item.Key))
            {
                byName.Add(item.Key, item);
            }
        }
    }
}
