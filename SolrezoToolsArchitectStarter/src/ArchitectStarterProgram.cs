using Avalonia;
using System;
using System.Diagnostics.CodeAnalysis;


namespace Solrezo.Tools.ArchitectStarter
{
    /// <summary>
    /// Entry class; all startup errors end here rather than crashing.
    /// </summary>
    class ArchitectStarterProgram
    {
        /// <summary>
        /// A win32 executable starting a AvaloniUI User Interface as a standalone programm with endless message loop running at the end.
        /// </summary>
        /// <param name="args">The commandline arguments or empty.</param>
        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                // Make sure doubles are parsed correctly in different cultures
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");

                // Start the application - this call blocks until the ApplicationLifetime decides to finish the process
                return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            }
            catch (Exception ex)
            {
                // The logging call is wrapped in its own empty catch so that a failure while
                // logging cannot escape Main; the process still ends with the failure code below.
                try { Logging.Logger.LogError("Unhandled exception while running the Architect Starter", ex); } catch { }
                // Exit code 1 signals a failed start to the calling shell or script, while a
                // normal run returns the lifetime's own exit code.
                return 1;
            }
        }

        /// <summary>
        /// Avalonia configuration, needed to use for designer.
        /// </summary>
        /// <returns>The Avalonia application configuration object that can be used for starting.</returns>
        private static AppBuilder BuildAvaloniaApp()
        {
            return AppBuilder.Configure<Views.ArchitectStarterApplication>()
                             .UsePlatformDetect()
                             .WithInterFont()
                             .LogToTrace();
        }
    }
}
