using System.ComponentModel;
using System.Configuration;

namespace BelbeZo.Properties
{
    /// <summary>Handles the events of the generated Settings class.</summary>
    internal sealed partial class Settings
    {
        /// <summary>Initializes a new instance of the Settings class.</summary>
        public Settings()
        {
            this.SettingsSaving += this.SettingsSavingEventHandler;
        }

        /// <summary>
        /// Runs before Save. Mono's settings provider writes an empty value for every setting still
        /// at its default, so the next start reads "" or an empty colour instead of the default.
        /// Giving each setting its own value first makes Save write the default. A setting never
        /// read yet does not count as using its default under Mono, so every setting is given.
        /// </summary>
        /// <param name="sender">the settings being saved.</param>
        /// <param name="e">lets a handler cancel the save; not used.</param>
        private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
        {
            foreach (SettingsPropertyValue value in this.PropertyValues)
            {
                value.PropertyValue = value.PropertyValue;
            }
        }
    }
}
