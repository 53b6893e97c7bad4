using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class InteractionData
{
    public Sprite icon; // Icône affichée
    public string text; // Texte à afficher
    public UnityEvent onInteract; // Ce qui se passe lors de l'interaction
}

/// <summary>
/// Inspector data only. It pairs two actions for E and two for A, and nothing in this class reads
/// them.
/// </summary>
public class InteractableObject : MonoBehaviour
{
    public InteractionData eAction1;
    public bool eCanToggleState;
    public InteractionData eAction2;

    [Header("INTERACTION A")]
    public bool useAInteraction;
    public InteractionData aAction1;
    public bool aCanToggleState;
    public InteractionData aAction2;

    [Header("INTERACTION E")]
    public bool useEInteraction = true;
}
