// Stand-in for TextMeshPro's TextMeshProUGUI and TMP_Dropdown: they hold what is set.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }

    public class TMP_Dropdown : Component
    {
        public int value;
    }
}
