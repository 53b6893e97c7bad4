using UnityEngine;

public class MainMenuMusicStarter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Create before play: PlayInstance only searches instances already registered.
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("MusicEvents",AudioData.Type.EVENT_INSTANCE,"MainMenuTheme"));
        AudioManager.Instance.PlayInstance("MainMenuTheme",AudioManager.MusicVolume);
    }

}
