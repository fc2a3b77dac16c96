using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;

using Coms;
using Tools;

using WPFTools;
using WPFTools.TaskbarNotification;

using D = System.Data;

namespace TriviaRetriever
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private WPFTools.TaskbarNotification.TaskbarIcon _TRSIcon;

        /// <summary>
        /// Entry point for the application. Only run us if we didn't catch any exceptions.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Window creation and the whole dispatcher loop run inside this try, so an exception
            // escaping Run is written to a crash log and the process exits with -1.
            try
            {
                App app = new App();
                app.InitializeComponent();
                app.Run();
            }
            catch (Exception ex)
            {
                // Get a FileInfo parameter to log with.
                DirectoryInfo Logger = Directory.CreateDirectory( Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), "MelleLix", "Trivia Retriever Logs" ) );
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat( "{0} Crash Log.txt", DateTime.Now );

                // The timestamp text contains ':' (and often '/'), which Windows file names
                // forbid, so it goes through ToFileSafeString before the path is built.
                ex.Log( new FileInfo( Path.Combine( Logger.FullName, builder.ToString().ToFileSafeString() ) ) );

                // Forcibly exit the app with an error code.
                Environment.Exit( -1 );
            }
        }

        /// <summary>
        /// To enable easy binding of our ViewModel to the actual Icon on the taskbar.
        /// </summary>
        public WPFTools.TaskbarNotification.TaskbarIcon TRSIcon { get {
                // Looked up once and cached. FindResource throws if the key is absent, and the
                // 'as' cast leaves null if the resource is not a TaskbarIcon, so the lookup
                // repeats on the next access.
                return this._TRSIcon ?? ( this._TRSIcon = this.FindResource( "TRSIcon" ) as WPFTools.TaskbarNotification.TaskbarIcon ); } }

        /// <summary>
        /// Startup of the application. Ensure only one instance of TR is running, Perform any needed upgrades.
        /// Instantiate our TRCore Singleton. Initialize it w/ TR.Initialize, login to start downloadin'.
        /// </summary>
        /// <param name="sender">The application, </param>
        /// <param name="e">the Startup args of the application.</param>
        private async void AppStartup ( object sender, StartupEventArgs e ) {

            // If there are multiple instances of TR already running, alert the user, then shoot ourselves.
            if ( System.Diagnostics.Process.GetProcessesByName( "TriviaRetriever" ).Count() > 1 ) {
                // GetProcessesByName includes this process, so a count above one means another
                // copy is already running. The dialog is shown before exiting so the user learns
                // why nothing appeared.
                Dialogues.CallDialog( "Only one instance of Trivia Retriever may be running at a time.", "TR Already Running!", DialogType.Error );
                Environment.Exit( -1 );
            }

            // Perform any needed settings upgrades.
            if ( TriviaRetriever.Properties.Settings.Default.DoUpgrade ) {
                // Upgrade copies values saved by the previously installed version. Clearing
                // DoUpgrade and saving right away keeps it from running again on later starts.
                TriviaRetriever.Properties.Settings.Default.Upgrade();
                TriviaRetriever.Properties.Settings.Default.DoUpgrade = false;
                TriviaRetriever.Properties.Settings.Default.Save();
            }

            // Initialize our TRCore instance.
            TRCore.Occurrence += SomethinChanged;
            // Subscribe before Initialize so occurrences raised during initialization already
            // reach SomethinChanged.
            TRCore.Initialize();

            // We're first-time users if there is no stored User ID.
            if ( TriviaRetriever.Properties.Settings.Default.UserID == 0 ) {
                // A UserID of 0 means none is stored, so show help first and then ask for
                // credentials.
                Help HelpScreen = new Help();
                HelpScreen.ShowDialog();
                if ( !Login.Instance.LogIn() ) {
                    // Cancelling the log-in window skips TRCore.LogIn entirely.
                    this._TRSIcon = this.FindResource( "TRSIcon" ) as WPFTools.TaskbarNotification.TaskbarIcon;
                    return;
                }
            } else {
                // We're in here because this is at least the second login...so use the logged in user ID to look up
                // stored username and password.
                D::DataRow LoggedInOne = TRTables.Instance.Users.AsEnumerable().First( dr => dr.Field<int>( "customers_id" ) == TriviaRetriever.Properties.Settings.Default.UserID );

                // The First lookup above throws if the stored UserID has no row in Users. A DBNull
                // column comes back as null here.
                TRCore.Username = LoggedInOne.Field<String>( "customers_email_address" );
                TRCore.Password = LoggedInOne.Field<String>( "customers_password" );
            }

            // Alright, we're ready to log in.  Either because it's our first time, or we're going to use stored credentials.
            // Clock how long it takes, then log.
            await TRCore.LogIn().Clock( "App.AppStartup( ) : TRCore.LogIn( )" ).DontBlock();

        }

        /// <summary>
        /// We're in here for one of three reasons.
        /// 
        /// 1) We Won't Upgrade the Application, or
        /// 2) We Want to Shut Down the App for Some Other Reason, or
        /// 3) The User is Being an Ass and Closing the App instead.
        /// 
        /// Regardless, we need to shut down.
        /// 
        /// 
        /// </summary>
        /// <param name="e">ExitEventArgs, to pass down the pipe.</param>
        protected override void OnExit ( ExitEventArgs e ) {

            // Dispose the EMail instance, as it is no longer needed.
            Email.Instance.Dispose();

            // Dispose our core TR instance.
            TRCore.Instance.Dispose();

            // Dispose the Taskbar Icon...
            this.TRSIcon.Dispose();

            // Saved last so settings changed during the session persist across restarts.
            TriviaRetriever.Properties.Settings.Default.Save();

            base.OnExit( e );
        }

        /// <summary>
        /// Process collected toasts related to changes within TRCore.
        /// </summary>
        /// <param name="Sender">TRCore -- the source of the occurrence.</param>
        /// <param name="E">The occurrence code that decides which Toasts to show.</param>
        private async void SomethinChanged ( Object Sender, String E ) {
            // All toasts and mails are collected and awaited together, so their failures surface
            // in the single catch below.
            List<Task> Toasts = new List<Task>();

            // We'll need these in order to send emails for a couple of these operations.
            // From our live Address...
            MailAddress From = new MailAddress( "support@trivia-service.example", "Trivia Retriever" );
            // To our office inbox.
            MailAddress To = new MailAddress( "office@trivia-service.example", "Sam Sample" );

            // Now, display some notification icons.
            // We have no internet connection...
            MailMessage Message;
            // Codes are matched exactly and case-sensitively. An unknown code adds nothing, and
            // WhenAll on an empty list completes at once.
            switch ( E ) {
                case "OFFLINE":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.Offline(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide, 5000 );
                        } ) ).Task.DontBlock() );
                    TRSIViewModel.LoggedIn = false;
                    break;
                case "USERNOTFOUND":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.NoUser(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide, 5000 );
                        } ) ).Task.DontBlock() );
                    TRSIViewModel.LoggedIn = false;
                    break;
                case "BADPASSWORD":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.BadPassword(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ) ).Task.DontBlock() );
                    TRSIViewModel.LoggedIn = false;
                    break;
                case "LOGGEDIN":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.LoggedIn(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide, 5000 );
                        } ) ).Task.DontBlock() );
                    TRSIViewModel.LoggedIn = true;
                    break;
                case "CREDITCARDFAIL":
                    // Opens the subscription log-in page in the default browser so the user can
                    // update the card.
                    System.Diagnostics.Process.Start( "https://www.trivia-service.example/weekly_subscriptions/login.php" );
                    // Addressed to the office with the user on CC, so the customer also receives
                    // this letter asking them to update their card.
                    Message = new MailMessage( From, To ) {
                        Body = "Dear " + TRCore.LoggedInUser?.ToString() + ":\n\n"
                            + "We have not been able to charge your card for your trivia subscription.  Please click here to update your card details: "
                            + "https://www.trivia-service.example/weekly_subscriptions/login.php\n\n"
                            + "Your account will be made immediately active thereafter.\n\n"
                            + "Feel free to let us know if you require any further assistance by replying to this email.\n\nSincerely,\nMelleLix, Inc",
                        Subject = TRCore.LoggedInUser?.ToString() + " Trivia Set Download Attempted While Status == 0 (Bad Card)",
                        IsBodyHtml = false
                    };
                    Message.CC.Add( new MailAddress( TRCore.Username, TRCore.LoggedInUser?.ToString() ?? String.Empty ) );

                    Toasts.Add( Coms.Email.Instance.SendMailAsync( Message ).DontBlock() );

                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.BadCard(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ) ).Task.DontBlock() );
                    break;
                case "DOWNLOADSTART":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.Downloading(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ) ).Task.DontBlock() );
                    break;
                // This code string must match what TRCore raises, character for character.
                case "ALREADYDOWNLOADED":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.AlreadyDownloaded(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ) ).Task.DontBlock() );
                    break;
                case "DOWNLOADOKAY":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.Downloaded(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ) ).Task.DontBlock() );

                    // No CC here, so only the office is told of the successful download.
                    Message = new MailMessage( From, To ) {
                        Body = String.Format( "User {0}  has successfully downloaded their allotment of trivia for this week of {1} to system {2} from IP Address {3}.", 
                                         TRCore.LoggedInUser, DateTime.Now, Environment.MachineName, Methods.IPAddress ),
                        Subject = TRCore.LoggedInUser?.ToString() + " Trivia Set Downloaded Successfully.",
                        IsBodyHtml = false
                    };

                    Toasts.Add( Coms.Email.Instance.SendMailAsync( Message ).DontBlock() );
                    break;
                case "NEWCONTENT":
                    Toasts.Add( 
                        this.Dispatcher.BeginInvoke( (Action)( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.NewContent(), 
                                System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ) ).Task.DontBlock() );
                    break;
                case "ERROR":
                    Toasts.Add( 
                        this.Dispatcher.InvokeAsync( () => {
                            TRSIcon.ShowCustomBalloon( new Popups.Problem(), System.Windows.Controls.Primitives.PopupAnimation.Slide );
                        } ).Task.DontBlock() );
                    // Body and subject read LoggedInUser now, before LogOut starts below, so they
                    // still carry the user's name.
                    Message = new MailMessage( From, To )
                    {
                        Body =
                            "User " + TRCore.LoggedInUser?.ToString() + "'s instance of Trivia Retriever has encountered an error, either while running "
                            + "or attempting to download their weekly allotment of trivia on this day of " + DateTime.Now.ToString() + ".",
                        Subject = TRCore.LoggedInUser?.ToString() + " Trivia Retriever encountered an error",
                        IsBodyHtml = false
                    };
                    Message.CC.Add( new MailAddress( TRCore.Username, TRCore.LoggedInUser?.ToString() ?? String.Empty ) );

                    Toasts.Add( Coms.Email.Instance.SendMailAsync( Message ).DontBlock() );
                    // Started alongside the mail rather than after it; both are awaited in the
                    // same WhenAll.
                    Toasts.Add( TRCore.LogOut().DontBlock() );
                    break;
                case "PURCHASEDOWNLOADING":
                    Toasts.Add( this.Dispatcher.BeginInvoke( (Action)( () =>
                    {
                        TRSIcon.ShowCustomBalloon( new Popups.PurchaseDownloading(), System.Windows.Controls.Primitives.PopupAnimation.Slide );
                    } ) ).Task.DontBlock() );
                    break;
                case "PURCHASEDOWNLOADED":
                    Toasts.Add( this.Dispatcher.BeginInvoke( (Action)( () =>
                    {
                        TRSIcon.ShowCustomBalloon( new Popups.PurchaseDownloaded(), System.Windows.Controls.Primitives.PopupAnimation.Slide );
                    } ) ).Task.DontBlock() );
                    break;
            }

            // Let's not get jiggy.
            try {
                // Awaiting WhenAll rethrows only the first failing task's exception. The loop
                // below records that exception's whole InnerException chain.
                await Task.WhenAll( Toasts ).DontBlock();
            } catch ( Exception e ) {
                StringBuilder LogBuilder = new StringBuilder();
                Exception LogException = e;
                while( LogException != null ) {
                    LogBuilder.AppendLine( LogException.Message );
                    LogBuilder.AppendLine( LogException.StackTrace );
                    LogException = LogException.InnerException;
                }
                // The log write is waited on before the dialog so the file exists when the user is
                // asked to send it.
                TRCore.Log( LogBuilder.ToString() ).Wait();
                // Tell 'em what happened...
                Dialogues.CallDialog( "An exception has occured, but has been logged and handled.\r\n"
                                        + "Please forward to us the latest log file in the Trivia Retriever directory in your My Documents folder.",
                                        "Exception Handled", DialogType.Error );
            }
        }
    }
}
