namespace Kiwi.Platform.Modules.Events.Events
{
    /// <summary>
    /// A browser's message for the browsers whose identity matches TargetIdentity.
    /// </summary>
    public class RemoteCefProcessMessageEvent
    {
        public RemoteCefProcessMessageEvent(string targetIdentity, object message)
        {
            TargetIdentity = targetIdentity;
            Message = message;
        }

        public string TargetIdentity { get; }
        public object Message { get; }
    }

    public class VisualControllerSettingsApplying { }
}
