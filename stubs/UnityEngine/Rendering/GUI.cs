// Stand-in for UnityEngine.GUI, Event and EventType: immediate-mode GUI that keeps its state and draws nothing (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        DragUpdated = 9,
        DragPerform = 10,
        Ignore = 11,
        Used = 12,
        ValidateCommand = 13,
        ExecuteCommand = 14,
        DragExited = 15,
        ContextClick = 16,
        mouseDown = 0,
        mouseUp = 1,
        mouseMove = 2,
        mouseDrag = 3,
        keyDown = 4,
        keyUp = 5,
        scrollWheel = 6,
        repaint = 7,
        layout = 8,
        used = 12
    }

    public sealed class Event
    {
        static Event s_current = new Event(EventType.Repaint);

        public Event()
        {
        }

        public Event(EventType type)
        {
            this.type = type;
        }

        /// <summary>
        /// Never null here: it starts as a Repaint event and a null set is replaced with one. In
        /// Unity it is null outside GUI event handling.
        /// </summary>
        public static Event current
        {
            get { return s_current; }
            set { s_current = value ?? new Event(EventType.Repaint); }
        }

        public EventType type { get; set; } = EventType.Layout;
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
        }
    }
}
