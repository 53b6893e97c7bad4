using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Interface pour preciser que le script est le MonoBehaviour définissant un panel du menu principal et 
// permettant la gestion di panel du IHM présent sur la classe MainMenu
public interface MenuPanel
{
    /// <summary>
    /// ResetSettings reads this as 0 audio, 1 controls and 2 font.
    /// </summary>
    int panel {
        get => 0;
        set { }
    }
    void RefreshTheme();
}

// MonoBehaviour gerant le menu options
public class OptionsPanel : MonoBehaviour, MenuPanel
{
    [SerializeField] private Transform mainMenu; // Le GameObject du panel du menu principal

    private MainMenu menu; // Le MenuPanel du GameObject MainMenu
    private InputAction IABack; // L'inputAction pour le boutton back
    private List<Button> buttons = new List<Button>(); // Tous les boutons du menu
    private List<ControlButton> CBcontrolButtons = new List<ControlButton>(); // Tous les ControlButton
    private List<Slider> sliders = new List<Slider>(); // Tous les sliders

    // Les sliders du menu pour modifier les variables associées aux options
    private Slider mouseSensitivity;
    private Slider masterVolume;
    private Slider ambientVolume;
    private Slider interfaceVolume;
    private Slider musicVolume;
    private Slider sfxVolume;
    private Slider fontSize;

    // Indicateur visuel de la sensitivité de la souris
    private TextMeshProUGUI MSindicator;
    
    // Propriété implémentée par l'interface MenuPanel
    public int panel { get; set; }

    // Fonction appelé avant le début d'exécution du jeu
    void Awake()
    {
        IABack = InputSystem.actions.FindAction("Escape"); // Met à jour le IABack avec l'input associé au back

        // Static, so every ControlButton reports to this panel for conflict checks.
        ControlButton.optionPanel = this; // Met à jour le panel associé à la ControlButton
    }

    // Fonction appelé au début d'exécution du jeu
    void Start()
    {
        // Nettoie les listes de composants
        buttons.Clear(); 
        CBcontrolButtons.Clear();
        sliders.Clear();

        // menu is only assigned here, so RefreshTheme calls before Start return early. The call
        // below applies the first theme.
        menu = GetComponentInParent<MainMenu>(); // Met à jour le menu associé au panel

        // Met à jour les listes de composants avec les composants des enfants du panel
        buttons.AddRange(transform.Find("NavigationPanel").transform.GetComponentsInChildren<Button>().ToList());
        // The child names "NavigationPanel", "ControlsPanel", "AudioPanel" and "FontPanel" must
        // exist, or Find returns null and Start throws. Only the first tab is shown, so the
        // hidden tabs are searched too.
        CBcontrolButtons.AddRange(transform.Find("ControlsPanel").transform.GetComponentsInChildren<ControlButton>(true).ToList());

        // Met à jour les composants sliders du panel
        mouseSensitivity = transform.Find("ControlsPanel").Find("MouseSensitivity").GetComponentInChildren<Slider>(true);
        masterVolume = transform.Find("AudioPanel").Find("MasterVolume").GetComponentInChildren<Slider>();
        ambientVolume = transform.Find("AudioPanel").Find("AmbientVolume").GetComponentInChildren<Slider>();
        interfaceVolume = transform.Find("AudioPanel").Find("InterfaceVolume").GetComponentInChildren<Slider>();
        musicVolume = transform.Find("AudioPanel").Find("MusicVolume").GetComponentInChildren<Slider>();
        sfxVolume = transform.Find("AudioPanel").Find("SFXVolume").GetComponentInChildren<Slider>();
        fontSize = transform.Find("FontPanel").Find("SizeSlider").GetComponentInChildren<Slider>(true);

        // Ajoute les sliders dans la liste de sliders pour les manipuler
        sliders.Add(mouseSensitivity);
        sliders.Add(fontSize);

        // Manage la text box de la sensitivity indicator
        MSindicator = transform.Find("ControlsPanel").Find("MouseSensitivity").Find("Indicator").GetComponent<TextMeshProUGUI>();

        RefreshTheme(); // Set la couleur en fonction de la couleur de l'UI
        
        // Met à jour les sliders en fonction des valeurs atuelles des options du jeu
        mouseSensitivity.value = GameManager.MouseSensitivity;
        masterVolume.value = AudioManager.MasterVolume;
        ambientVolume.value = AudioManager.AmbianceVolume;
        interfaceVolume.value = AudioManager.InterfaceVolume;
        musicVolume.value = AudioManager.MusicVolume;
        sfxVolume.value = AudioManager.PrimarySFX;
        // Maps text size 25..45 onto slider 0..1. For example, 35 gives 0.5. This is the inverse
        // of the fontSize listener below and of SetGlobalTextSize.
        fontSize.value = (GameManager.TextSize - 25f) / 20f;

        // Ajoute des listeners aux sliders pour qu'ils manipulent les variables du GameManager lorsqu'il reçoivent des inputs
        mouseSensitivity.onValueChanged.AddListener((float value) => {
            GameManager.MouseSensitivity = value;
            // Truncates to two decimals for display. For example, 0.1789 becomes 17 and then 0.17.
            MSindicator.text = ((int)(value * 100)/100f).ToString();
        });
        masterVolume.onValueChanged.AddListener((float value) => {
            AudioManager.MasterVolume = value;
        });
        ambientVolume.onValueChanged.AddListener((float value) => {
            AudioManager.AmbianceVolume = value;
        });
        interfaceVolume.onValueChanged.AddListener((float value) => {
            AudioManager.InterfaceVolume = value;
        });
        musicVolume.onValueChanged.AddListener((float value) => {
            AudioManager.MusicVolume = value;
        });
        sfxVolume.onValueChanged.AddListener((float value) => {
            AudioManager.PrimarySFX = value;
        });
        fontSize.onValueChanged.AddListener((float value) => {
            GameManager.TextSize = 25 + (value * 20);
        });

        MSindicator.text = ((int)(GameManager.MouseSensitivity * 100) / 100f).ToString();
        CheckBindConflict(); // Vérifie s'il y a des conflits de bind
    }

