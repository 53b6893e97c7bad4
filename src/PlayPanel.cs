using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// MonoBehavior correspondant au panel jouer du menu du jeu
public class PlayPanel : MonoBehaviour, MenuPanel
{
    [SerializeField] private TextMeshProUGUI textSlotDeleteConfirm; // Le text box qui indique quel slot le joueur peut delete dans le panel de cinematique

    [SerializeField] private Transform mainMenu; // La transform du MainMenuPanel

    [SerializeField] private Texture2D emptyScreenSprite;

    [SerializeField] private Transform saveInterractionPanel;

    [SerializeField] private LoadingScreen loadingScreen; // Componsant de la loading bar
    [SerializeField] private bool loadSceneAsync = true; // Check au debug si il faut load le jeu en asynchrone ou non

    private MainMenu menu; // Composant MainMenu parent du PlayPanel

    private List<Button> buttons = new List<Button>(); // Liste des boutons

    private List<Button> savesButtons = new List<Button>(); // Liste des boutons de savefile
    private List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>(); // liste des textes

    private List<TextMeshProUGUI> savesText = new List<TextMeshProUGUI>(); // Liste of the Text in the empty saves

    private Button playButton; // Script du bouton play
    private Transform difficultyPanel; // Panel de choix de la difficulté
    private Transform confirmationPanel; // Panel d'affichage avant suppression du save

    private List<SaveEmplacementMenu> savesEmplacement; // Les emplacements de saves
    private Texture2D emptySaveSprite; // Le sprite de base de l'emplacement des saves

    private InputAction IABack; // InputAction pour retourner sur le menu principal
    private InputAction IAPlay; // InputAction pour play une partie
    private InputAction IADelete; // InputAction pour delete une partie

    // Fonction appelé avant le début du jeu
    void Awake()
    {
        IABack = InputSystem.actions.FindAction("Escape"); // Met à jour l'InputAction association  au retour du panel
        IAPlay = InputSystem.actions.FindAction("Interact"); // Met à jour l'InputAction association à l'action d'appuyer sur le button
        IADelete = InputSystem.actions.FindAction("F"); // Met à jour l'InputAction associé à l'action de suppression de save
    }

    // Fonction appelé au début de l'execution du jeu
    void Start()
    {
        buttons.Clear();
        savesButtons.Clear();
        savesText.Clear();

        menu = GetComponentInParent<MainMenu>(); // Récupère le composant menu depuis le parent

        // Ajoute le texte dans les préférences du joueur et ses boutons à la liste de boutons
        texts.Add(saveInterractionPanel.GetComponentInChildren<TextMeshProUGUI>());
        buttons.AddRange(saveInterractionPanel.GetComponentsInChildren<Button>());

        // Récupère le composant du bouton play
        playButton = saveInterractionPanel.Find("PlaySave").GetComponent<Button>(); 

        // Récupère la transform du panel de choix de difficulté 
        difficultyPanel = transform.Find("ModeChoosePanel");
        buttons.AddRange(difficultyPanel.GetComponentsInChildren<Button>()); // Ajoute ses boutons à la liste de boutons

        // Récupère la transform du panel avant confirmation de suppression
        confirmationPanel = transform.Find("RaycastStopDeletion");

        // Récupère une liste de transform des bouttons de save
        savesEmplacement = GetComponentsInChildren<SaveEmplacementMenu>().ToList();
        foreach(SaveEmplacementMenu save in savesEmplacement) // Pour chaque bouton prendre sa liste de composant
        {
            savesButtons.Add(save.gameObject.GetComponent<Button>());
            savesText.Add(save.gameObject.GetComponentInChildren<TextMeshProUGUI>());
        }

        // The first slot's starting texture serves as the empty-slot image, so at least one
        // SaveEmplacementMenu child is required.
        emptySaveSprite = savesEmplacement[0].SpriteTex; // Récupère le sprite de base de l'emplacement des saves

        // Ensures the folder exists so EnumerateDirectories below does not throw.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Saves")) // Créera le dossier saves dans le chemin d'accès s'il n'existe pas
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Saves"); 
        }

        LoadSaveEmplacement(Application.persistentDataPath + "/Saves"); // Charge les emplacements de sauvegarde

