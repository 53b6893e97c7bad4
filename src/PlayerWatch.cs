/*
 * Toggles a watch object with the "Watch" input action and exposes itself as a static instance.
 * The watch follows the toggle each frame but is forced hidden once GameManager health reaches
 * zero or below.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerWatch : MonoBehaviour
{
    public GameObject watch;
    private InputAction IAWatch;

    public bool isActive = false;
    public static PlayerWatch instance { get; private set; }
    void Start()
    {
        // The instance is assigned in Start, so it is null for any code that reads it earlier.
        instance = this;
        IAWatch = InputSystem.actions.FindAction("Watch");

        if(watch != null)
        {
            watch.SetActive(false);
        }
    }

    void Update()
    {
        if (IAWatch.WasPressedThisFrame())
        {
            isActive = !isActive;
        }

        if(watch != null)
        {
            watch.SetActive(isActive);
            // Health is checked after the toggle is applied, so a dead player's watch stays hidden
            // even while isActive is true.
            if(GameManager.instance.healthPoints <= 0)
            {
                watch.SetActive(false);
            }
        }
    }
}
