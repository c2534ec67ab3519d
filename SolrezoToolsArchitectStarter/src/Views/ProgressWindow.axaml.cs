/*
 * A progress window that can appear by itself after an optional delay in milliseconds: the
 * constructor starts a one-shot timer, its Elapsed handler posts Show to the UI thread, and
 * closing the window stops the timer.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Solrezo.Tools.ArchitectStarter.Views
{
    public partial class ProgressWindow : Window
    {
        private readonly Timer? showTimer;

        public ProgressWindow() : this(null) { }
        
        public ProgressWindow(int? startUpDelay = null)
        {
            InitializeComponent();
            if(startUpDelay.HasValue)
            {
                showTimer = new Timer(startUpDelay.Value)
                {
                    AutoReset = false
                };
                showTimer.Elapsed += TimerElapsed;
                showTimer.Start();
            }
        }

        private void TimerElapsed(object? sender, ElapsedEventArgs args) 
        {
            // Elapsed is raised on a thread-pool thread, so Show has to be marshalled onto the UI
            // thread.
            Dispatcher.UIThread.Post(() =>
            {
                // PlatformImpl is null once the window has been closed, so a delay that ends after
                // closing does not show it again.
                if (PlatformImpl == null)
                {
                    return;
                }
                Show();
            });
        }

        protected override void OnClosing(WindowClosingEventArgs e)
        {
            if (showTimer != null)
            {
                showTimer.Stop();
            }
            base.OnClosing(e);
        }
    }
}
