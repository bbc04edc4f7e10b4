// Stand-in for TextMesh Pro's text components.
using UnityEngine.UI;

namespace TMPro {
    public class TMP_Text : Graphic {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text {
    }
}