    // Appelé lorsque l'object est activé
    private void OnEnable()
    {
        RefreshTheme(); // Rafraichit la couleur en fonction de la couleur de l'UI
    }

    // Fonction appelé pour reset les options d'audio
    void ResetVolumes()
    {
        // The chain sets the manager first, then the slider, whose listener writes the same value
        // again.
        masterVolume.value = AudioManager.MasterVolume = 0.5f;
        ambientVolume.value = AudioManager.AmbianceVolume = 0.5f;
        interfaceVolume.value = AudioManager.InterfaceVolume = 0.5f;
        musicVolume.value = AudioManager.MusicVolume = 0.5f;
        sfxVolume.value = AudioManager.PrimarySFX = 0.5f;
    }

    // Fonction qui est appelé pour reset les options de contrôles
    void ResetControl()
    {
        // Reset tous les binds des boutons de contrôles
        foreach (ControlButton button in CBcontrolButtons)
        {
            button.ResetBind();
        }
        Debug.Log("sensitivity reset");
        mouseSensitivity.value = GameManager.MouseSensitivity = 0.17f; // Reset la sensitivity de la souris à 0.17
    } 

    // Fonction qui est appelé pour reset les options de texte
    void ResetFont()
    {
        // White, the same as entry 0 of SetTextSettings' colour list.
        GameManager.TextColor = new Color(1f, 1f, 1f, 1f);
        GameManager.TextSize = 25f;
        fontSize.value = (GameManager.TextSize - 25f) / 20f;
    }

    // Fonction qui est appelé lorsque le bouton reset est appuyé pour reset le tab actuel
    public void ResetSettings()
    {
        switch (panel)
        {
            case 0: // AudioPanel
                ResetVolumes();
                break;
            case 1: // ControlsPanel
                ResetControl();
                break;
            case 2: // FontPanel
                ResetFont();
                break;
            default:
                break;
        }
    }

    // Fonction qui est appelé pour checker s'il n'y a pas de conflit de bind
    public void CheckBindConflict()
    {
        foreach (ControlButton button in CBcontrolButtons)
        {
            button.SetWarn(false);
            // Conflicts are judged on display strings. A button always matches itself, so Count >
            // 1 means another button shows the same key.
            if (CBcontrolButtons.FindAll(x => x.text.text == button.text.text).Count > 1)
                button.SetWarn(true);
        }
    }

    // Fonction qui est appelé à chaque frame
    void Update()
    {
        ManageInput(); // Manage les inputs
    }

    // Fonction appelée pour selectionner tous les boutons du menu lorsqu'ils sont hover
    public void RefreshTheme()
    {
        if (menu == null) return; // Return s'il n'y a pas de menu associé au panel pour éviter les erreurs

        ColorBlock colors = menu.getColor; // Récupère la couleur du menu

        foreach (Button btn in buttons) // Pour chaque boutons
        {
            // The colour-choice buttons are matched by GameObject name and keep their own colours.
            if (btn.name != "WhiteButton" && btn.name != "BlueButton" && btn.name != "OrangeButton") // S'il ne change pas de couleurs
                btn.colors = colors; // Set la couleur du button à celle du menu
        }

        foreach (Slider sld in sliders) // Pour chaque sliders
        {
            // Set la couleur d'un élément du slider sur la couleur du menu (aussi dans les tabs cachés)
            sld.transform.Find("Fill Area").GetComponentInChildren<Image>(true).color = colors.highlightedColor;
        }
    }

    // Sauvegarde les options du jeu dans le fichier appsettings
    public void SaveSettings()
    {
        // Writes the settings, then pushes each volume to its group by name. The master volume is
        // not pushed here.
        SaveManager.SaveUserSettings();
        AudioManager.Instance.SetVolumeAll("SFX", AudioManager.PrimarySFX);
        AudioManager.Instance.SetVolumeAll("Ambiance", AudioManager.AmbianceVolume);
        AudioManager.Instance.SetVolumeAll("Interface", AudioManager.InterfaceVolume);
        AudioManager.Instance.SetVolumeAll("Music", AudioManager.MusicVolume);
    }

    // Fonction pour gerer les inputs
    void ManageInput()
    {
        if (IABack.WasPressedThisFrame()) // Si le bouton de retour est appuyé
        {
            // Escape saves first, then shows the main menu and closes this panel, as Back does.
            SaveSettings(); // Sauvegarde les modifications apportés aux settings
            mainMenu.gameObject.SetActive(true); // Retourne au menu principal
            gameObject.SetActive(false); // Ferme ce panel
        }
    }
}
