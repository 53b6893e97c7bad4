using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Class that manage the inforamations of a saveFile on the menu screen
// Classe qui manage les information d'une sauvegarde sur l'écran du menu
public class SaveEmplacementMenu : MonoBehaviour
{
    private Texture2D sprite; // Le sprite lié au emplacement de sauvegarde
    private Image image; // le componsant image de l'emplacement

    private bool isEmpty = true; // Vérifie si l'emplacement est vide ou non

    /// <summary>
    /// Builds a new Sprite over the whole texture with a centred pivot. The image must already be
    /// set by Awake, and a null value throws.
    /// </summary>
    public Texture2D SpriteTex {
        get => sprite;
        set {
            sprite = value;
            image.sprite = Sprite.Create(sprite, new Rect(Vector2.zero, new Vector2(sprite.width, sprite.height)), new Vector2(0.5f, 0.5f));
        }
    }

    public bool Empty
    {
        get => isEmpty;
        set => isEmpty = value;
    }

    // Fonction appelé avant le début d'exécution du jeu
    void Awake()
    {
        image = GetComponentInChildren<Image>();
        // Keeps the starting texture so PlayPanel can reuse it as the empty image.
        sprite = image.sprite.texture;
    }

    // Fonction appelé pour setter le currentSlot PlayerPref
    static public void SetSaveNumber(int slotNumber = 5)
    {
        PlayerPrefs.SetInt("SlotNumber", slotNumber);
    }

    // Fonction appelé pour setter la dificulté PlayerPref
    static public void SetDifficulty(int difficulty = 2)
    {
        PlayerPrefs.SetInt("Difficulty", difficulty);
    }
}
