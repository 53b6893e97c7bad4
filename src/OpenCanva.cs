/*
 * Runs a pause menu opened with the "Escape" input action. Start locks the cursor and sets the
 * load button's interactability from difficulty. Each frame Update also keeps the pause canvas,
 * inventory and journal from being shown at the same time, calling GameManager's OpenInterface or
 * CloseInterface to match. ToggleCanva flips the canvas and sets cursor lock and game state to
 * fit.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OpenCanva : MonoBehaviour
{
    private InputAction IAOpenCanva;
    [SerializeField] private GameObject canvas;
    [SerializeField] private Button loadButton;

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        IAOpenCanva = InputSystem.actions.FindAction("Escape");

        if(loadButton != null && GameManager.instance != null)
        {
            // The button's active state is saved, the button is shown to set interactable, then it
            // is put back, so its visibility is unchanged.
            bool wasActive = loadButton.gameObject.activeSelf;
            loadButton.gameObject.SetActive(true);
            // Difficulty 3 or higher leaves the load button non-interactable.
            loadButton.interactable = GameManager.instance.difficulty < 3;
            loadButton.gameObject.SetActive(wasActive);
        }
    }

    void Update()
    {
        // On Escape, running audio toggles pause and the inventory and journal close before the
        // pause canvas flips.
        if(IAOpenCanva.WasPressedThisFrame())
        {
            // gestion pause des musiques
            AudioManager.Instance.TogglePauseAllRunning();
            if (InventaireBag.instance != null)
                InventaireBag.instance.CloseInventory();
            JournalToggleUI.instance.CloseJournal();
            ToggleCanva();
        }

        // Without an inventory instance, none of the canvas and interface checks below run.
        if(InventaireBag.instance == null)
            return;

        // While the pause canvas is up, the inventory is forced closed every frame.
        if(canvas.activeSelf)
            InventaireBag.instance.CloseInventory();
        
        // An open inventory or journal hides the pause canvas and closes the interface; otherwise,
        // with the canvas hidden, OpenInterface is called every frame.
        if(InventaireBag.instance.isInventoryOpen || JournalToggleUI.IsJournalOpen)
        {
            if(canvas.activeSelf)
                canvas.SetActive(false);
            GameManager.instance.CloseInterface();
        }
        else 
        {
            if(!canvas.activeSelf)
                GameManager.instance.OpenInterface();
        }
    }
    
    public void BackToMenu()
    {
        SceneManager.LoadScene("Menu");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ToggleCanva()
    {
        canvas.SetActive(!canvas.activeSelf);

        // The cursor is free while the menu shows and locked otherwise; the state switches between
        // PAUSE and PLAY the same way.
        Cursor.lockState = canvas.activeSelf ? CursorLockMode.None : CursorLockMode.Locked;
        GameManager.GameState = canvas.activeSelf ? GameManager.GAME_STATE.PAUSE : GameManager.GAME_STATE.PLAY;
        // Toggling either way turns the watch off, so the player must reopen it.
        PlayerWatch.instance.isActive = false;
        GameManager.instance.CloseInterface();
    }
}
