/*
 * The profiles: one settings-<title>.xml file beside the program per profile (Profile.GetPath).
 * LoadProfiles reads them and makes sure the default profile exists as a file, since a worker
 * is handed a profile by its file name. The selected profile is the one whose title
 * PDFDietEasyParameter.Instance.SelectedProfileTitle holds, the default one otherwise.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;
using PDFDiet;
using SybeVo.Data;

namespace PDFDietEasy.classes
{
    public class ProfileManager
    {
        private const string FilePrefix = "settings-";
        private const string FileSuffix = ".xml";

        /// <summary>
        /// The device list, handed to profiles made with default parameters.
        /// </summary>
        public List<DocReader> DocReaders { get; set; }

        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// The loaded profiles, the default one first.
        /// </summary>
        public ObservableCollection<Profile> Profiles { get; private set; }

        /// <summary>
        /// Title of the profile that always exists and cannot be deleted.
        /// </summary>
        public static string DefaultProfileTitle
        {
            get { return PDFDietEasy.Properties.Resources.DefaultProfileTitle; }
        }

        public ProfileManager()
        {
            DocReaders = new List<DocReader>();
            Profiles = new ObservableCollection<Profile>();
        }

        /// <summary>
        /// The selected profile, or the default one when no profile has the selected title.
        /// </summary>
        public Profile GetSelectedProfile
        {
            get
            {
                string title = PDFDietEasyParameter.Instance.SelectedProfileTitle;
                foreach (Profile p in Profiles)
                {
                    if (p.Title == title) return p;
                }
                foreach (Profile p in Profiles)
                {
                    if (p.Title == DefaultProfileTitle) return p;
                }
                return Profiles.Count > 0 ? Profiles[0] : null;
            }
        }

        /// <summary>
        /// Reads the settings-*.xml files of the startup folder into Profiles; the default
        /// profile is saved with default parameters when its file is missing.
        /// </summary>
        public void LoadProfiles()
        {
            Profiles.Clear();

            Profile defaultProfile = new Profile
            {
                Title = DefaultProfileTitle,
                Filename = Profile.GetPath(DefaultProfileTitle),
                CanDelete = false
            };
            if (!File.Exists(defaultProfile.Filename))
            {
                // Saved as plain default parameters rather than through Profile.Save, whose
                // new-profile branch reads the device list from App.ProfileManager.
                LocalSettings.Save<Parameter>(new Parameter(), defaultProfile.Filename);
            }
            Profiles.Add(defaultProfile);

            string[] files = Directory.GetFiles(LocalSettings.GetStartupPath, FilePrefix + "*" + FileSuffix);
            System.Array.Sort(files);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string title = name.Substring(FilePrefix.Length, name.Length - FilePrefix.Length - FileSuffix.Length);
                if (title == DefaultProfileTitle || title.Length == 0) continue;

                Profiles.Add(new Profile
                {
                    Title = title,
                    Filename = Profile.GetPath(title),
                    CanDelete = true
                });
            }
        }
    }
}
