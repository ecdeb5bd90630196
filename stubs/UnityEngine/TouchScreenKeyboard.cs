// Stand-in for Unity's on-screen keyboard: it stays open until the player types a line (the `text` command).
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        public string text;
        public bool done;
        public static TouchScreenKeyboard open { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            open = new TouchScreenKeyboard { text = text };
            return open;
        }

        /// <summary>What the player types: the open keyboard takes the text and closes.</summary>
        public static void Type(string typed)
        {
            if (open == null) return;
            open.text = typed;
            open.done = true;
            open = null;
        }
    }
}
