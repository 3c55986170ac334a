// Stand-in for the front: loads the plug-in named on the command line and feeds it commands.
using System;
using System.Reflection;
using Resto.Front.Api;

namespace FrontHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: FrontHost.exe PLUGIN.dll DATA_FOLDER");
                return 1;
            }

            var front = new Front(args[1], Console.In, Console.Out);
            var attribute = Assembly.LoadFrom(args[0]).GetCustomAttribute<PluginApiVersionAttribute>();
            var plugin = (IFrontPlugin) Activator.CreateInstance(attribute.SdkFactory);
            Console.WriteLine($"Plugin started, its log is in {front.DataStorageFolder}. Commands: {Front.Help}");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    front.Execute(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error: {ex.Message}");
                }
            }

            // Only a quit line or the end of input disposes the plug-in; an exception from its
            // constructor ends the host without disposing it.
            plugin.Dispose();
            return 0;
        }
    }
}
