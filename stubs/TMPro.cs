// Stand-in for the TextMeshPro package (TMPro), written from what src/ calls: texts that hold a string.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text {}

    public class TextMeshProUGUI : TMP_Text {}
}
