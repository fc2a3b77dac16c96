/*
 * Signs a user in against the Users table that TRTables loads, then downloads trivia set files
 * over FTP into the folders of whichever trivia apps are installed, buys topics through a card
 * payment gateway, and logs errors to a timestamped file. Progress is reported as short string
 * codes raised through the static Occurrence event. Three dispatcher timers keep the workflow
 * going: an hourly login retry while offline, an eight-hour download pass after login, and an
 * hourly check for new purchasable topics. FTP.FtpUrl is shared state that each FTP helper sets
 * before its own call, so call order decides which folder a listing or fetch targets. Initialize
 * must run before LogIn, with Username and Password set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Data;
using System.Net;
using System.Web;
using Tools;
using Coms;
using TriviaRetriever.Entries;
using TriviaRetriever.Popups;

using static Tools.Methods;
using static Tools.Extensions;
using static WPFTools.Dialogues;
using static System.Environment;
using static System.Environment.SpecialFolder;
using static System.IO.Path;
using static System.IO.Directory;
using static System.IO.File;
using static System.Enum;
using static TriviaRetriever.Properties.Settings;

namespace TriviaRetriever {
    public class TRCore : IDisposable {
        private static string MyDocuments = System.Environment.GetFolderPath(Personal);
        /// <summary>
        /// Each timer handler catches any exception and writes only its message to the log, so a
        /// failing tick never escapes to the dispatcher. This one retries Login hourly; LogIn
        /// starts it when offline and Login stops it on success.
        /// </summary>
        private static DispatcherTimer LoginTimer = new DispatcherTimer(TimeSpan.FromHours(1), DispatcherPriority.Background, async (S, E) => { try { await Login().DontBlock(); } catch (Exception Ex) { await Log(Ex.Message).DontBlock(); } }, Application.Current.Dispatcher);
        /// <summary>
        /// Runs the download pass every eight hours once Login has succeeded; DownloadTrivia swaps
        /// back to the login timer if the machine goes offline.
        /// </summary>
        private static DispatcherTimer DownloadTimer = new DispatcherTimer(TimeSpan.FromHours(8), DispatcherPriority.Background, async (S, E) => { try { await DownloadTrivia(); } catch (Exception Ex) { await Log(Ex.Message).DontBlock(); } }, Application.Current.Dispatcher);
        private static DispatcherTimer ContentTimer = new DispatcherTimer(TimeSpan.FromHours(1), DispatcherPriority.Background, async (S, E) => { try { await CheckForContent().DontBlock(); } catch (Exception Ex) { await Log(Ex.Message).DontBlock(); } }, Application.Current.Dispatcher);
        /// <summary>
        /// The name is fixed once, when the class loads, so every Log call in one run appends to
        /// the same file under Documents.
        /// </summary>
        private static string LogFile = Combine(System.Environment.GetFolderPath(Personal), "Trivia Retriever", "Logs", DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss") + ".txt");
        private static string Programs = System.Environment.GetFolderPath(ProgramFiles);
        private static string X86Programs = System.Environment.GetFolderPath(ProgramFilesX86);
        /// <summary>
        /// The first four entries are Program Files (x86) paths and the next four are the same
        /// paths under Program Files. RetrieveTriviaSet reads the second copy four slots after the
        /// first and treats the last entry on its own, so the order must be kept.
        /// </summary>
        internal static string[] AppDirs = new[] {Combine(X86Programs, "MelleLix", "Extreme Bingo", "app", "ExtremeBingoFiles", "db"),
                                                  Combine(X86Programs, "Trivia Ladder", "Trivia Sets"),
                                                  Combine(X86Programs, "Trivia Board Pro 4", "Trivia Sets"),
                                                  Combine(X86Programs, "Trivia Squares", "Trivia Sets"),
                                                  Combine(Programs, "MelleLix", "Extreme Bingo", "app", "ExtremeBingoFiles", "db"),
                                                  Combine(Programs, "Trivia Ladder", "Trivia Sets"),
                                                  Combine(Programs, "Trivia Board Pro 4", "Trivia Sets"),
                                                  Combine(Programs, "Trivia Squares", "Trivia Sets"),
                                                  Combine(MyDocuments,"MelleLix","Trivia Ladder Pro","Trivia")};
        private static TRCore _Instance;

        private static string _Username;
        private static string _Password;

        internal static User LoggedInUser;

        /// <summary>
        /// Created on first access; Dispose clears the field, so the next access builds a new
        /// object.
        /// </summary>
        public static TRCore Instance => _Instance ?? ( _Instance = new TRCore() );
        static event EventHandler<string> _Occurrence;
        internal static string Username { get => _Username; set => _Username = value; }
        internal static string Password { get => _Password; set => _Password = value; }

        /// <summary>
        /// Sets the FTP account every FTP helper below uses and prepares TRTables, which Login
        /// queries.
        /// </summary>
        public static void Initialize() {
            FTP.Username = "ftp-user@trivia-sets.example";
            FTP.Password = "FTP_PASSWORD";
            TRTables.Initialize();
        }
        /// <summary>
        /// When offline, no attempt is made now; the hourly LoginTimer calls Login later instead.
        /// </summary>
        public static async Task LogIn() {
            if (Methods.IsOnline) {
                await Login().DontBlock();
            } else {
                LoginTimer.Start();
            }
        }
        public static async Task LogOut() {
            // The three timer stops and the logged-out balloon on the UI dispatcher start
            // together, and the method finishes only when all four tasks are done.
            await Task.WhenAll(Task.Run(LoginTimer.Stop).DontBlock(), Task.Run(DownloadTimer.Stop).DontBlock(), Task.Run(ContentTimer.Stop).DontBlock(), Application.Current.Dispatcher.BeginInvoke(new Action(() => ( Application.Current as App ).TRSIcon.ShowCustomBalloon(new LoggedOut(), PopupAnimation.Slide, 5000)), new object[] { }).Task.DontBlock()).DontBlock();
        }
        public static event EventHandler<string> Occurrence { add => _Occurrence += value; remove => _Occurrence -= value; }
        /// <summary>
        /// Each failed check raises one code and returns before any timer changes or user state is
        /// written.
        /// </summary>
        static async Task Login() {
            if (!Methods.IsOnline) {
                await OnOccurrence("OFFLINE").DontBlock();
                return;
            }
            // The email match ignores case, but the password comparison further down is ordinal,
            // so it is case-sensitive.
            if (TRTables.Instance.Users.AsEnumerable().Count(row => row.Field<string>("customers_email_address").Equals(Username, StringComparison.InvariantCultureIgnoreCase)) == 0) {
                await OnOccurrence("USERNOTFOUND").DontBlock();
                return;
            }
            if (TRTables.Instance.Users.AsEnumerable().Count(row => row.Field<string>("customers_email_address").Equals(Username, StringComparison.InvariantCultureIgnoreCase) && row.Field<string>("customers_password").Equals(Password, StringComparison.Ordinal)) == 0) {
                await OnOccurrence("BADPASSWORD").DontBlock();
                return;
            }
            // From here on the user is signed in: login retries stop, and the periodic download
            // and new-content checks begin.
            LoginTimer.Stop();
            DownloadTimer.Start();
            ContentTimer.Start();
            // Uses the same match as the password check above, so First cannot come up empty here;
            // if several rows match, the first row's customers_id is used.
            LoggedInUser = new User( TRTables.Instance.Users.AsEnumerable().
                                                             First(Row => Row.Field<string>("customers_email_address").Equals(Username, StringComparison.InvariantCultureIgnoreCase) &&
                                                                          Row.Field<string>("customers_password").Equals(Password, StringComparison.Ordinal)).Field<int>("customers_id") );
            // The ID is saved to the application settings so it survives a restart.
            Default.UserID = LoggedInUser.ID;
            Default.Save();
            await OnOccurrence("LOGGEDIN").DontBlock();
            await DownloadTrivia();
        }
        /// <summary>
        /// Returns "CREDITCARDFAIL" when CustomerStatus is 0 and an empty string in every other
        /// case, offline included. ErrorOnDownloaded only decides whether the ALREADYDOWNLOADED
        /// code is raised.
        /// </summary>
        internal static async Task<string> DownloadTrivia( bool ErrorOnDownloaded = false ) {
            List<Task> TList = new List<Task>();
            // Going offline moves back to the login state, so the next LoginTimer tick re-checks
            // the credentials before downloads resume.
            if (!Methods.IsOnline) {
                DownloadTimer.Stop();
                ContentTimer.Stop();
                LoginTimer.Start();
                return string.Empty;
            }
            // The tables are reloaded first, so CustomerStatus reflects the stored row rather than
            // the state from login time.
            TRTables.ReadTables();
            switch (LoggedInUser.CustomerStatus) {
                case 0:
                    await OnOccurrence("CREDITCARDFAIL").DontBlock();
                    return "CREDITCARDFAIL";
                case 2:
                    Exception E = null;
                    bool success;
                    try {
                        TList.Add(OnOccurrence("DOWNLOADSTART").DontBlock());
                        // Status 2 is set to 1 and written back before the files are fetched.
                        LoggedInUser.CustomerStatus = 1;
                        TRTables.WriteTables();
                        RetrieveTriviaSet( LoggedInUser.SubscriberLevel );
                        await Task.WhenAll(TList).DontBlock();
                        TList.Clear();
                        success = true;
                    } catch ( Exception e ) {
                        success = false;
                        E = e;
                    }

                    if (success) {
                        TList.Add(OnOccurrence("DOWNLOADOKAY").DontBlock());
                    } else {
                        StringBuilder Message = new StringBuilder();
                        Message.Append(DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss"));
                        // Builds one line from the timestamp and every message down the
                        // InnerException chain. For example, an outer "A" wrapping "B" becomes
                        // "<stamp> A B".
                        while (E != null) {
                            Message.Append(" " + E.Message);
                            E = E.InnerException;
                        }
                        TList.Add(Log(Message.ToString()).DontBlock());
                        TList.Add(OnOccurrence("ERROR").DontBlock());
                    }
                    break;
                default:
                    if (ErrorOnDownloaded)
                        TList.Add(OnOccurrence("ALREADYDOWNLOADED").DontBlock());
                    break;
            }
            await Task.WhenAll(TList).DontBlock();
            return string.Empty;
        }
        /// <summary>
        /// Returns null, after showing a dialog, when offline. Otherwise it returns the gateway's
        /// reply parsed from its name=value&amp;... form into a collection.
        /// </summary>
        internal static async Task<NameValueCollection> Purchase(Tuple<string, DateTime, string> CCData, IEnumerable<TriviaTopic> Topics) {
            if (!Methods.IsOnline) {
                WPFTools.Dialogues.CallDialog("Purchase could not be made because you are not online.", "You are not online!", DialogType.OK);
                return null;
            }

            string BaseUrl = "https://payflowpro.paypal.com";
            WebRequest Purchase = WebRequest.Create(BaseUrl);
            Purchase.Method = "POST";

            string PostData = "USER=PAYFLOW_USER" +
                              "&VENDOR=PAYFLOW_VENDOR" +
                              "&PARTNER=PayPal" +
                              "&PWD=PAYFLOW_PASSWORD" +
                              "&TRXTYPE=S" +
                              "&TENDER=C" +
                              "&ACCT=" + CCData.Item1 +
                              "&EXPDATE=" + CCData.Item2.ToString("MMyyyy").Remove(2, 2) +
                              "&CVV2=" + CCData.Item3 +
                              "&AMT=" + Topics.Sum(Topic => Topic.RoundPrice) +
                              LoggedInUser.PostData;

            byte[] Buffer = Encoding.UTF8.GetBytes(PostData);
            Purchase.ContentLength = Buffer.Length;
            using (Stream WriteToStream = await Purchase.GetRequestStreamAsync().DontBlock()) {
                WriteToStream.Write(Buffer, 0, Buffer.Length);
                WriteToStream.Close();
            }
            using (Stream ReadFromStream = ( await Purchase.GetResponseAsync().DontBlock() ).GetResponseStream())
            using (StreamReader SReader = new StreamReader(ReadFromStream))
                return HttpUtility.ParseQueryString(await SReader.ReadToEndAsync().DontBlock());
        }
        /// <summary>
        /// The start code is raised while each topic's Download runs synchronously; that task is
        /// awaited before the finished code is raised.
        /// </summary>
        internal static async Task DownloadPurchasedContent(IEnumerable<TriviaTopic> Topics) {
            List<Task> TList = new List<Task>();
            TList.Add(OnOccurrence("PURCHASEDOWNLOADING").DontBlock());
            Topics.ToList().ForEach(T => T.Download());
            await Task.WhenAll(TList).DontBlock();
            await OnOccurrence("PURCHASEDOWNLOADED").DontBlock();
        }
        /// <summary>
        /// Handlers run on a thread-pool thread with a null sender, so any UI work in them has to
        /// be marshalled back to the dispatcher.
        /// </summary>
        internal static async Task OnOccurrence( string S ) {
            if (_Occurrence != null)
                await Task.Run(() => _Occurrence.Invoke(null, S)).DontBlock();
        }
        public static async Task Log(string s) {
            // Creating the directory each time makes the first write of a run succeed even if the
            // Logs folder does not exist yet.
            CreateDirectory(GetDirectoryName(LogFile));
            using (StreamWriter SW = AppendText(LogFile))
                await SW.WriteLineAsync(s).DontBlock();
        }
        static string GetMostRecentTriviaDir() {
            FTP.FtpUrl = "ftp.trivia-sets.example/TriviaSets2";
            // Folder names are compared as strings in descending order, so the "most recent"
            // folder is the one that sorts last; First throws if the root has no entries.
            return FTP.DirectoryList("/").OrderByDescending(dir => dir).First();
        }
        /// <summary>
        /// Lazily yields every file whose name contains the level's enum name, then recurses one
        /// level down until it reaches 0. For a level whose value is 2, the files for levels 2, 1
        /// and 0 come out in that order.
        /// </summary>
        static IEnumerable<string> GetTriviaSet(string AppAbbreviation, SUBLEVEL SubscriptionLevel) {
            int IntLevel = (int)SubscriptionLevel;

            // GetMostRecentTriviaDir runs inside the interpolation and sets FtpUrl to the root
            // first; the assignment then replaces it with the app's own folder.
            FTP.FtpUrl = $"ftp.trivia-sets.example/TriviaSets2/{GetMostRecentTriviaDir()}/{AppAbbreviation}";

            foreach (string file in FTP.DirectoryList("/").Where(file => file.Contains(SubscriptionLevel.ToString())))
                yield return file;
            if (IntLevel != 0)
                foreach (string file in GetTriviaSet(AppAbbreviation, (SUBLEVEL)(IntLevel - 1)))
                    yield return file;
        }
        public static void RetrieveTriviaSet( SUBLEVEL SubscriberLevel ) {
            foreach (APPDIR appDir in Enum.GetValues( typeof( APPDIR ) ).Cast<APPDIR>().ToList()) {
                string X86AppDir = AppDirs[(int)appDir];
                string AppDir = AppDirs[(int)appDir + 4];
                // An app with neither install folder is skipped. When both exist, the x86 folder
                // wins.
                if (Directory.Exists( X86AppDir ) || Directory.Exists( AppDir )) {
                    if (Directory.Exists( X86AppDir ))
                        AppDir = X86AppDir;
                    foreach (string file in GetTriviaSet( appDir.ToString(), SubscriberLevel)) {
                        // Files with "Fastest Finger" in the name are fetched only when the
                        // GetFFFiles setting is on.
                        if (!file.Contains( "Fastest Finger" ) || Default.GetFFFiles) {
                            string SourceFilename = "/" + GetMostRecentTriviaDir() + "/" + appDir.ToString() + "/" + file;
                            // The GetMostRecentTriviaDir call on the line above, and the iterator,
                            // both move FtpUrl, so it is reset to the root just before the fetch
                            // to match the absolute source path.
                            FTP.FtpUrl = "ftp.trivia-sets.example/TriviaSets2";
                            FTP.GetFile( SourceFilename, AppDir, file );
                        }
                    }
                }
            }

            // The last AppDirs entry sits under Documents and pulls from the "TLP" folder on the
            // server.
            if (Directory.Exists( AppDirs.Last() )) {
                foreach (var file in GetTriviaSet("TLP", SubscriberLevel)) {
                    if (!file.Contains( "Fastest Finger" ) || Default.GetFFFiles) {
                        string SourceFilename = "/" + GetMostRecentTriviaDir() + "/TLP/" + file;
                        FTP.FtpUrl = "ftp.trivia-sets.example/TriviaSets2";
                        FTP.GetFile( SourceFilename, AppDirs.Last(), file );
                    }
                }
            }

            // Runs after every app folder has been handled; it also needs FTP access.
            RetrieveTriviaSourceFiles( SubscriberLevel );
        }
        public static void RetrieveTriviaSourceFiles( SUBLEVEL SubscriberLevel ) {
            string MostRecentDir = GetMostRecentTriviaDir();
            // Source files go to Documents\Trivia Retriever\<latest server folder>, so each new
            // server folder gets its own local copy.
            string LocalPath = Combine( System.Environment.GetFolderPath( Personal ), "Trivia Retriever", MostRecentDir);
            if (!Directory.Exists(LocalPath))
                CreateDirectory( LocalPath );
            FTP.FtpUrl = "ftp.trivia-sets.example/TriviaSets2";
            foreach (string File in GetTriviaSet("Source",SubscriberLevel))
                    FTP.GetFile( File, LocalPath, File );
        }
        static async Task CheckForContent() {
            TRTables.ReadTables();
            int CurrentPurchaseCount = TRTables.Instance.Topics.Rows.Count;
            // Only a rise in the topic count raises NEWCONTENT and updates the stored count; a
            // drop leaves the stored count as it is.
            if (CurrentPurchaseCount > TriviaRetriever.Properties.Settings.Default.PurchasableContentCount) {
                TriviaRetriever.Properties.Settings.Default.PurchasableContentCount = CurrentPurchaseCount;
                TriviaRetriever.Properties.Settings.Default.Save();
                await OnOccurrence("NEWCONTENT").DontBlock();
            }
        }
        /// <summary>
        /// Because this is async void, a caller cannot await it or catch a failed send. The dialog
        /// and the shutdown with exit code -1 run only after the mail task completes.
        /// </summary>
        internal async static void CatastrophicFailure() {
            MailMessage Email = new MailMessage()
            {
                Subject = "Trivia Retriever : Server(s) Are Down.",
                Body = "Trivia Retriever detected that either the FTP or the Database is down ( or both ).",
                From = new MailAddress( "support@vendor.example", "Trivia Retreiver" )
            };
            Email.To.Add(new MailAddress("admin@vendor.example", "Sample Admin"));
            Email.To.Add(new MailAddress("support@vendor.example", "Vendor Support"));
            await Coms.Email.Instance.SendMailAsync(Email);
            WPFTools.Dialogues.CallDialog("There was a problem communicating with our servers. Please run Trivia Retriever again later.", "Server Problem...", DialogType.OK);
            Application.Current.Shutdown(-1);
        }

        /// <summary>
        /// Clears static fields shared by all callers, so static members that use the timers,
        /// AppDirs or LogFile will not work after this runs.
        /// </summary>
        public void Dispose() {
            TRTables.Instance.Dispose();
            LoginTimer.Stop();
            DownloadTimer.Stop();
            ContentTimer.Stop();
            LoginTimer = null;
            DownloadTimer = null;
            _Occurrence = null;
            AppDirs = null;
            LogFile = null;
            _Instance = null;
        }
    }
}
