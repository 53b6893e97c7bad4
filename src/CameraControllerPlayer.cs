using UnityEngine;
using UnityEngine.UI;
using Utilities;

// MonoBehaviour permettant de manipuler la camera du joueur
public class CameraControllerPlayer : MonoBehaviour
{
    public GameObject player;
    [SerializeField] private string headObjectName = "head";

    PlayerController playerController;

    private Transform headPosition;

    [SerializeField]
    private Vector3 cameraOffset = new Vector3(0, 0.15f, 0.2f);

    // Start is called before the first frame update
    void Start()
    {
        playerController = player.GetComponent<PlayerController>();
        // Searches the whole hierarchy for the name. If nothing is found, Update throws every
        // frame.
        headPosition = FindChild.Recursive(player.transform, headObjectName);
    }

    // Update is called once per frame
    void Update()
    {
        // The offset turns with the player. (0, 0.15, 0.2) puts the camera 0.15 above and 0.2 in
        // front of the head.
        transform.position = headPosition.position + player.transform.rotation * cameraOffset;
        // Pitch comes from the controller and yaw from the body; roll is always 0.
        Vector3 rotation = new Vector3(playerController.rotationY, player.transform.eulerAngles.y, 0); // Récupère les rotations x et y du player
        transform.eulerAngles = rotation; // Met à jour la rotation de la caméra en fonction du playerController
    }
}
