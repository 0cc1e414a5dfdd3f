/*
 * Carries playback requests over the EventBus: a play request holds what to play and lets the
 * player report the end to its PlaybackFinished handlers, and a stop request names the medium by
 * reference id.
 */
using System;

namespace Kiwi.Platform.Modules.Events.Events
{
    /// <summary>
    /// Asks the player to play a medium; the player raises PlaybackFinished when it ends.
    /// </summary>
    public class PlaybackPlayEvent
    {
        public PlaybackPlayEvent(string mediumReferenceId, string url, string mime, PlayOptions options)
        {
            MediumReferenceId = mediumReferenceId;
            Url = url;
            Mime = mime;
            Options = options;
        }

        public string MediumReferenceId { get; }
        public string Url { get; }
        public string Mime { get; }
        public PlayOptions Options { get; }

        public event EventHandler PlaybackFinished;

        /// <summary>
        /// Handlers run on the caller's thread; with none attached nothing happens.
        /// </summary>
        public void OnPlaybackFinished()
        {
            PlaybackFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unset options stay at Loop false and Volume 0.
        /// </summary>
        public class PlayOptions
        {
            public bool Loop { get; set; }
            public double Volume { get; set; }
        }
    }

    public class PlaybackStopEvent
    {
        public PlaybackStopEvent(string mediumReferenceId) { MediumReferenceId = mediumReferenceId; }

        public string MediumReferenceId { get; }
    }
}
