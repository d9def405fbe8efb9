// Stand-in for PowerUI (HTML rendered into the 3D world), the members News.cs calls: WorldUI holds
// the HTML it is given in document.innerHTML on an object of its own, and draws nothing.
using UnityEngine;

namespace PowerUI
{
    public class WorldUI
    {
        public GameObject gameObject;
        public Transform transform;
        public HtmlDocument document = new HtmlDocument();
        public FilterMode TextFilterMode;

        public WorldUI(string name)
        {
            gameObject = new GameObject(name);
            transform = gameObject.transform;
        }

        public int Layer
        {
            get { return gameObject.layer; }
            set { gameObject.layer = value; }
        }

        public void SetDimensions(int widthPX, int heightPX) { }

        public void SetResolution(int pixelsX, int pixelsY) { }
    }

    public class HtmlDocument
    {
        public string innerHTML;
    }

    public static class Input
    {
        public static Camera CameraFor3DInput;
    }

    public static class UI
    {
        public static InputMode WorldInputMode;
    }

    public enum InputMode
    {
        Screen
    }
}
