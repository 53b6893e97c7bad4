/*
 * Opens and closes a cooking menu when the player presses an interact action while within range of
 * this object. Input only changes isInterfaceOpen. Each Update, CatchStatesFlip compares that flag
 * with isInterfaceOpenFlip and calls the cooking zone's open or close method once per change.
 * Update first checks whether the cooking zone went inactive while the campfire still counts as
 * open, and clears the flag so both sides agree. Start must find both the action and a
 * "Player"-tagged object, or the input handling does nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Campfire : MonoBehaviour
{
    // ==========================================================
    //                        PARAMÈTRES
    // ==========================================================

    [Header("Interaction")]
    [SerializeField] private float interactionRange = 3f;
    /// <summary>
    /// Looked up in InputSystem.actions at Start; if no action has this name, interactInput stays
    /// null and interaction is disabled.
    /// </summary>
    [SerializeField] private string interactActionName = "Interact";


    // ==========================================================
    //                       LIENS UNITY
    // ==========================================================

    [Header("Liens Unity")]
    [SerializeField] private CookingZone cookingZone;


    // ==========================================================
    //                          DEBUG
    // ==========================================================

    [Header("Debug")]
    [SerializeField] private bool isInterfaceOpen = false;
    /// <summary>
    /// Holds the value isInterfaceOpen had at the last CatchStatesFlip; any difference is a change
    /// not yet passed to the cooking zone.
    /// </summary>
    private bool isInterfaceOpenFlip = false;


    // ==========================================================
    //                         UNITY
    // ==========================================================

    private InputAction interactInput;
    private Transform playerTransform;


    // ==========================================================
    //                      INITIALISATION
    // ==========================================================

    private void Start()
    {
        // FindAction returns null when no action matches, which HandleInteractionInput checks
        // before every use.
        interactInput = InputSystem.actions.FindAction(interactActionName);

        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            playerTransform = player.transform;
        }
        else
        {
            Debug.LogWarning("[Campfire] Aucun GameObject taggé 'Player' trouvé.");
        }
    }


    // ==========================================================
    //                       BOUCLE PRINCIPALE
    // ==========================================================

    private void Update()
    {
        // The cooking zone closes its menu itself on Escape; the campfire closes with it, so the
        // next press opens the menu again.
        if (isInterfaceOpen && isInterfaceOpenFlip && cookingZone != null && !cookingZone.isActive)
            CloseCampfireInterface();
        // The flip check runs before input handling, so a press that opens the interface reaches
        // the cooking zone on the next frame's CatchStatesFlip.
        CatchStatesFlip();
        HandleInteractionInput();
    }


    // ==========================================================
    //                       GESTION INPUT
    // ==========================================================

    private void HandleInteractionInput()
    {
        if (interactInput == null || playerTransform == null)
            return; // ← sécurisation contre NRE

        // While open, further presses are ignored; closing comes from the cooking zone going
        // inactive or from CloseCampfireInterface.
        if (isInterfaceOpen)
            return;

        float distance = Vector3.Distance(
            playerTransform.position,
            transform.position
        );

        // The boundary is inclusive: with a range of 3, a distance of exactly 3 still allows
        // interaction, while 3.01 does not.
        if (distance > interactionRange)
            return;

        if (interactInput.WasPressedThisFrame())
        {
            OpenCampfireInterface();
        }
    }


    // ==========================================================
    //                    GESTION DES ÉTATS FLIP
    // ==========================================================

    // Détecte les changements d'état pour déclencher les bonnes actions
    private void CatchStatesFlip()
    {
        // With no change, for example both flags false, nothing is called, so the open and close
        // methods run only on transitions.
        if (isInterfaceOpen == isInterfaceOpenFlip)
            return;

        if (isInterfaceOpen)
            OnInterfaceOpening();
        else
            OnInterfaceClosing();

        // Recording the new state here makes each transition fire once; without it the menu would
        // be reopened or reclosed every frame.
        isInterfaceOpenFlip = isInterfaceOpen;
    }


    // ==========================================================
    //                        INTERFACE
    // ==========================================================

    private void OnInterfaceOpening()
    {
        if (cookingZone != null)
        {
            cookingZone.OpenCookingMenu();
        }
        else
        {
            Debug.LogWarning("[Campfire] CookingZone non assignée !");
        }
    }

    private void OnInterfaceClosing()
    {
        if (cookingZone != null)
        {
            cookingZone.CloseCookingMenu();
        }
    }


    // ==========================================================
    //     MÉTHODES PUBLIQUES (peuvent rester non utilisées)
    // ==========================================================

    public void OpenCampfireInterface()
    {
        // Only sets the flag; the cooking menu actually opens on the next Update through
        // CatchStatesFlip.
        isInterfaceOpen = true;
    }

    public void CloseCampfireInterface()
    {
        isInterfaceOpen = false;
    }
}
