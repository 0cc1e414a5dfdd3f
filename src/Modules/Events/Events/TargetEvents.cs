using System.Windows;

namespace Kiwi.Platform.Modules.Events.Events
{
    public class SwitchTargetEvent
    {
        public SwitchTargetEvent(string target) { Target = target; }

        public string Target { get; }
    }

    /// <summary>
    /// Show is true to show the target, false to hide it, and null to leave it as it is (a move).
    /// Location and Size are null where the page gave none.
    /// </summary>
    public class ShowTargetEvent
    {
        public ShowTargetEvent(string target, bool? show, Point? location, Size? size)
        {
            Target = target;
            Show = show;
            Location = location;
            Size = size;
        }

        public string Target { get; }
        public bool? Show { get; }
        public Point? Location { get; }
        public Size? Size { get; }
    }

    public class CreateTargetEvent
    {
        public CreateTargetEvent(string target) { Target = target; }

        public string Target { get; }
    }

    public class DestroyTargetEvent
    {
        public DestroyTargetEvent(string target) { Target = target; }

        public string Target { get; }
    }

    public class ScreensaverEvent
    {
        public ScreensaverEvent(string target, string sender)
        {
            Target = target;
            Sender = sender;
        }

        public string Target { get; }
        public string Sender { get; }
    }
}
