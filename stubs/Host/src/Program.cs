// A plain stand-in for the framework's host application, not the host itself (which is not in the
// repository and is not rebuilt). It does the host's part for the XBeach-G plugins and no more:
// this file starts it: it sets up the log, loads the plugins found beside the program, hands them
// to the framework's Application, gives the GUI plugins the user interface and shows the main window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using ObraZo.Shell.Core;
using ObraZo.Shell.Gui;
using CoreApplication = ObraZo.Shell.Core.Application;
using FormsApplication = System.Windows.Forms.Application;

namespace XBeachG.Host
{
    internal static class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Program));

        [STAThread]
        private static int Main()
        {
            FormsApplication.EnableVisualStyles();
            FormsApplication.SetCompatibleTextRenderingDefault(false);

            var logPanelAppender = ConfigureLogging();

            FormsApplication.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            FormsApplication.ThreadException += (sender, e) => MainWindow.ReportError(null, "Unexpected error", e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Log.Fatal("Unexpected error", e.ExceptionObject as Exception);

            var directory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var plugins = LoadPlugins(directory);
            if (!plugins.Any())
            {
                MessageBox.Show("No plugins (DalreNix.Plugins.*.dll) were found in " + directory, "XBeach-G");
                return 1;
            }

            var application = new CoreApplication(plugins);
            var temporaryDataDirectory = Path.Combine(Path.GetTempPath(), "XBeachG-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            try
            {
                using (var window = new MainWindow(application, temporaryDataDirectory, logPanelAppender))
                {
                    foreach (var guiPlugin in plugins.OfType<GuiPlugin>())
                    {
                        guiPlugin.Gui = window;
                    }
                    application.Run();
                    Log.InfoFormat("Plugins loaded: {0}", string.Join(", ", plugins.Select(p => p.DisplayName)));
                    window.OnPluginsActivated();
                    FormsApplication.Run(window);
                }
                foreach (var plugin in plugins)
                {
                    try
                    {
                        plugin.Deactivate();
                    }
                    catch (Exception e)
                    {
                        Log.Warn(string.Format("Deactivating {0}: {1}", plugin.Name, e.Message));
                    }
                }
            }
            finally
            {
                // The working directories of models in a project that was never saved.
                try
                {
                    if (Directory.Exists(temporaryDataDirectory))
                    {
                        Directory.Delete(temporaryDataDirectory, true);
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(string.Format("Could not remove {0}: {1}", temporaryDataDirectory, e.Message));
                }
            }
            return 0;
        }

        /// <summary>
        /// Log messages go to the main window's log panel and to the console.
        /// </summary>
        private static TextBoxAppender ConfigureLogging()
        {
            var consoleLayout = new PatternLayout("%date{HH:mm:ss} %-5level %logger{1} - %message%newline");
            consoleLayout.ActivateOptions();
            var console = new ConsoleAppender { Layout = consoleLayout };
            console.ActivateOptions();

            var panel = new TextBoxAppender();
            panel.ActivateOptions();
            BasicConfigurator.Configure(console, panel);
            return panel;
        }

        /// <summary>
        /// Every class in DalreNix.Plugins.*.dll in the given folder that is marked as an extension of
        /// IPlugin, application plugins first.
        /// </summary>
        private static List<IPlugin> LoadPlugins(string directory)
        {
            var plugins = new List<IPlugin>();
            var files = Directory.GetFiles(directory, "DalreNix.Plugins.*.dll")
                                 .Where(f => !Path.GetFileName(f).EndsWith(".Tests.dll", StringComparison.OrdinalIgnoreCase))
                                 .OrderBy(f => f, StringComparer.Ordinal);
            foreach (var file in files)
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                catch (Exception e)
                {
                    Log.Warn(string.Format("Could not load {0}: {1}", Path.GetFileName(file), e.Message));
                    continue;
                }

                foreach (var type in types.Where(IsPluginClass))
                {
                    try
                    {
                        plugins.Add((IPlugin)Activator.CreateInstance(type));
                    }
                    catch (Exception e)
                    {
                        Log.Error(string.Format("Could not create plugin {0}: {1}", type.FullName, e.Message), e);
                    }
                }
            }
            return plugins.OrderBy(p => p is ApplicationPlugin ? 0 : 1).ToList();
        }

        private static bool IsPluginClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type)
                   && type.GetCustomAttributes(typeof(Mono.Addins.ExtensionAttribute), false)
                          .Cast<Mono.Addins.ExtensionAttribute>().Any(a => a.Type == typeof(IPlugin));
        }
    }
}
