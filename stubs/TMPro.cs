// Stand-in of the TextMeshPro plug-in, not the plug-in: a text component that holds its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
