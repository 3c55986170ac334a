using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Keeps a config as an XML file in the front's configs folder, cached in the app cache.
    /// </summary>
    public abstract class BaseConfigurationService<T> where T : class
    {
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        /// <summary>
        /// Shipped with the plug-in; read only while no saved config exists.
        /// </summary>
        protected abstract string BaseConfigFileName { get; }
        protected abstract string ConfigFileName { get; }
        protected abstract T GetDefaultConfig();

        /// <summary>
        /// The saved config, else the base one, else the default.
        /// </summary>
        public T Get()
        {
            return _appCache.GetOrAdd(ConfigFileName, () =>
            {
                foreach (var path in new[] { GetPath(ConfigFileName), GetPath(BaseConfigFileName) })
                {
                    if (File.Exists(path))
                    {
                        using (var stream = File.OpenRead(path))
                        {
                            return (T) new XmlSerializer(typeof(T)).Deserialize(stream);
                        }
                    }
                }

                return GetDefaultConfig();
            });
        }

        public void Save(T config)
        {
            using (var stream = File.Create(GetPath(ConfigFileName)))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, config);
            }

            _appCache.Add(ConfigFileName, config);
            _logger.Information("{Config} saved", ConfigFileName);
        }

        private string GetPath(string fileName) => Path.Combine(_integrationService.ConfigsFolder, fileName);
    }
}
