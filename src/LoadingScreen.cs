using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// MonoBehaviour contrôlant la barre de loading pour le chargement asynchrone de la scène de jeu à partir du bouton play
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Runs as a coroutine on the caller, so it stops if the caller's GameObject is deactivated.
    /// "MapGame" must be in the build's scene list.
    /// </summary>
    public IEnumerator LaunchGame()
    {
        yield return null; // Attend la prochaîne frame pour pas qu'il y ai de crash
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MapGame"); // Lance le chargement async
        yield return null; // Attend la prochaîne frame pour pas qu'il y ai de crash
        while (!asyncLoad.isDone) { yield return null; } // Attend le chargement de la scene
        asyncLoad.allowSceneActivation = true;
        yield return null; // Attend la prochaîne frame
    }
}
