using System.Collections.Generic;
using TMPro;
using UnityEngine;

// MonoBehavior permettant de manage les options de texte du jeu
public class SetTextSettings : MonoBehaviour
{
    /// <summary>
    /// Order is the index used by SetGlobalTextColor: 0 white, 1 blue, 2 orange. Any other index
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    static private List<Color> PossibleTextColors = new List<Color> // Liste des couleurs de contrôles disponibles
    {
        new Color(1f, 1f, 1f, 1f), // Blanc
        new Color(0.5294118f, 0.5960785f, 0.6784314f, 1f), // Bleu 
        new Color(0.8078431f, 0.6392157f, 0.4235294f, 1f) // Orange
    };

    private TextMeshProUGUI text; // TextMeshProUGUI correspondant au MonoBehaviour

    // Fonction appelé lorsque l'objet est actif
    void OnEnable()
    {
        text = gameObject.GetComponent<TextMeshProUGUI>(); // Met à jour le TextMeshProUGUI
    }

    // Fonction appelé à chaque frame
    void Update()
    {
        // Met à jour les attributs du texte en fonction des variables du GameManager
        text.color = GameManager.TextColor;
        text.fontSize = GameManager.TextSize;
    }

    // Fonction setant la couleur du texte globale du jeu
    static public void SetGlobalTextColor(int color)
    {
        GameManager.TextColor = PossibleTextColors[color];
    }

    // Fonction setant la taille du texte globale du jeu
    static public void SetGlobalTextSize(float size)
    {
        // 0 gives 25, 0.5 gives 35 and 1 gives 45.
        GameManager.TextSize = 25 + (20 * size);
    }
}
