/*
 * Sets assembly metadata from PluginMetadata and declares the plugin API version together with its
 * SDK factory. It then holds compile-time feature switches. PluginButtonHandler reads
 * DejavooSilentPayEnabled and KeyboardTestEnabled to decide which menu buttons to register.
 * Because these are const, a change takes effect only after recompiling.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Plugin;

using Plugin.Sdk.Attributes;
using Resto.Front.Api;

[assembly: AssemblyVersion( PluginMetadata.ASSEMBLY_VERSION )]
[assembly: AssemblyFileVersion( PluginMetadata.ASSEMBLY_VERSION )]
[assembly: ComVisible( false )]
[assembly: Guid( PluginMetadata.PLUGIN_ID )]
[assembly: AssemblyTitle( PluginMetadata.PLUGIN_NAME )]
[assembly: PluginApiVersion( PluginMetadata.PLUGIN_API_VERSION,
      SdkFactory = typeof( Plugin.Sdk.SdkFactory ) )]

namespace Plugin;

internal static class Constants
{
    public const bool LogicTaxEnabled = false;
    public const bool LogicExtDataToClosedOrderEnabled = false;

    public const bool DejavooSilentPayEnabled = false;
    public const bool KeyboardTestEnabled = false;
    public const bool ChestnyZnakTestsEnabled = true;
    public const bool UserSessionChangedTests = false;
    public const bool SafeExternalDataTests = false;
}
