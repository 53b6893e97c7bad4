/*
 * One recipe entry: an item, how many of it, and an icon.
 */
using UnityEngine;

[System.Serializable]
public class CraftIngredient
{
    public ItemData item;
    public int quantity;

    [Header("UI")]
    public Sprite icon;
}
