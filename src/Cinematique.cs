/*
 * Plays an intro camera sequence. While GameState is CINEMATIC, the main camera rests at each
 * child of TravelPointsList for timeOnAFrame seconds and then glides to the next point, and a
 * "Watch" press skips ahead. Start switches the camera to orthographic with a flat grey
 * background, disables player camera control and two player components, and hides the skybox;
 * ResetAll reverses these changes. After the last point, GameState is set to PLAY and the ambiance
 * starts, so the next Update resets everything and deactivates this object. Timing uses unscaled
 * time, so it is not affected by Time.timeScale.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.HighDefinition;

public class Cinematique : MonoBehaviour
{
    [SerializeField] private Transform TravelPointsList;
    [TooltipAttribute("in seconds")] [SerializeField] private float timeToTravel = 1;
    [TooltipAttribute("in seconds")] [SerializeField] private float timeOnAFrame = 1;
    /// <summary>
    /// Serialized starting point in TravelPoints; GoToNextPoint increments it and Move travels from
    /// index - 1 to index.
    /// </summary>
    [SerializeField] private int index;
    [SerializeField] private GameObject skybox;
    List<Transform> TravelPoints = new List<Transform>();
    /// <summary>
    /// Fraction of the current travel, from 0 to 1; starting at 1 means no travel is in progress,
    /// so the first skip press advances straight to the next point.
    /// </summary>
    float lerpTime = 1;

    private InputAction IASkip;
    private Camera cam;

    bool isTravelling = false;
    float stayTime = 0;

    // Start is called before the first frame update
    void Start()
    {
        TravelPoints.Clear();
        TravelPoints = TravelPointsList.GetComponentsInChildren<Transform>().ToList();
        // GetComponentsInChildren includes the parent's own Transform first, so removing the first
        // entry leaves only the child points.
        TravelPoints.RemoveRange(0,1);

        IASkip = InputSystem.actions.FindAction("Watch");
        cam = Camera.main;
        cam.GetComponent<CameraControllerPlayer>().enabled = false;
        cam.orthographic = true;
        cam.orthographicSize = 10;
        cam.GetComponent<HDAdditionalCameraData>().clearColorMode = HDAdditionalCameraData.ClearColorMode.Color;
        cam.GetComponent<HDAdditionalCameraData>().backgroundColorHDR = new Color(0.8f, 0.8f, 0.8f, 1);
        // Only position changes afterwards (Move lerps position), so every point is viewed with
        // the starting point's rotation.
        cam.transform.position = TravelPoints[index].position;
        cam.transform.rotation = TravelPoints[index].rotation;
        Camera.main.GetComponent<CameraControllerPlayer>().player.GetComponent<OpenCanva>().enabled = false;
        Camera.main.GetComponent<CameraControllerPlayer>().player.GetComponent<PlayerWatch>().enabled = false;
        skybox.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        switch (GameManager.GameState)
        {
            case GameManager.GAME_STATE.CINEMATIC:
            ManageInput();
            ManageMove();
            break;
            // Any state other than CINEMATIC restores the camera and turns this object off.
            default:
            ResetAll();
            gameObject.SetActive(false);
            break;
        }
    }

    void ResetAll()
    {
        cam.GetComponent<CameraControllerPlayer>().enabled = true;
        cam.orthographic = false;
        cam.orthographicSize = 1;
        cam.GetComponent<HDAdditionalCameraData>().clearColorMode = HDAdditionalCameraData.ClearColorMode.Sky;
        Camera.main.GetComponent<CameraControllerPlayer>().player.GetComponent<OpenCanva>().enabled = true;
        Camera.main.GetComponent<CameraControllerPlayer>().player.GetComponent<PlayerWatch>().enabled = true;
        skybox.gameObject.SetActive(true);
    }

    void ManageInput()
    {
        if (IASkip.WasPressedThisFrame())
        {
            // A press during travel first snaps to the destination: lerpTime becomes 1, and
            // Vector3.Lerp clamps t, so the next Move places the camera on the target; a second
            // press then advances.
            if (lerpTime < 1)
            {
                lerpTime = 1;
                return;
            }
            GoToNextPoint();
        }
    }

    void GoToNextPoint()
    {
        index++;
        // After the last point, index equals Count, so Move returns early and the next Update
        // leaves the CINEMATIC branch and restores the camera.
        if (index >= TravelPoints.Count)
        {
            GameManager.GameState = GameManager.GAME_STATE.PLAY;
            AudioManager.Instance.PlayInstance("Wind2D_Ambiance", AudioManager.AmbianceVolume);
        }
        isTravelling = true;
        lerpTime = 0;
        stayTime = 0;
    }

    void ManageMove()
    {
        // Example with timeOnAFrame 1: stayTime grows only while not travelling, and once it
        // passes 1 second the next point starts, resetting stayTime to 0.
        if (stayTime > timeOnAFrame) GoToNextPoint();
        if (!isTravelling) stayTime += Time.unscaledDeltaTime;
        else Move();
    }

    void Move()
    {
        // Point 0 has no previous point to travel from, and an index past the end has no target.
        if (index <= 0 || index >= TravelPoints.Count) return;
        // Example: timeToTravel 2 and a 0.02 s frame add 0.01 per frame, so travel takes 100
        // frames; a timeToTravel of 0 divides by the frame time, making lerpTime reach 1 in a
        // single frame.
        lerpTime += Time.unscaledDeltaTime / (timeToTravel != 0 ? timeToTravel : Time.unscaledDeltaTime);
        // Travel ends when lerpTime reaches 1, which lets ManageMove start counting stayTime
        // again.
        isTravelling = lerpTime < 1;
        cam.transform.position = Vector3.Lerp(TravelPoints[index - 1].transform.position, TravelPoints[index].transform.position, lerpTime);
    }
}
