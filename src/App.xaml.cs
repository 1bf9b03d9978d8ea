using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Data.Linq;

namespace LoanManager
{
    public partial class App : Application
    {        
        /// <summary>
        /// Every DataContext in the app opens the database through this path, so the file lives in
        /// isolated storage and persists between launches.
        /// </summary>
        public static string ConnectionString = "isostore:/LoanManager.sdf";
        /// <summary>
        /// Holds the single navigation frame. It only becomes the visible root after the first
        /// navigation completes.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard XAML initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // The schema is created once at startup, before any page opens a context. Pages and
            // Database helpers can then assume the tables exist.
            using (LoanManager lmDB = new LoanManager(ConnectionString))
            {
                // Creating only when absent keeps existing loans and ledger entries on every later
                // launch.
                if (!lmDB.DatabaseExists())
                {
                    lmDB.CreateDatabase();
                }
            }

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }


        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }


        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }


        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }


        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // Outside the debugger a failed navigation is ignored here and not marked handled, so
            // the default handling applies.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }


        // Code to execute on Unhandled Exceptions

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is never marked handled, so outside the debugger the runtime's default
            // handling still applies.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Guards against the frame being created and its handlers being attached more than once.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // A repeated call returns early, so the Navigated and NavigationFailed handlers are
            // never attached twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // Setting RootVisual waits for this first navigation, which keeps the splash screen up
            // until a page can render.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Set only after both handlers are attached, so an early return always means the frame
            // is fully wired.
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
