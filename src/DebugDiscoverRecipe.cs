/*
 * On Start, adds the assigned recipe to the assigned journal.
 */
using UnityEngine;

public class DebugDiscoverRecipe : MonoBehaviour
{
    public Craft_Journal journal;
    public CraftRecipe recipe;

    private void Start()
    {
        journal.AddRecipe(recipe);
    }
}
