namespace Plugin;

/// <summary>
/// The identity that src/Constants.cs stamps on the assembly.
/// </summary>
internal static class PluginMetadata
{
    public const string ASSEMBLY_VERSION = App.Services.GeneralConstantsService.Version;
    public const string PLUGIN_ID = "5b0f3c9e-8d2a-4f61-9e3b-7c1a2d4e6f80";
    public const string PLUGIN_NAME = "Plugin";
    public const string PLUGIN_API_VERSION = "V8";
}
