// Stand-in for Unity 4's GUIContent: the text or image a control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; text = string.Empty; }
    }
}
