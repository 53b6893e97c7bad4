using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Classe représentant les boutons de modifications des contrôles du jeu
public class ControlButton : MonoBehaviour
{
    static public OptionsPanel optionPanel;
    static public InGameSettings inGameOptionPanel;

    [SerializeField] private InputActionReference input; // Le input d'action associé au bouton
    [SerializeField] private Image warnSprite; // Sprite de warning
    public TextMeshProUGUI text; // Texte du bouton

    private Button button; // Le composant button
    private PropertyInfo buttonState; // L'état du button
    private Graphic bgSprite; // Le sprite en background pour afficher l'état du button

    private int vec2Index = 0; // Index du vector 2 possibles associés au control

    private bool isEscape; // Vérifie si le bouton est en rebind state

    // Fonction appelé avant le début du jeu
    void Awake()
    {
        // Met tous les attributs à jour
        button = GetComponent<Button>();
        // Reads Button's non-public currentSelectionState by name through reflection. Update casts
        // it to int, so the property name must stay exact or GetProperty returns null.
        buttonState = typeof(Button).GetProperty("currentSelectionState", BindingFlags.Instance | BindingFlags.NonPublic);
        bgSprite = transform.parent.GetComponent<Graphic>();

        // Set l'index du vector associé au pour que les inputs soient identifié 
        // (W-A-S-D, left-right-up-down sont séparé entre les binding path 1 et 2 de leur action, 
        // on recupère donc leur numéro pour pouvoir les modifier)
        switch (transform.parent.name) 
        {
            // vec2Index is the binding index used for display, reset and rebind. Parent names must
            // match these strings exactly; any other parent leaves index 0.
            case "Forward":
                vec2Index = 1; break;
            case "Backward":
                vec2Index = 2; break;
            case "Left":
                vec2Index = 3; break;
            case "Right":
                vec2Index = 4; break;
            case "Pause":
                isEscape = true; break;
            default: break;
        }
    }

    // Met à jour le state du bouton
    void Update()
    {
        // Keeps the RGB and only toggles alpha: 0 when the state is 0, 1 for any other state.
        bgSprite.color = new Color(bgSprite.color.r,
                                   bgSprite.color.g,
                                   bgSprite.color.b,
                                   (((int)buttonState.GetValue(button)) == 0) ? 0 : 1);
    }

    // S'active lorsque le gameObject est set sur enabled
    private void OnEnable()
    {
        // Refreshes the label and the conflict warnings each time the button is shown.
        EndRebind();
    }

    // Fonction appelé pour set le warning en fonction de s'il est actif ou non
    public void SetWarn(bool active)
    {
        warnSprite.gameObject.SetActive(active);
    }

    // Met à jour le texte en fonction de la touche binded pour l'input associé au bouton
    private void UpdateText()
    {
        text.text = input.action.GetBindingDisplayString(vec2Index);
    }

    // Appelé pour avertir le menu de modification de contrôle manager de la fin du rebind pour qu'il applique les modifications
    private void EndRebind()
    {
        UpdateText();
        // Clears the UI selection so the button does not stay in its selected state after a
        // rebind.
        EventSystem.current.SetSelectedGameObject(null);

        // Only one panel is told; when both statics are set, the main-menu panel wins.
        if (optionPanel != null)
            optionPanel.CheckBindConflict();
        else if (inGameOptionPanel != null)
            inGameOptionPanel.CheckBindConflict();
    }

    // Si le binding bind la touche souris gauche, ne l'accepte pas
    private void CheckLMB(InputActionRebindingExtensions.RebindingOperation operation)
    {
        // On the pause action, any control whose path contains "leftButton" or "press" cancels the
        // rebind. Any other control completes on its first potential match.
        if (operation.selectedControl.path.Contains("leftButton") || operation.selectedControl.path.Contains("press"))
        {
            operation.Cancel();
        }
        else
        {
            operation.Complete();
        }
    }

    // Appelé pour reset le binding associé au bouton
    public void ResetBind()
    {
        // Copies the path from the "DefaultControls" map, so that map needs an action with the
        // same name and the same binding order.
        input.action.ApplyBindingOverride(vec2Index,
            InputSystem.actions.FindActionMap("DefaultControls")
            .FindAction(input.action.name)
            .bindings[vec2Index]
            .effectivePath);
        EndRebind();
    }

    // Appelé lorsque le joueur clique sur le bouton pour lancer le rebind du binding associé dans l'InputActionRebindingExtensions
    public void Rebind()
    {
        input.action.Disable(); // Disable l'inputAction pour que l'ancien input ne fasse plus rien pendant le rebind
        // Only the pause action gets the match filter. This branch returns before the Enable
        // below, so the pause action is enabled again when its rebind completes or is cancelled.
        if (isEscape)
        {
            input.action.PerformInteractiveRebinding()
                .WithTargetBinding(vec2Index)
                .OnPotentialMatch(operation => CheckLMB(operation))
                .OnComplete(operation => { input.action.Enable(); EndRebind(); operation.Dispose(); })
                .OnCancel(operation => { input.action.Enable(); EndRebind(); operation.Dispose(); })
                .Start();
            return;
        }
        else
        {
            input.action.PerformInteractiveRebinding()
                .WithTargetBinding(vec2Index)
                .OnComplete(operation => { EndRebind(); operation.Dispose(); })
                .Start();
        }
        input.action.Enable(); // Enable l'inputAction pour pouvoir setter les nouveaux binding
    }
}
