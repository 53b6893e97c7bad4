/*
 * Asset holding the cooking recipe list that RecepieScript searches in order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CookingDatabase", menuName = "Cooking/Database")]
public class CookingDatabaseSO : ScriptableObject
{
    public List<RecipeSO> recipes = new();
}
