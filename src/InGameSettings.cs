/*
 * Backs an in-game settings screen with an audio tab and a controls tab. Start looks up five
 * volume sliders by child name under the audio panel, loads them from AudioManager, then wires
 * each slider to write back to its AudioManager property. It also collects every ControlButton
 * under the control panel. Reset acts on whichever tab is shown, conflict checking marks buttons
 * that share a label, and saving goes through SaveManager.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InGameSettings : MonoBehaviour
{
    [SerializeField] private Transform audioPanel, controlPanel;

    private InputAction IABack;

    private Slider masterVolume, ambientVolume, interfaceVolume, musicVolume, sfxVolume;
    List<ControlButton> CBcontrolButtons = new List<ControlButton>();
    
    void Awake()
    {
        IABack = InputSystem.actions.FindAction("Escape");
        // Stores this instance in a static field on ControlButton, so whichever InGameSettings
        // runs Awake last is the one all buttons see.
        ControlButton.inGameOptionPanel = this; 
    }

    void Start()
    {
        // Volume
        masterVolume = audioPanel.Find("MasterVolume").GetComponentInChildren<Slider>();
        // Values are loaded before the listeners are added further down, so this initial load does
        // not write back into AudioManager.
        masterVolume.value = AudioManager.MasterVolume;
        ambientVolume = audioPanel.Find("AmbientVolume").GetComponentInChildren<Slider>();
        ambientVolume.value = AudioManager.AmbianceVolume;

        interfaceVolume = audioPanel.Find("InterfaceVolume").GetComponentInChildren<Slider>();
        interfaceVolume.value = AudioManager.InterfaceVolume;

        musicVolume = audioPanel.Find("MusicVolume").GetComponentInChildren<Slider>();
        musicVolume.value = AudioManager.MusicVolume;

        sfxVolume = audioPanel.Find("SFXVolume").GetComponentInChildren<Slider>();
        sfxVolume.value = AudioManager.PrimarySFX;

        // Each listener copies its slider's value into the matching AudioManager property on every
        // change, whether from the user or from code.
        masterVolume.onValueChanged.AddListener(delegate(float value)
        {
            AudioManager.MasterVolume = value;
        });
        ambientVolume.onValueChanged.AddListener(delegate(float value)
        {
            AudioManager.AmbianceVolume = value;
        });
        interfaceVolume.onValueChanged.AddListener(delegate(float value)
        {
            AudioManager.InterfaceVolume = value;
        });
        musicVolume.onValueChanged.AddListener(delegate(float value)
        {
            AudioManager.MusicVolume = value;
        });
        sfxVolume.onValueChanged.AddListener(delegate(float value)
        {
            AudioManager.PrimarySFX = value;
        });
        
        // Control
        CBcontrolButtons.Clear();
        // The control tab is hidden while the audio tab shows, so inactive buttons are tracked too.
        CBcontrolButtons.AddRange(controlPanel.GetComponentsInChildren<ControlButton>(true).ToList());
    }

    void ResetVolumes()
    {
        // The chained assignment stores 0.5 in AudioManager, then moves the slider; if the slider
        // value changes, its listener writes the same 0.5 again.
        masterVolume.value = AudioManager.MasterVolume = 0.5f;   
        ambientVolume.value = AudioManager.AmbianceVolume = 0.5f;
        interfaceVolume.value = AudioManager.InterfaceVolume = 0.5f;
        musicVolume.value = AudioManager.MusicVolume = 0.5f;
        sfxVolume.value = AudioManager.PrimarySFX = 0.5f;
    }

    void ResetControl()
    {
        // Each ControlButton restores its own binding, for hidden buttons too, since inactive ones
        // were collected in Start.
        foreach (var button in CBcontrolButtons)
        {
            button.ResetBind();
        }
    }

    public void ResetSettings()
    {
        // Only the tab currently shown is reset: an active audio panel resets volumes, anything
        // else resets key bindings.
        if (audioPanel.gameObject.activeSelf)
        {
            ResetVolumes();
        }
        else
        {
            ResetControl();
        }
    }

    /// <summary>
    /// A button is warned when another button shows the same label text as it does.
    /// </summary>
    public void CheckBindConflict()
    {
        foreach (var button in CBcontrolButtons)
        {
            button.SetWarn(false);
            // FindAll includes the button itself, so a count above 1 means a duplicate; with two
            // buttons both reading the same key, both get the warning, while a unique label clears
            // it. The scan is quadratic in the number of buttons.
            var result = CBcontrolButtons.FindAll(x => x.text.text == button.text.text);
            if (result.Count > 1)
            {
                button.SetWarn(true);
            }
        }
    }

    public void SaveSettings()
    {
        SaveManager.SaveUserSettings();
    }
}
