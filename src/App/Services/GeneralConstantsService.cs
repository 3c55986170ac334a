/*
 * Answers the SDK's IGeneralConstantsService with fixed values. The license module id and release
 * version come from the two public constants, so code that needs them at compile time can use the
 * constants directly, while the other properties return literal strings.
 */
using System;
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        public const int PluginLicense = 21016318;
        public const string Version = "0.4.1.0";
        
        public int PluginLicenseModuleId => PluginLicense;
        public string IikoUserPin => "USER_PIN_PLACEHOLDER";
        public string ReleaseVersion => Version;
        public string SentryDsn => "https://SENTRY_KEY_PLACEHOLDER@sentry.vendor.example/19";
        public string ElkUrl => "https://crm4rest.elk.vendor.example";
        public string ProjectName => "iiko-sdk-v8";
        public string ReleaseType => "dev";
        public string AppMetricaToken => String.Empty;
    }
}
