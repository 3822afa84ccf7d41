using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class ErrorReportingClient : System.ServiceModel.ClientBase<IErrorReporting>, IErrorReporting
{
    public ErrorReportingClient()
    {
    }
    
    public ErrorReportingClient(string endpointConfigurationName) : 
            base(endpointConfigurationName)
    {
    }
    
    public ErrorReportingClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
    {
    }
    
    public ErrorReportingClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
    {
    }
    
    public ErrorReportingClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress)
    {
    }
    
    public CloudWeb.Reporting.v1.Services.ReportErrorResponse ReportError(CloudWeb.Reporting.v1.Services.ErrorSample sample)
    {
        return base.Channel.ReportError(sample);
    }
    
    public CloudWeb.Reporting.v1.Services.AddFileResponse AddFile(string sampleId, string name, byte[] bytes)
    {
        return base.Channel.AddFile(sampleId, name, bytes);
    }
}

internal class ErrorReporting
{
    private const string App = "Installer";

    private static Uri Endpoint => new Uri(Environment.GetEnvironmentVariable("QUARETIX_REPORTING_URL")
                                           ?? "https://cloud-api.example/Reporting/v1/Services/ErrorReporting.svc");

    public static void ReportException(Exception exception, string group)
    {
        new System.Threading.Thread(() =>
        {
            try
            {
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.MaxBufferPoolSize = 20971520L;
                binding.MaxBufferSize = 20971520;
                binding.MaxReceivedMessageSize = 20971520L;
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                ErrorReportingClient client = new ErrorReportingClient(binding,
                    new EndpointAddress(Endpoint));
                var ex = ToErrorException(exception);
                var errorSample = new CloudWeb.Reporting.v1.Services.ErrorSample
                                            {
                                                App = App,
                                                DateTime = DateTime.UtcNow,
                                                Exception = ex,
                                                Request = ex.Source,
                                                Group = group,
                                                Account = new CloudWeb.Reporting.v1.Services.ErrorSample.SampleAccount
                                                                 {
                                                                     Name = Environment.UserDomainName + "\\" + Environment.UserName
                                                                 }
                                            };
                CloudWeb.Reporting.v1.Services.ReportErrorResponse response = client.ReportError(errorSample);
                
                if (response != null
                    && response.Code == CloudWeb.Reporting.v1.Services.ReportErrorCode.Saved
                    && !string.IsNullOrEmpty(response.SampleId))
                    client.AddFile(response.SampleId, "Log.txt", System.Text.Encoding.UTF8.GetBytes(Quaretix.Installer.Utils.Logger.GetCurrentLog()));
                client.Close();
            }
            catch { }
        }).Start();
    }

    public static void ReportError(string message, string group)
    {
        new System.Threading.Thread(() =>
        {
            try
            {
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.MaxBufferPoolSize = 20971520L;
                binding.MaxBufferSize = 20971520;
                binding.MaxReceivedMessageSize = 20971520L;
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                ErrorReportingClient client = new ErrorReportingClient(binding,
                    new EndpointAddress(Endpoint));

                var errorSample = new CloudWeb.Reporting.v1.Services.ErrorSample
                                            {
                                                App = App,
                                                DateTime = DateTime.UtcNow,
                                                Request = message,
                                                Group = group,
                                                Account = new CloudWeb.Reporting.v1.Services.ErrorSample.SampleAccount
                                                                 {
                                                                     Name = Environment.UserDomainName + "\\" + Environment.UserName
                                                                 }
                                            };
                CloudWeb.Reporting.v1.Services.ReportErrorResponse response = client.ReportError(errorSample);

                if (response != null
                    && response.Code == CloudWeb.Reporting.v1.Services.ReportErrorCode.Saved
                    && !string.IsNullOrEmpty(response.SampleId))
                    client.AddFile(response.SampleId, "Log.txt", System.Text.Encoding.UTF8.GetBytes(Quaretix.Installer.Utils.Logger.GetCurrentLog()));
                client.Close();
            }
            catch { }
        }).Start();
    }

    private static CloudWeb.Reporting.v1.Services.ErrorSample.ErrorException ToErrorException(Exception exception)
    {
        string source = exception?.StackTrace?.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)?.FirstOrDefault(stack => stack.Contains("Quaretix.Installer"));

        return new CloudWeb.Reporting.v1.Services.ErrorSample.ErrorException
               {
                   Type = exception.GetType().FullName,
                   Report = exception.ToString(),
                   Source = source,
                   Message = exception.Message,
               };
    }
}

namespace Quaretix
{
    public static class CLRHost
    {
        [STAThread]
        static int Main()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            var app = new Installer.Bootstrap.App();
            app.InitializeComponent();
            return app.Run();
        }

        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var logPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "Quaretix.Installer.Log");
                var exceptionText = (e.ExceptionObject as Exception)?.ToString();

                ErrorReporting.ReportException(e.ExceptionObject as Exception, "Bootstrap");
                System.IO.File.AppendAllText(logPath, $"{DateTime.UtcNow.ToString()} " + (exceptionText ?? "ExceptionObject is not an System.Exception") + Environment.NewLine);
                if (!string.IsNullOrEmpty(exceptionText))
                    Installer.Bootstrap.MessageBoxEx.ShowError(exceptionText);
            }
            catch{}
        }
        [STAThread]
        public static int EntryPoint(string parameters)
        {
            return Main();
        }
    }
}

namespace Quaretix.Installer.Utils
{
    class Logger
    {
        public static string GetCurrentLog() => string.Empty;
    }
}

namespace Quaretix.Installer.Bootstrap
{
    class Globals
    {
        public static string Suffix;
        public static string FullPathRoot => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Quaretix.Installer." + Suffix);
    }

    static class MessageBoxEx
    {
        public static void ShowError(string text)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if(System.Windows.Application.Current.MainWindow == null)
                    System.Windows.MessageBox.Show(string.Format(Utils.LocalizationResolver.Resolve("ErrorOccuredString"), text), Utils.LocalizationResolver.Resolve("ErrorString"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                else
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(Utils.LocalizationResolver.Resolve("ErrorOccuredString"), text), Utils.LocalizationResolver.Resolve("ErrorString"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }));

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => System.Windows.Application.Current.Shutdown()));
        }
    }

    public partial class Colors : System.Windows.ResourceDictionary
    {
        static System.Windows.Media.Color? AccentColor;

        public Colors()
        {
            Add("SystemAccentColor", new System.Windows.Media.Color {A = 0xFF, R = 0x89, G = 0xBA, B = 0x17});
            if (!AccentColor.HasValue)
            {
                try
                {
                    using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\DWM"))
                    if (key != null)
                    {
                        long colorization = (int)key.GetValue("AccentColor");
                        AccentColor = new System.Windows.Media.Color 
                                { 
                                    A = (byte)(colorization >> 24),
                                    B = (byte)(colorization >> 16),
                                    G = (byte)(colorization >> 8),
                                    R = (byte)(colorization >> 0)
                                };
                    }
                }
                catch
                {
                }
                if (!AccentColor.HasValue)
                    AccentColor = (System.Windows.Media.Color)this["SystemAccentColor"];
            }
            this["SystemAccentColor"] = AccentColor.Value;
        }
    }
}
