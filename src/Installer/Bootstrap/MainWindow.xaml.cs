/*
 * Runs the bootstrap when the window loads. Work moves to a separate STA thread that reads the
 * dependency list named by the /dependencies option. It sets Globals.Suffix from that list,
 * downloads every dependency and then runs Quaretix.Installer.exe in a new AppDomain based at
 * Globals.FullPathRoot. On success the window closes. On failure the exception is reported and
 * shown, and the window stays open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Quaretix.Installer.Bootstrap.Utils;

namespace Quaretix.Installer.Bootstrap
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            App.InstallerThread = new Thread(RunInstaller);
            // The apartment state must be set before Start, because it can't be changed once the
            // thread runs.
            App.InstallerThread.SetApartmentState(ApartmentState.STA);
            App.InstallerThread.Start();
        }

        private void RunInstaller()
        {
            try
            {
                App.Dependencies = InstallerDependency.Load(CommandLineArgs.Get("dependencies"));
                // Each set of dependencies gets a folder of its own.
                Globals.Suffix = App.Dependencies.Aggregate(0, (hash, dependency) => hash ^ dependency.GetHashCode()).ToString("x");
                foreach (var dependency in App.Dependencies)
                    dependency.Download();
                App.InstallerAppDomain = AppDomain.CreateDomain("Quaretix.Installer", null, new AppDomainSetup { ApplicationBase = Globals.FullPathRoot });
                // This call blocks until the installer's entry point returns, so the window closes
                // only after that.
                App.InstallerAppDomain.ExecuteAssembly(Path.Combine(Globals.FullPathRoot, "Quaretix.Installer.exe"));
                // Close has to run on the UI thread, so it is queued through the Dispatcher.
                Dispatcher.BeginInvoke(new Action(Close));
            }
            catch (Exception exception)
            {
                // App_Exit joins this thread, so it must not wait on the UI thread.
                ErrorReporting.ReportException(exception, "Bootstrap");
                Dispatcher.BeginInvoke(new Action(() => MessageBoxEx.ShowError(exception.ToString())));
            }
        }
    }
}
