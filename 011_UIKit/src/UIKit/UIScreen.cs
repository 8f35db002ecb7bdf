/*
 * A single shared main screen whose scale is fixed at 1. Its bounds are settable and stay null
 * until assigned.
 */
namespace UIKit
{
    public class UIScreen
    {
        public static readonly UIScreen MainScreen = new UIScreen();

        public float Scale
        {
            get => 1.0f;
        }

        public Bounds Bounds { get; set; }

        public UIScreen()
        {
        }
    }
    public class Bounds
    {
        public int Height { get; set; }

        public int Width { get; set; }

        public Bounds()
        {
        }
    }
}
