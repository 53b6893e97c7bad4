using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// Shows prompts above an object while it is looked at. For each key it runs action 1 or action 2,
/// depending on that key's activation flag.
/// </summary>
public class G_Interract : MonoBehaviour
{
    // 参数: materialName - Input the material name defined in Resources for default interraction 
    private string materialName = "M_Inline";

    // 参数: spriteName - Input the sprite name defined in Resources
    private string spriteName = "NoneSprite";

    // Variable to set if the object is interactable or not
    [Header("Interract with E")]
    [SerializeField] private InteractionData LogoTextActionE1;
    [SerializeField] private bool interractActivated_E;
    [SerializeField] private InteractionData LogoTextActionE2;


    // Variable to set if the object is interactable or not
    [Header("Interract with A")]
    [SerializeField] private InteractionData LogoTextActionA1;
    [SerializeField] private bool interractActivated_A;
    [SerializeField] private InteractionData LogoTextActionA2;


    // The agent looking at the object
    private GameObject playerLook;

    // List of interractZones under the gameObject
    private List<InterractZone> interractZone;

    // List of textLookAt under the gameObject
    private List<TextLookAt> textLookAt;

    // List of materials of the renderer
    private List<Material> materials;

    //Obtain material to interract
    private Material m_InLine;

    // Variable to check if the gameObject is looked
    private bool interractLooked;

    // Renderer of the gameObject to interract
    private Renderer goRenderer;

    // Sprite loaded from Resources
    private Sprite spriteSave;


    void Awake()
    {
        // Set all the interract zone in the parent gameObject into a list.
        interractZone = GetComponentsInChildren<InterractZone>().ToList();

        // Set all the textLookAt in the parent gameObject into a list.
        textLookAt = GetComponentsInChildren<TextLookAt>().ToList();
    }

    // Use start for initialisation
    void Start()
    {
        // Set the renderer and message
        goRenderer = GetComponent<Renderer>();

        // Load the material and sprite
        m_InLine = Resources.Load<Material>(materialName);
        // Both assets must sit in a Resources folder under exactly these names.
        spriteSave = Resources.Load<Sprite>(spriteName);

        // Renderer.materials returns per-renderer instances, not the shared assets.
        materials = goRenderer.materials.ToList();

        // Set all the textLookAt active according to the E activation.
        foreach (var go in textLookAt)
        {
            // Prompts start visible only when E is activated. They keep that state until the first
            // look or unlook.
            go.gameObject.SetActive(interractActivated_E);
        }

        // Set all the textLookAt active with the E description.
        SetAllTextAndImage();
    }
    // Will verify every update if the object is looked
    void Update()
    {
            // Look and unlook actions fire only when the looked state changes, not every frame.
            LookedActivation(UpdateIsLooked());
    }

    // Method to check if the object is looked
    private bool UpdateIsLooked()
    {
        // Only one looker is tracked. The last AgentLookAtMe call wins, and
        // AgentDontLookAtMeAnymore clears it for everyone.
        if (playerLook != null)
        {
            // If someone is looking at the gameObject, return true
            return true;
        }
        // Else return false
        return false;
    }

    // Method to change all the text and image based on the specified logic
    private void SetAllTextAndImage()
    {
        // Only inspector-assigned (persistent) listeners count here. The E prompt takes the first
        // TextLookAt child, and the A prompt takes the next one.
        int currentIndex = 0;

        // Handle Interaction E1 and E2 only if they have methods set in onInteract
        if (LogoTextActionE1.onInteract.GetPersistentEventCount() > 0 || LogoTextActionE2.onInteract.GetPersistentEventCount() > 0)
        {
            // With the flag false the prompt shows action 1's text; with it true, action 2's text.
            if (!interractActivated_E)
            {
                if (textLookAt.Count > currentIndex)
                {
                    textLookAt[currentIndex].SetText(LogoTextActionE1.text != null ? LogoTextActionE1.text : "");
                }
                else
                {
                    Debug.LogWarning("Il n'y a pas assez de TextLookAt dans les enfants de " + gameObject.name + " pour afficher le texte de l'interraction E1.");
                }
            }
            else
            {
                if (textLookAt.Count > currentIndex)
                {
                    textLookAt[currentIndex].SetText(LogoTextActionE2.text != null ? LogoTextActionE2.text : "");
                }
                else
                {
                    Debug.LogWarning("Il n'y a pas assez de TextLookAt dans les enfants de " + gameObject.name + " pour afficher le texte de l'interraction E2.");
                }
            }

            // When E has no persistent listeners, the A prompt uses the first TextLookAt instead.
            currentIndex++; // Increment index for the next TextLookAt
        }

        // Handle Interaction A1 and A2 only if they have methods set in onInteract
        if (LogoTextActionA1.onInteract.GetPersistentEventCount() > 0 || LogoTextActionA2.onInteract.GetPersistentEventCount() > 0)
        {
            if (!interractActivated_A)
            {
                if (textLookAt.Count > currentIndex)
                {
                    textLookAt[currentIndex].SetText(LogoTextActionA1.text != null ? LogoTextActionA1.text : "");
                }
                else
                {
                    Debug.LogWarning("Il n'y a pas assez de TextLookAt dans les enfants de " + gameObject.name + " pour afficher le texte de l'interraction A1.");
                }
            }
            else
            {
                if (textLookAt.Count > currentIndex)
                {
                    textLookAt[currentIndex].SetText(LogoTextActionA2.text != null ? LogoTextActionA2.text : "");
                }
                else
                {
                    Debug.LogWarning("Il n'y a pas assez de TextLookAt dans les enfants de " + gameObject.name + " pour afficher le texte de l'interraction A2.");
                }
            }
        }
    }

