// Stand-in for the main app's UI widgets and extension methods (not the app's code).
using UnityEngine.UI;

namespace DummyWorld
{
    /// <summary>A text with markup; the stand-in keeps the text as it is given.</summary>
    public class RichText : Text
    {
        public void SetText(string value) { text = value; }
    }

    public static class CustomExtensions
    {
        public static void SetText(this Text label, string value) { label.text = value; }
    }
}
