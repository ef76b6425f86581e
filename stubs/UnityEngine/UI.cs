// Stand-in for Unity's UI widgets (UnityEngine.UI Image, Text, Slider): each keeps the value a player
// would see.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1;
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Slider : Component
    {
        public float value;
    }
}
