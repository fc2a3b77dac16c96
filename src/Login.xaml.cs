using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFTools.Controls;
using D = System.Diagnostics;

namespace TriviaRetriever
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Held weakly so a closed window is not kept alive. Instance builds a new one when the
        /// target is gone.
        /// </summary>
        private static WeakReference<Login> _Instance = new WeakReference<Login>(null);

        /// <summary>
        /// Create (if necessary) then retrieve our single login window instance.
        /// </summary>
        public static Login Instance { 
            get { 
                if( Login._Instance.TryGetTarget( out Login value ) == false ) {
                    // The constructor registers the new window, so later calls return it until it
                    // closes.
                    return new Login();
                } else {
                    return value;
                }
            } }

        /// <summary>
        /// Constructor for log in window.
        /// </summary>
        public Login () {
            this.InitializeComponent();
            Login._Instance.SetTarget( this );
            // Prefilled from TRCore, so a retry after a failed log-in shows the last entries.
            this.tbxUser.Text = TriviaRetriever.TRCore.Username;
            this.tbxPassword.Password = TriviaRetriever.TRCore.Password;
            this.btnLogIn.Click += ( S, E ) => { this.DialogResult = true; };
            this.btnRegister.Click += ( S, E ) => { D.Process.Start( "https://www.trivia-service.example/weekly_subscriptions/index.php" ); };
            this.btnHelp.Click += ( S, E ) => { D.Process.Start( "https://www.trivia-service.example/weekly_subscriptions/lost_password.php" ); };
            this.btnCancel.Click += ( S, E ) => { this.DialogResult = false; };
        }

        /// <summary>
        /// Display ourself, move the user/pass credentials back up to parents.
        /// </summary>
        /// <returns>bool, whether or not they cancelled.</returns>
        public bool LogIn() {
            bool? bResult = this.ShowDialog();
            // Closing with the title-bar button makes ShowDialog return false, which is handled as
            // a cancel. Credentials reach TRCore only through Log In.
            if ( bResult.GetValueOrDefault( false ) ) {
                TriviaRetriever.TRCore.Username = this.tbxUser.Text;
                TriviaRetriever.TRCore.Password = this.tbxPassword.Password;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Reset our single instance variable.
        /// </summary>
        /// <param name="e">closed event args.</param>
        protected override void OnClosed ( EventArgs e ) {
            base.OnClosed( e );
            // A closed Window cannot be shown again, so the reference is cleared and the next
            // Instance call creates a fresh one.
            Login._Instance.SetTarget( null );
        }
    }
}
