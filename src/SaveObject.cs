using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Sleep point. When the player is in the trigger and presses Sleep, the screen fades out, the
/// player moves to the spawn point, the game saves, time jumps to 10:00 and the screen fades back
/// in.
/// </summary>
public class SaveObject : MonoBehaviour
{
    [SerializeField] private Transform playerSpawnPos;
    [SerializeField] private InterractableDetection triggerBox;
    [SerializeField] private GameObject inputText;
    private InputAction IAInteract;
    private bool isSleeping = false;
    [SerializeField] private CanvasGroup fadeGroup;

    void Start()
    {
        IAInteract = InputSystem.actions.FindAction("Sleep");
        
        // This overrides the inspector value, so the scene must contain an object named "Fade"
        // with a CanvasGroup.
        fadeGroup = GameObject.Find("Fade").GetComponent<CanvasGroup>();
    }
    void Update()
    {
        inputText.SetActive(triggerBox.interraction);

        // isSleeping blocks a second Sleep coroutine while one is still running.
        if(triggerBox.interraction && IAInteract.WasPressedThisFrame() && !isSleeping)
            StartCoroutine(Sleep());
    }

    private IEnumerator FadeToBlack(float sleepTime)
    {
        float timer = 0;
        while(timer < sleepTime)
        {
            timer += Time.deltaTime;
            fadeGroup.alpha = Mathf.Lerp(0, 1, timer / sleepTime);
            yield return null;
        }
        // The loop never runs when sleepTime is zero or less, so the final alpha is set here
        // explicitly.
        fadeGroup.alpha = 1;
    
    }

    private IEnumerator FadeFromBlack(float sleepTime)
    {
        float timer = 0;
        while(timer < sleepTime)
        {
            timer += Time.deltaTime;
            fadeGroup.alpha = Mathf.Lerp(1, 0, timer / sleepTime);
            yield return null;
        }
        fadeGroup.alpha = 0;

    }

    IEnumerator Sleep()
    {
        SaveManager saveManager = GameObject.FindAnyObjectByType<SaveManager>();
        // The screenshot is requested before the fade starts, so it shows the scene rather than a
        // black screen.
        ScreenCapture.CaptureScreenshot(saveManager.SavePath + "/saveScreen.png");

        isSleeping = true;

        //smooth fade
        yield return FadeToBlack(1f);

        //set player position/rotation to the spawn position of the object and save
        GameObject.FindAnyObjectByType<PlayerController>().transform.position = playerSpawnPos.position;
        GameObject.FindAnyObjectByType<PlayerController>().transform.rotation = playerSpawnPos.rotation;
        // The player is moved before Save so the saved position is the spawn point. The screenshot
        // was taken before the fade, so Save takes none of the black screen.
        saveManager.Save(false);

        //wait for the sleep duration
        yield return new WaitForSeconds(GameManager.instance.sleepTime);

        //set the time to 10am
        GameManager.instance.SetTimeToHour(10);

        //smooth fade
        yield return FadeFromBlack(1f);

        isSleeping = false;
    }

    
}
