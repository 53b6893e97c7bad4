/*
 * Themes the main menu panel from its parent MainMenu: the title image takes the current logo, and
 * each button found under the panel takes the current colour block. Start also makes sure a Saves
 * folder exists under the persistent data path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainPanel : MonoBehaviour, MenuPanel
{
    MainMenu menu;
    Image title;
    List<Button> buttons;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        menu = this.GetComponentInParent<MainMenu>();
        buttons = this.GetComponentsInChildren<Button>().ToList();
        title = this.transform.Find("Title").GetComponent<Image>();
        RefreshTheme();
        if (!Directory.Exists(Application.persistentDataPath + "/Saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Saves");
        }
    }
    void OnEnable()
    {
        RefreshTheme();
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void RefreshTheme()
    {
        // OnEnable runs before Start on the first enable, while menu is still unset, so the call
        // returns there and Start applies the theme instead.
        if (menu == null) return;
        if (title == null) title = this.transform.Find("Title").GetComponent<Image>();
        if (title != null)
        {
            title.sprite = menu.getLogo;
        }

        ColorBlock block = menu.getColor;

        foreach (Button button in buttons)
        {
            button.colors = block;
        }
    }
    public void QuitGame()
    {
        Application.Quit();
    }
}
