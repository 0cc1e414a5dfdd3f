/*
 * Decides whether a given string matches a stored pattern, either exactly or by a case-insensitive
 * containment test; the value "*" matches any pattern.
 */
using System;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class BrowserIdentity
    {
        public BrowserIdentity(string pattern, MatchType matchType)
        {
            _pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
            _matchType = matchType;
        }

        public bool Matches(string value)
        {
            // A null or empty value never matches, whatever the pattern.
            if (string.IsNullOrEmpty(value))
                return false;

            if (value == "*")
            {
                return true;
            }

            switch (_matchType)
            {
                case MatchType.Exact:
                    return _pattern.Equals(value);
                case MatchType.Like:
                    // Like tests whether the value occurs inside the pattern, not the reverse:
                    // pattern "Kiosk Main" matches the value "main", but the value "Kiosk Main 2"
                    // does not match it.
                    return _pattern.IndexOf(value, StringComparison.InvariantCultureIgnoreCase) >= 0;
            }

            return false;
        }

        public enum MatchType
        {
            Exact = 0,
            Like = 1
        }

        #region Internal Buffers

        private readonly MatchType _matchType;
        private readonly string    _pattern;

        #endregion
    }
}
