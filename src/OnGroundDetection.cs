using UnityEngine;

// Classe permettant de gerer les collisions avec le sol
public class OnGroundDetection : MonoBehaviour
{
    /// <summary>
    /// Any trigger contact counts, with no layer or tag filter. Leaving one collider while still
    /// inside another reads false until the next OnTriggerStay.
    /// </summary>
    public bool isOnGround; // Vérifie si on est au sol

    // Fonction appelé lorsque le GameObject est en contact avec le sol
    void OnTriggerEnter(Collider other)
    {
        isOnGround = true;
    }

    // Fonction appelé à chaque frame que le GameObject est en contact avec le sol
    void OnTriggerStay(Collider other)
    {
        isOnGround = true;
    }

    // Fonction appelé lorsque le GameObject n'est plus en contact avec le sol
    void OnTriggerExit(Collider other)
    {
        isOnGround = false;
    }
}