    // Method to set activation true or false when the player is looking
    private void LookedActivation(bool _isActivated)
    {
        // Check if the current state of the object is different from the new state
        if (_isActivated && _isActivated != interractLooked)
        {
            // Trigger the actions when the state changes to true
            LookActions();
        }
        else if (!_isActivated && _isActivated != interractLooked)
        {
            // Trigger the unlook actions when the state changes to false
            UnlookActions();
        }

        // Update the interractLooked state
        interractLooked = _isActivated;
    }

    // Method to change the player looking the object
    public void AgentLookAtMe(GameObject _agent)
    {
        // Any caller replaces the current looker.
        playerLook = _agent;
    }

    // Method to change the player not looking the object
    public void AgentDontLookAtMeAnymore()
    {
        playerLook = null;
    }

    // Set all the activation to true for looked
    private void LookActions()
    {
        // Shows every prompt under the object, including the A prompt.
        if (textLookAt.Count != 0)
        {
            for(int i = 0; i < textLookAt.Count; i++)
            {
                textLookAt[i].gameObject.SetActive(true);
            }
        }
    }

    // Method to interract E with the object
    public void Interract_E()
    {
        // Check if at least one of the actions has methods assigned
        if (LogoTextActionE1.onInteract != null || LogoTextActionE2.onInteract != null)
        {
            // Check if all interract zones are valid for the player
            if (interractZone.All(zone => zone.IsAgentIn(playerLook.transform.position)))
            {
                // Invoke the appropriate action based on the activation state at the press
                bool activatedAtPress = interractActivated_E;
                if (!activatedAtPress && LogoTextActionE1.onInteract != null)
                {
                    // Reached only when every InterractZone under the object contains the looker's
                    // position. With no zones, All is true.
                    LogoTextActionE1.onInteract.Invoke();
                }

                // The flag as it was at the press decides, so an E1 listener that calls
                // ChangeActivationTo_E(true) does not also run E2 in the same press.
                else if (activatedAtPress && LogoTextActionE2.onInteract != null)
                {
                    LogoTextActionE2.onInteract.Invoke();
                }
            }
        }
    }

    // Method to interract A with the object
    public void Interract_A()
    {
        // Check if at least one of the actions has methods assigned
        if (LogoTextActionA1.onInteract != null || LogoTextActionA2.onInteract != null)
        {
            // Check if all interract zones are valid for the player
            if (interractZone.All(zone => zone.IsAgentIn(playerLook.transform.position)))
            {
                // Invoke the appropriate action based on the activation state at the press
                bool activatedAtPress = interractActivated_A;
                if (!activatedAtPress && LogoTextActionA1.onInteract != null)
                {
                    LogoTextActionA1.onInteract.Invoke();
                }

                // The same rule applies here: an A1 listener that sets the A flag does not also
                // trigger A2 in the same press.
                else if (activatedAtPress && LogoTextActionA2.onInteract != null)
                {
                    LogoTextActionA2.onInteract.Invoke();
                }
            }
        }
    }

    // Set all the activation to false for unlooked
    private void UnlookActions()
    {
        if (textLookAt.Count != 0)
        {
            for (int i = 0; i < textLookAt.Count; i++)
            {
                textLookAt[i].gameObject.SetActive(false);
            }
        }
    }

    // Method to premit the E interration
    public void ChangeActivationTo_E(bool _falseOrTrue)
    {
        // Refreshes the prompt text at once, so it always matches the action that the next press
        // will run.
        interractActivated_E = _falseOrTrue;
        SetAllTextAndImage();
    }

    // Method to premit the A interration
    public void ChangeActivationTo_A(bool _falseOrTrue)
    {
        interractActivated_A = _falseOrTrue;
        SetAllTextAndImage();
    }
}
