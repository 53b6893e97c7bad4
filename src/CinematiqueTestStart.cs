/*
 * Sets the game state to cinematic when this object wakes.
 */
using UnityEngine;

public class CinematiqueTestStart : MonoBehaviour
{
    private void Awake()
    {
        GameManager.GameState = GameManager.GAME_STATE.CINEMATIC;
    }
}
