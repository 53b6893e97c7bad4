using UnityEngine;

using TMPro;

public class DropdownSample : MonoBehaviour
{
    // Sample to demonstrate how to acquire selected options from the dropdown menu.
    [SerializeField]
    private TextMeshProUGUI text = null;

    // Dropdown without a placeholder
    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder = null;

    // Dropdown with a placeholder
    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder = null;

    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked; -1 there is read as no selection made.
        text.text = dropdownWithPlaceholder.value > -1 ?
            "Selected values:\n" + dropdownWithoutPlaceholder.value.ToString() + " - " + dropdownWithPlaceholder.value.ToString() : "Error: Please make a selection"
            ;
    }
}
