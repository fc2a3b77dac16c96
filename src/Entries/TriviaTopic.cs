/*
 * Represents one purchasable trivia topic as a row of the Topics table, keyed only by ID, and
 * downloads its files over FTP. The text and price properties re-read their field from
 * TRTables.Instance.Topics on every access instead of caching it. Download lists each remote
 * folder through GetTriviaSet and then fetches its files: per-app sets go to whichever app folder
 * exists, TLP sets to the last AppDirs entry, and source files to a folder under Documents.
 * IsPurchased raises PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WPFTools;
using System.IO;
using System.Data;
using Coms;
using System.ComponentModel;

namespace TriviaRetriever.Entries
{
    public class TriviaTopic : INotifyPropertyChanged, IEquatable<TriviaTopic>
    {
        public static TriviaTopic Latest
        {
            // Picks the row with the highest TriviaID and wraps it in a new instance each time;
            // First throws if the table has no rows.
            get => new TriviaTopic(TRTables.Instance.Topics.AsEnumerable().OrderByDescending((Row) => Row.Field<int>("TriviaID")).First().Field<int>("TriviaID"));
        }

        public int                              ID                  { get; private set; }

        private bool                            _IsPurchased        = false;
        public bool                             IsPurchased
        {
            get => _IsPurchased;
            set
            {
                _IsPurchased = value;
                // The event name is the literal "IsPurchased", so renaming the property needs this
                // string changed too.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsPurchased"));
            }
        }

        /// <summary>
        /// Each getter looks up the row again; with no Topics table loaded it yields default, so
        /// null text or zero counts and price.
        /// </summary>
        public string                           Topic               => Get<string>("TriviaTopic");
        public string                           Description         => Get<string>("TopicDesc");
        public int                              RoundCount          => Get<int>("TopicRoundCount");
        public decimal                          RoundPrice          => Get<decimal>("TopicCost");

        public                                  TriviaTopic        (int ID)
        { 
            this.ID = ID;
        }

        public void Download()
        {
            // where to store it in the users "Documents" folder
            string to_local_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Trivia Retriever", Topic);
            // Created up front even when no app is installed, because the source files are always
            // saved here.
            Directory.CreateDirectory(to_local_path);

            foreach (var app in Enum.GetValues(typeof(APPDIR)).Cast<APPDIR>().ToList())
            {
                string    x86_app_dir           = TRCore.AppDirs[(int)app];
                // The alternate folder for each app sits four entries after its primary one in
                // TRCore.AppDirs, so the enum's integer value indexes both.
                string    app_dir               = TRCore.AppDirs[(int)app + 4];
                bool      x86_app_dir_exists    = Directory.Exists(x86_app_dir);
                bool      app_dir_exists        = Directory.Exists(app_dir);

                // Apps with neither folder are skipped; when both exist, the folder at the lower
                // AppDirs index wins.
                if (x86_app_dir_exists || app_dir_exists)
                {
                    if (x86_app_dir_exists)
                        app_dir = x86_app_dir;

                    foreach (string trivia_file in GetTriviaSet(Enum.GetName(typeof(APPDIR), app)))
                    {
                        // The enum member's name doubles as the remote subfolder, so renaming an
                        // APPDIR value changes the path requested.
                        string on_remote_path = $@"/{Topic}/{Enum.GetName(typeof(APPDIR), app)}/{trivia_file}";

                        // FtpUrl is set on the FTP class before each request rather than held per
                        // topic.
                        FTP.FtpUrl       = "ftp.setstore.example/TriviaSetsForPurchase";
                        FTP.GetFile(on_remote_path, app_dir, trivia_file);
                    }
                }
            }

            // TLP files are fetched only if the last AppDirs folder exists.
            if (Directory.Exists(TRCore.AppDirs.Last()))
                foreach (string trivia_file in GetTriviaSet("TLP"))
                {
                    string on_remote_path    = $@"/{Topic}/TLP/{trivia_file}";

                    FTP.FtpUrl               = "ftp.setstore.example/TriviaSetsForPurchase";
                    // TLP files go to the last AppDirs entry, when that folder exists.
                    FTP.GetFile(on_remote_path, TRCore.AppDirs.Last(), trivia_file);
                }

            // then now for source
            foreach (string trivia_file in GetTriviaSet("Source"))
            {
                string on_remote_path = $@"/{Topic}/Source/{trivia_file}";

                FTP.FtpUrl            = "ftp.setstore.example/TriviaSetsForPurchase";
                // Unlike the app files, source files land in the Documents subfolder named after
                // Topic.
                FTP.GetFile(on_remote_path, to_local_path, trivia_file);
            }
        }

        private IEnumerable<string>             GetTriviaSet        (string AppAbbreviation)
        {
            FTP.FtpUrl               = "ftp.setstore.example/TriviaSetsForPurchase";
            // Lists the remote folder /Topic/AppAbbreviation, for example /History/Source.
            var DirectoryList        = FTP.DirectoryList($"/{Topic}/{AppAbbreviation}");

            return DirectoryList.Where(IsPlainFileName);
        }

        /// <summary>
        /// Keeps only names usable as one file name: "notes.txt" passes, while "", ".", ".." and
        /// "sub/notes.txt" are dropped because '/' is an invalid file-name character.
        /// </summary>
        private static bool                     IsPlainFileName     (string name) =>
            !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        /// <summary>
        /// Reads fromField from the row whose TriviaID equals this ID.
        /// </summary>
        private T                               Get<T>              (string fromField) =>
            TRTables.Instance.Topics != null ? TRTables.Instance.Topics.Get<T, int>("TriviaID", ID, fromField) : default(T);
        /// <summary>
        /// Two instances with the same ID are equal even if created separately.
        /// </summary>
        public  bool                            Equals              (TriviaTopic other) => other != null && ID.Equals(other.ID);
        public  event PropertyChangedEventHandler PropertyChanged;
    }
}
