/*
 * Shows GameManager's display hours and minutes as two-digit text and switches sun and moon icons
 * by hour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public TextMeshProUGUI timeTextHour;
    public TextMeshProUGUI timeTextMinute;
    public GameManager hour;

    public Image sun;
    public Image moon;

    void Update()
    {
        timeTextHour.text = string.Format("{0:00}", hour.displayHours);
        timeTextMinute.text = string.Format(":{0:00}", hour.displayMinutes);

        // Hours 6 to 17 show only the sun, 18 and 19 show both as dusk, and every other hour shows
        // only the moon, e.g. 19:59 shows both and 20:00 only the moon.
        if (hour.displayHours >= 6 && hour.displayHours < 18)
        {
            sun.enabled = true;
            moon.enabled = false;
        }
        else if (hour.displayHours >= 18 && hour.displayHours <= 19)
        {
            sun.enabled = true;
            moon.enabled = true;
        }
        else
        {
            sun.enabled = false;
            moon.enabled = true;
        }
    }
}
