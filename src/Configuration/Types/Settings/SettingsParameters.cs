using System.Collections.Generic;

namespace Kiwi.Platform.Configuration.Types.Settings
{
    /// <summary>
    /// Named settings values; a nested group of settings is kept under its name.
    /// </summary>
    public class SettingsParameters : Dictionary<string, object>
    {
        public void Add(string key, object value, SettingsParameters parameters)
        {
            Add(key, parameters ?? value);
        }
    }
}
