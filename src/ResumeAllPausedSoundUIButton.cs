/*
 * Gives a UI button a method that resumes the sounds the audio manager paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResumeAllPausedSoundUIButton : MonoBehaviour
{
    public void ResumeButtonMethod()
    {
        AudioManager.Instance.UnPauseAllRunning();
    }
}
