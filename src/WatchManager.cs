/*
 * Cycles through a list of watch panels with the arrow keys, one panel shown at a time. The index
 * wraps at both ends, and each step hides the previous panel before showing the next. Panels start
 * in whatever state the scene gives them, and index 0 is assumed to be the one shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class WatchManager : MonoBehaviour
{
    public List<GameObject> panels = new List<GameObject>();

    private int currentPanelIndex = 0;

    public void ChangeModeWhatchNext()
    {
        int prevPanelIndex = currentPanelIndex;

        currentPanelIndex++;
        // Wraps past the last panel back to 0, e.g. with 3 panels index 2 goes to 0.
        if(currentPanelIndex >= panels.Count)
        {
            currentPanelIndex = 0;
        }

        // Hiding comes before showing, so with a single panel it is deactivated and then
        // reactivated.
        panels[prevPanelIndex].SetActive(false);
        panels[currentPanelIndex].SetActive(true);
    }

    public void ChangeModeWhatchBack()
    {
        int prevPanelIndex = currentPanelIndex;

        currentPanelIndex--;
        if(currentPanelIndex < 0)
        {
            // Wraps below zero to the last panel, e.g. with 3 panels index 0 goes to 2.
            currentPanelIndex = panels.Count-1;
        }

        panels[prevPanelIndex].SetActive(false);
        panels[currentPanelIndex].SetActive(true);
    }

    void Update()
    {
        // Right arrow steps forward and left arrow steps back; both are read from the keyboard
        // directly rather than through an input action.
        if (Keyboard.current != null && Keyboard.current.rightArrowKey.wasPressedThisFrame)
        {
            ChangeModeWhatchNext();
        }

        if (Keyboard.current != null && Keyboard.current.leftArrowKey.wasPressedThisFrame)
        {
            ChangeModeWhatchBack();
        }
    }
}
