using UnityEngine;

public class AmbianceManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Only registers the wind instance; nothing here starts playing it.
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("AmbianceEvents", AudioData.Type.EVENT_INSTANCE, "Wind2D_Ambiance"));
    }
}
