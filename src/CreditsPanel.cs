using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour, MenuPanel
{
    [SerializeField] private Transform mainMenu;
    MainMenu menu;
    List<Button> buttons;
    InputAction IABack;

    void Awake()
    {
        // Looks up the project-wide action named "Escape". If it is absent, FindAction returns
        // null and Update throws.
        IABack = InputSystem.actions.FindAction("Escape");
    }
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        menu = this.GetComponentInParent<MainMenu>();
        buttons = this.GetComponentsInChildren<Button>().ToList();
        RefreshTheme();
    }
    /// <summary>
    /// On the first enable this runs before Start, so menu is still null and Start applies the
    /// theme instead.
    /// </summary>
    void OnEnable()
    {
        RefreshTheme();
    }

    // Update is called once per frame
    void Update()
    { ManageInput(); }
    public void RefreshTheme()
    {
        if (menu == null) return;
        ColorBlock block = menu.getColor;
        // Normal colour is forced to white on top of the theme's colours.
        block.normalColor = Color.white;
        foreach (Button button in buttons)
        {
            button.colors = block;
        }
    }
    void ManageInput()
    {
        if (IABack.WasPressedThisFrame())
        {
            // Reactivates the main menu and closes this panel, as Back does.
            mainMenu.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
