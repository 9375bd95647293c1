// Stand-in for TextMeshPro (TMPro), which no registry here serves: the text is kept, not drawn.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
    }
}