        RefreshTheme(); // Set la couleur en fonction de la couleur de l'UI
    }

    // Appelé lorsque l'objet est actif pour rafraichir sa couleur
    void OnEnable()
    {
        RefreshTheme();
    }

    private void Update() // Fonction appelé à chaque frame
    {
        // SlotNumber 0, also returned when the key is absent, means no slot is chosen. Valid slots
        // are 1 to 4.
        if (PlayerPrefs.GetInt("SlotNumber") != 0) // Si le slot n'est pas 0
        {
            textSlotDeleteConfirm.text = "Slot " + PlayerPrefs.GetInt("SlotNumber").ToString(); // Change le text de la box de delete confirm pour que le joueur voit quel slot va etre delete
            saveInterractionPanel.GetComponentInChildren<TextMeshProUGUI>().text = "Slot " + PlayerPrefs.GetInt("SlotNumber").ToString();
        }
        else // Sinon
        {
            textSlotDeleteConfirm.text = "Error";
            saveInterractionPanel.GetComponentInChildren<TextMeshProUGUI>().text = "Error";
        }
        ManageInput(); // Manage les inputs, en dernier: Escape ferme ce panel
    }

    // Fonction d'actualisation de la couleur en fonction de la couleur du menu
    public void RefreshTheme()
    {
        if (menu == null) return; // Return s'il n'y a pas de menu associé au panel pour éviter les erreurs

        ColorBlock colors = menu.getColor; // Récupère la couleur du menu
        // ColorBlock is a struct, so changing selectedColor on this copy leaves colors unchanged.
        ColorBlock selectedColors = colors; // Set les couleurs des boutons de sauvegardes
        selectedColors.selectedColor = selectedColors.highlightedColor; // Set la couleur select des boutons de sauvegarde sur la couleur highlight du menu

        foreach (Button btn in buttons) // Pour chaque boutons
        {
            btn.colors = colors; // Set la couleur du button à celle du menu
        }

        for(int i = 0; i < savesButtons.Count; i++) // Pour chaque boutons de sauvegarde
        {
            savesButtons[i].colors = selectedColors; // Set la couleur du bouton à celle du menu
            savesText[i].color = colors.normalColor; // Set la couleur du texte associé à celle du menu
        }

        foreach (TextMeshProUGUI txt in texts) // Pour chaque textes
        {
            txt.color = colors.highlightedColor; // Set la couleur du texte colors.highlightedColor;
        } 
    }

    // Fonction pour gerer les inputs
    void ManageInput()
    {
        if (IABack.WasPressedThisFrame()) // Si le bouton de retour est appuyé
        {
            if (confirmationPanel.gameObject.activeSelf == true) // Si la box de confirmation de delete est actif
                confirmationPanel.gameObject.SetActive(false); // Enleve le panel
            else
            {
                mainMenu.gameObject.SetActive(true); // Retourne au menu principal
                gameObject.SetActive(false); // Ferme ce panel, comme le bouton Back
            }
        }
        // The play and delete shortcuts only work once a slot is chosen.
        if (PlayerPrefs.GetInt("SlotNumber") != 0) // Si le slot n'est pas 0
        {
            if (IAPlay.WasPressedThisFrame()) // Si le bouton du play à été appuyé
            {
                // Runs whichever listener SetPlayFunction installed last.
                playButton.onClick.Invoke(); // Lance l'action du bouton play
            }
            if (IADelete.WasPressedThisFrame()) // Si le bouton de delete a été appuyé
            {
                confirmationPanel.gameObject.SetActive(true); // Lance le panel pour confirmer le delete
            }
        }
    }

    // Fonction appelé pour lancer le jeu 
    public void StartGame()
    {
        // S'il n'y a pas de loadingScreen
        // OU si on active pas le chargement asynchrone
        // Alors, on lance le jeu rapidement
        if(!loadSceneAsync || loadingScreen == null)
        {
            SceneManager.LoadScene("MapGame");
        }
        else
        {
            loadingScreen.gameObject.SetActive(true);
            StartCoroutine(loadingScreen.LaunchGame());
        } 
    }

    // Fonction appelé pour supprimer une sauvegarde
    public void DeleteSave()
    {
        // The folder name is "Slot" plus the number, and the array index is the number minus 1.
        // SlotNumber 0 gives index -1 and throws.
        SaveManager.DeleteSave("Slot" + PlayerPrefs.GetInt("SlotNumber").ToString());
        savesEmplacement[PlayerPrefs.GetInt("SlotNumber") - 1].SpriteTex = emptySaveSprite;
        savesEmplacement[PlayerPrefs.GetInt("SlotNumber") - 1].Empty = true;
    }

    //Get the save number from the file name
    //Renvoi le numéro de sauvegarder à partir du nom de fichier
    private int getSaveNumberFromName(string name)
    {
        // Returns the last digit in the name, or 5 when there is none. "Slot3" gives 3 and
        // "Slot12" gives 2. Callers reject results outside 1 to 4.
        int saveNumber = 5;

        foreach (char c in name)
        {
            if (c >= '0' && c <= '9')
            {
                saveNumber = c - '0';
            }
        }
        return saveNumber;
    }

    public void SetPlayFunction() // Fonction pour select la fonction "play" en fonction de si la save est vide ou non
    {
        playButton.onClick.RemoveAllListeners(); // Remove les fonctions associés au bouton play
        // SlotNumber must be 1 to 4 here.
        if (savesEmplacement[PlayerPrefs.GetInt("SlotNumber") - 1].Empty) // Si la save est vide
        {
            playButton.onClick.AddListener(() => // Rajoute les fonctions à appelé lorsque le bouton play est appuyé
            { 
                // An empty slot opens the difficulty choice instead of starting the game.
                GameManager.GameState = GameManager.GAME_STATE.CINEMATIC; // Update le GameManager avec le nouvel état
                difficultyPanel.gameObject.SetActive(true); // Active le panel de difficulté
            });
        }
        else // Sinon
        {
            playButton.onClick.AddListener(() => // Rajoute les fonctions à appelé lorsque le bouton play est appuyé
            { 
                GameManager.GameState = GameManager.GAME_STATE.PLAY; // Update le GameManager avec le nouvel état
                StartGame(); // Lance la partie
            }); 
        }
    }

    //Load the save emplacement with their data
    private void LoadSaveEmplacement(string savesPath)
    {
        List<string> savesDir = new List<string>();
        savesDir = System.IO.Directory.EnumerateDirectories(savesPath).ToList(); //Get the number of saves from the path Saves
        // Reads at most the first four folders in enumeration order. The break stops at the first
        // bad name and skips any later folders.
        for (int i = 0; i < Mathf.Min(savesDir.Count, 4); i++) // For each save emplacement
        {
            savesDir[i] = SaveManager.getDirectoryName(savesDir[i]);

            if (getSaveNumberFromName(savesDir[i]) < 1 || getSaveNumberFromName(savesDir[i]) > 4)
                break;

            //Take the save file
            //prendre le fichier de sauvegarde 
            Texture2D newTex = new Texture2D(1920, 1080);

            // A slot is marked used whenever saveScreen.png exists, even if decoding fails. A slot
            // without the file stays empty.
            if (System.IO.File.Exists(Application.persistentDataPath + "/Saves/" + savesDir[i] + "/saveScreen.png"))
            {
                if (newTex.LoadImage(System.IO.File.ReadAllBytes(Application.persistentDataPath + "/Saves/" + savesDir[i] + "/saveScreen.png")))
                {
                    savesEmplacement[getSaveNumberFromName(savesDir[i]) - 1].GetComponent<SaveEmplacementMenu>().SpriteTex = newTex;
                }
                else
                {
                    savesEmplacement[getSaveNumberFromName(savesDir[i]) - 1].GetComponent<SaveEmplacementMenu>().SpriteTex = newTex;
                    Debug.Log("Saves/" + savesDir[i] + "/saveScreen.png don't load");
                }
                savesEmplacement[getSaveNumberFromName(savesDir[i]) - 1].GetComponent<SaveEmplacementMenu>().Empty = false;
            }
            else
            {
                Debug.Log("Saves/" + savesDir[i] + "/saveScreen.png don't exist");
            }

            
        }
    }
}
