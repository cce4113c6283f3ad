/*
 * Writes the values of two TextMeshPro dropdowns into a text label when a button is clicked, or an
 * error message when the placeholder dropdown's value is -1 or less; only that dropdown is
 * checked.
 */
namespace TMPro.Examples
{
    using UnityEngine;

    public class DropdownSample : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text = null;
        [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder = null;
        [SerializeField] private TMP_Dropdown dropdownWithPlaceholder = null;

        public void OnButtonClick()
        {
            text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
        }
    }
}
