// Stand-in for TextMesh Pro, not the real package: the text components whose text the scripts set.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
