/*
 * Starts the fishing minigame when an interacting body is inside the trigger box, the interact
 * action is pressed and GameManager allows fishing. Start finds the shared "FishingUI" object by
 * name, hands it and its tensionMeter image to the FishMiniGame, and hides it. Update shows the UI
 * and enables the game, and MiniGameFinished hides the UI again.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class FishingPond : MonoBehaviour {
    [SerializeField] // Référence au message d'interaction
    private GameObject inputText;

    [SerializeField] // La zone déclenchant l'interaction
    private InterractableDetection triggerBox;

    public FishMiniGame game;

    private InputAction IAInteract;

    [SerializeField]
    private Transform fishingUI;

	// Use this for initialization
	void Start () {
        fishingUI = GameObject.Find("FishingUI").transform;
        if(fishingUI == null)
        {
            Debug.LogError("l'ui de peche n'est pas trouvé dans FishingPond");
        }

        game.target = fishingUI;
        game.tensionMeter = fishingUI.Find("tensionMeter").GetComponent<Image>();

        // The UI is hidden only after its references are taken, because Transform.Find still
        // searches inactive children but GameObject.Find skips inactive objects.
        fishingUI.gameObject.SetActive(false);

        IAInteract = InputSystem.actions.FindAction("interact");

    }
	
	// Update is called once per frame
	void Update () {
        inputText.SetActive(triggerBox.interraction);
        // All three conditions must hold in the same frame; a held key does not restart the game
        // because WasPressedThisFrame is true only on the press frame.
        if (triggerBox.interraction && IAInteract.WasPressedThisFrame() && GameManager.instance.canFishing)
        {
            game.enabled = true;
            game.StartMinigame();
            fishingUI.gameObject.SetActive(true);
        }

    }

    public void MiniGameFinished()
    {
        fishingUI.gameObject.SetActive(false);
    }
}
