/*
 * Carries the single DarkMode flag that TestSdkConfigurationService stores and that is read for
 * theming.
 */
namespace Plugin.App.Models
{
    public class TestSdkConfig
    {
        public bool DarkMode { get; set; }
    }
}
