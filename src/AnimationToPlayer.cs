using UnityEngine;

// Class permettant l'interaction depuis l'animation vers le personnage
public class AnimationToPlayer : MonoBehaviour
{
    [SerializeField] GameObject player; // GameObject parent du script PlayerControler
    private PlayerController playerController; // Le composant PlayerController

    // Fonction appelé au lancement du jeu
    void Start()
    {
        playerController = player.GetComponent<PlayerController>();
    }

    // Fonction appelé depuis l'animation pour enlever l'arc
    private void BowRemove()
    {
        playerController.BowRemove();
    }
}
