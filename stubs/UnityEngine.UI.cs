// Stand-in for Unity's UI package: the text that the scripts set and read.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; }
    }
}
