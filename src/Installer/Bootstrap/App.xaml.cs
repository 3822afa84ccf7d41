/*
 * Sets up the WPF application and cleans up after it. The constructor parses the command line,
 * registers one localized resource type per two-letter language code, merges the accent-colour
 * dictionary and hooks the exit handler. On exit the handler waits for the installer thread and
 * then unloads the installer app domain. The static fields hold the state that this handler
 * depends on.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using Quaretix.Installer.Bootstrap.Properties;
using Quaretix.Installer.Bootstrap.Utils;
using CommandLineArgs = Quaretix.Installer.Bootstrap.Utils.CommandLineArgs;

namespace Quaretix.Installer.Bootstrap
{
    public partial class App
    {
        internal static InstallerDependency[] Dependencies;
        internal static Thread InstallerThread;
        internal static AppDomain InstallerAppDomain;

        public App()
        {
            CommandLineArgs.Init();

            // The resolver reads the calling thread's UI culture every time it is invoked, so the
            // language is chosen when a lookup happens.
            Localization.SetLanguageResolver(() => Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            Localization.SetResource("en", typeof(Resources));
            Localization.SetResource("cs", typeof(CZ_Resources));
            Localization.SetResource("de", typeof(DE_Resources));
            Localization.SetResource("es", typeof(ES_Resources));
            Localization.SetResource("ru", typeof(RU_Resources));
            Localization.SetResource("sk", typeof(SK_Resources));
            Localization.SetResource("ja", typeof(JA_Resources));
            Resources.MergedDictionaries.Add(new Colors());

            Exit += App_Exit;
        }

        private static void App_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Exit blocks here until the installer thread finishes. Each cleanup step has its
                // own catch, so a failure in one does not skip the other.
                InstallerThread?.Join();
            }
            catch { }
            try
            {
                if (InstallerAppDomain != null)
                    AppDomain.Unload(InstallerAppDomain);
            }
            catch { }
        }
    }

    /// <summary>
    /// Interaction logic for Colors.xaml
    /// </summary>
    public partial class Colors : ResourceDictionary
    {
    }
}
