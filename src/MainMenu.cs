using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private List<Sprite> backgrounds = new List<Sprite>();
    [SerializeField] private List<Sprite> masks = new List<Sprite>();
    [SerializeField] private List<Sprite> logos = new List<Sprite>();
    [SerializeField] private List<ColorBlock> colors = new List<ColorBlock>();
    [SerializeField] private List<GameObject> panelList = new List<GameObject>();
    /// <summary>
    /// Filled only in Start from panelList. Every entry must carry a MenuPanel component, or
    /// RefreshTheme calls into null.
    /// </summary>
    [SerializeField] private List<MenuPanel> panels = new List<MenuPanel>();
    private int theme;
    private int max;

    /// <summary>
    /// These getters index by the current theme and are read by sub-panels after RefreshTheme has
    /// chosen it.
    /// </summary>
    public Sprite getBackground { get { return backgrounds[theme]; } }
    public Sprite getMask { get => masks[theme]; }
    public Sprite getLogo { get => logos[theme]; }
    public ColorBlock getColor { get => colors[theme]; }
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Liberation du curseur
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Remplissage de la liste du manager
        foreach (GameObject panel in panelList)
        {
            panels.Add(panel.GetComponent<MenuPanel>());
        }
        // Chargement des paramètres de l'utilisateur
        SaveManager.LoadUserSettings();
        RefreshTheme();
    }


    public void RefreshTheme()
    {
        // The shortest list bounds the theme so it indexes all four lists: 3 backgrounds and 4
        // masks give max 3.
        max = Mathf.Min(backgrounds.Count, masks.Count, logos.Count, colors.Count);
        // Integer Random.Range excludes the upper bound, so max 3 yields 0, 1 or 2. The lookups
        // below need children Background/Image (Image and Animator), Background/Mask and Back.
        theme = Random.Range(0, max);

        //hardcoded pour l'instant pcq je suis sûr de mes enfants et ça me saoule
        transform.Find("Background").Find("Image").GetComponent<Image>().sprite = backgrounds[theme];
        // The animator gets the same index as the sprite so the animation matches the chosen
        // background.
        transform.Find("Background").Find("Image").GetComponent<Animator>().SetInteger("BGIndex", theme);
        transform.Find("Background").Find("Mask").GetComponent<Image>().sprite = masks[theme];
        transform.Find("Back").GetComponent<Button>().colors = colors[theme];

        //Propagation du changement de thème à tous les sous-panels
        foreach (MenuPanel panel in panels)
        {
            // Runs after the theme is chosen, because sub-panels read it back through the getters.
            panel.RefreshTheme();
        }
    }
    public void Resume()
    {
        // On simule un clique qui stop le dernier bouton clicker
        EventSystem.current.SetSelectedGameObject(null);

        // On annonce au jeu qu'on joue plus
        GameManager.GameState = GameManager.GAME_STATE.PLAY;

        // Cache le menu
        this.transform.gameObject.SetActive(false);

        // Verrouille le curseur
        Cursor.lockState = CursorLockMode.Locked;
    }
    public void LoadMenu()
    {
        // The scene named "Menu" must be in the build's scene list.
        SceneManager.LoadScene("Menu");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
