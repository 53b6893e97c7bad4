/*
 * Plays one sound at start, chosen in the inspector by event list name and sound name. It plays as
 * a one-shot or as a tracked instance, at the primary SFX volume.
 */
using UnityEngine;

public class TestingScript : MonoBehaviour
{
    public enum TestEnum{ONESHOT,EVENT_INSTANCE}
    public string soName;
    public string soundName;
    public TestEnum type;
    // Start is called before the first frame update
    void Start()
    {
        if (type == TestEnum.ONESHOT)
        {
            AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference(soName,AudioData.Type.ONESHOT,soundName),AudioManager.PrimarySFX);
        }

        else
        {
            AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference(soName, AudioData.Type.EVENT_INSTANCE, soundName));
            AudioManager.Instance.PlayInstance(soundName,AudioManager.PrimarySFX);
        }
    }
}
