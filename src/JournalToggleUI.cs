/*
 * Shows and hides the journal root from an Input System action or from direct calls. The mouse
 * cursor is locked while the journal is closed and freed while it is open. The static
 * IsJournalOpen flag mirrors the state, so other code can read it without a reference. The action
 * subscription follows the component's enable state.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class JournalToggleUI : MonoBehaviour
{
    public static JournalToggleUI instance { get; private set; }

    [SerializeField] private GameObject journalRoot;
    [SerializeField] private InputActionReference toggleAction;
    public static bool IsJournalOpen = false;

    private bool journalOpen =>
        journalRoot != null && journalRoot.activeSelf;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        if (toggleAction != null)
        {
            toggleAction.action.performed += OnToggle;
        }
    }

    private void OnDisable()
    {
        if (toggleAction != null)
        {
            toggleAction.action.performed -= OnToggle;
        }
    }

    private void Start()
    {
        // Starts with the cursor locked and the journal hidden, which matches IsJournalOpen's
        // initial false.
        Cursor.lockState = CursorLockMode.Locked;

        if (journalRoot != null)
        {
            journalRoot.SetActive(false);
        }
    }

    private void OnToggle(InputAction.CallbackContext context)
    {
        ToggleJournal();
    }

    public void ToggleJournal()
    {
        if (journalRoot == null)
        {
            return;
        }

        journalRoot.SetActive(!journalRoot.activeSelf);
        IsJournalOpen = journalRoot.activeSelf;

        // journalOpen reads activeSelf after it has just been flipped, so the cursor follows the
        // new state.
        Cursor.lockState = journalOpen
            ? CursorLockMode.None
            : CursorLockMode.Locked;
    }
    public void CloseJournal()
    {
        if (journalRoot == null)
        {
            return;
        }

        journalRoot.SetActive(false);
        IsJournalOpen = false;

        Cursor.lockState = CursorLockMode.Locked;
    }
}
