/*
 * Keeps at most one journal tab open. Each Open method first hides all four panels and deselects
 * all four buttons, then shows its own panel and selects its own button. The craft tab opens at
 * start.
 */
using UnityEngine;

public class JournalTabsUI : MonoBehaviour
{
    [Header("Panels")]
    [SerializeField] private GameObject craftPanel;
    [SerializeField] private GameObject tutoPanel;
    [SerializeField] private GameObject storyPanel;
    [SerializeField] private GameObject recipePanel;

    [Header("Buttons")]
    [SerializeField] private JournalTabButtonUI craftButton;
    [SerializeField] private JournalTabButtonUI tutoButton;
    [SerializeField] private JournalTabButtonUI storyButton;
    [SerializeField] private JournalTabButtonUI recipeButton;

    void Start()
    {
        OpenCraftTab(); // par défaut
    }

    /// <summary>
    /// Panels left unassigned are skipped by the null checks.
    /// </summary>
    void CloseAllTabs()
    {
        if (craftPanel != null) craftPanel.SetActive(false);
        if (tutoPanel != null) tutoPanel.SetActive(false);
        if (storyPanel != null) storyPanel.SetActive(false);
        if (recipePanel != null) recipePanel.SetActive(false);

        craftButton?.Deselect();
        tutoButton?.Deselect();
        storyButton?.Deselect();
        recipeButton?.Deselect();
    }

    public void OpenCraftTab()
    {
        // Closing everything first keeps the tabs exclusive; without it, the previous panel would
        // stay visible.
        CloseAllTabs();
        craftPanel?.SetActive(true);
        craftButton?.Select();
    }

    public void OpenTutoTab()
    {
        CloseAllTabs();
        tutoPanel?.SetActive(true);
        tutoButton?.Select();
    }

    public void OpenStoryTab()
    {
        CloseAllTabs();
        storyPanel?.SetActive(true);
        storyButton?.Select();
    }

    public void OpenRecipeTab()
    {
        CloseAllTabs();
        recipePanel?.SetActive(true);
        recipeButton?.Select();
    }
}
