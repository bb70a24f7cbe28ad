/*
 * Checks the front-end job classes, the profile manager and the update check against the real
 * worker programs in the test's bin folder. RunToEnd hooks PropertyChanged before starting a job,
 * launches it with the bin folder as current directory, restores the old directory and then blocks
 * until the chosen property changes. The profile test writes settings files beside the test host
 * and deletes in finally only the ones it created. The update test writes version.txt into a
 * temporary folder that a local DownloadSite service serves while it acts as the default web
 * proxy.
 */
using System;
using System.IO;
using System.Threading;
using PDFDietEasy.classes;
using SybeVo.Data;
using Xunit;

namespace PDFDiet.Tests
{
    /// <summary>PDFDietEasy's queue jobs, running the real worker exes beside them.</summary>
    public class FrontEndTests
    {
        /// <summary>
        /// Points at the settings-default.xml in the bin folder, so every compress job here uses
        /// the shipped settings.
        /// </summary>
        private static Profile DefaultProfile()
        {
            return new Profile { Title = "default", Filename = Path.Combine(TestBook.BinFolder, "settings-default.xml") };
        }

        /// <summary>Starts the job and waits for its last property change: a job ends by clearing Enabled, the line that ends it may set one more.</summary>
        private static T RunToEnd<T>(T job, string lastProperty = "Enabled") where T : BaseProcess
        {
            // Signalled once, from the job's PropertyChanged handler; it stays set, so a change
            // that comes before WaitOne is not lost.
            var ended = new ManualResetEvent(false);
            // For "Enabled" only a change that leaves Enabled false counts, since a job also
            // raises it when it turns on. Any other name counts on its first change, for example
            // "OutputPath" for a finished compress job.
            job.PropertyChanged += (s, e) => { if (e.PropertyName == lastProperty && !(lastProperty == "Enabled" && job.Enabled)) ended.Set(); };
            // The workers are started by their bare names, as they sit beside PDFDietEasy.exe; Mono
            // finds such a name in the current folder when the file may be executed.
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(TestBook.BinFolder, "PDFDietProcess.exe") + "\" \"" + Path.Combine(TestBook.BinFolder, "PDF2ClearTextProcess.exe") + "\"").WaitForExit();
            // Saved so that only the launch runs in the bin folder, where the bare worker names
            // are found.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TestBook.BinFolder;
            try
            {
                job.Start();
            }
            finally
            {
                // Restored in finally, so a throwing Start does not leave the test host in the bin
                // folder. The wait below runs after this.
                Environment.CurrentDirectory = cwd;
            }
            // WaitOne returns false after three minutes, so a job that never ends fails the test
            // instead of hanging it.
            Assert.True(ended.WaitOne(TimeSpan.FromMinutes(3)));
            return job;
        }

        [Fact]
        public void CompressProcessCompletesWithWorkersOutputPath()
        {
            using (var book = new TestBook())
            {
                // Output is named after the source folder: book folder/story gives book
                // folder/story-converted.pdf. The page and finished counts must both match the
                // three generated pages.
                var job = RunToEnd(new CompressProcess { SourcePath = book.ImageFolder("story", 3), Profile = DefaultProfile() }, "OutputPath");

                Assert.Equal(ConvertStatus.FileCompleted, job.Status);
                Assert.Equal(book.Path("story-converted.pdf"), job.OutputPath);
                Assert.Equal(3, job.MaxPages);
                Assert.Equal(3, job.FinishedCount);
                Assert.True(File.Exists(job.OutputPath));
            }
        }

        [Fact]
        public void CompressProcessOnMissingFileEndsInErrorWithWorkersMessage()
        {
            // Waits on ErrorMessage, which is the last property set on failure. The text must
            // equal the worker's own resource string, so the job passes the message through
            // unchanged.
            var job = RunToEnd(new CompressProcess { SourcePath = "/nonexistent/book.pdf", Profile = DefaultProfile() }, "ErrorMessage");

            Assert.Equal(ConvertStatus.Error, job.Status);
            Assert.Equal(PDFDietProcess.Properties.Resources.InvalidCommandLineSource, job.ErrorMessage);
        }

        [Fact]
        public void PDF2ClearTextProcessReachesCompleteStatus()
        {
            using (var book = new TestBook())
            {
                // The OCR job ends by clearing Enabled, and its result is written beside the
                // source: scan.pdf gives scan-ocr.pdf.
                var job = RunToEnd(new PDFDietEasy.classes.PDF2ClearTextProcess { SourcePath = book.Pdf("scan", 1) });

                Assert.Equal(ConvertStatus.CompleteProcessEnd, job.Status);
                Assert.True(File.Exists(book.Path("scan-ocr.pdf")));
            }
        }

        [Fact]
        public void ProfileManagerLoadsSavedProfilesAndSelectsTheNamedOne()
        {
            // Profiles live beside the program, which for the test host is its own folder.
            string defaultFile = Profile.GetPath(ProfileManager.DefaultProfileTitle);
            string largeFile = Profile.GetPath("Large");
            // Remembers whether a default profile already existed, so finally deletes it only if
            // this test made it.
            bool hadDefault = File.Exists(defaultFile);
            try
            {
                if (!hadDefault) File.Copy(Path.Combine(TestBook.BinFolder, "settings-default.xml"), defaultFile);
                // Overwrite is on, so a Large file left by an earlier run does not make Copy
                // throw.
                File.Copy(defaultFile, largeFile, true);
                var large = new Profile { Title = "Large", Filename = largeFile };
                // A value the default profile does not have, so the loaded Large profile can be
                // told apart from it.
                large.Parameter.DocReaderName = "iPad";
                Assert.True(large.Save());

                var manager = new ProfileManager();
                manager.LoadProfiles();
                // The selection lives in the shared parameter singleton. GetSelectedProfile looks
                // it up on each read, so changing it after LoadProfiles still takes effect.
                PDFDietEasyParameter.Instance.SelectedProfileTitle = "Large";

                // The default profile must come first in the loaded list.
                Assert.Equal(ProfileManager.DefaultProfileTitle, manager.Profiles[0].Title);
                Assert.Equal("iPad", manager.GetSelectedProfile.Parameter.DocReaderName);
                // An unknown title falls back to the default profile instead of giving null.
                PDFDietEasyParameter.Instance.SelectedProfileTitle = "nothing";
                Assert.Equal(ProfileManager.DefaultProfileTitle, manager.GetSelectedProfile.Title);
            }
            finally
            {
                File.Delete(largeFile);
                if (!hadDefault) File.Delete(defaultFile);
            }
        }

        [Fact]
        public void CheckVerupReportsANewVersionOnlyWhenTheSitesVersionDiffers()
        {
            // Service gets the site folder, quoted because it is a path, and points
            // WebRequest.DefaultWebProxy at its port until disposed.
            using (var site = new TestBook())
            using (new TestBook.Service("DownloadSite", "\"" + site.Folder + "\""))
            {
                // A version far above the assembly's must be reported as new.
                File.WriteAllText(site.Path("version.txt"), "2099.1.1.1");
                Assert.True(new CheckVerup { UseProxy = true }.Check());

                // The test assembly's own version is served here. Check must then return false and
                // leave Exception null, so "no update" is not mistaken for a failed request.
                File.WriteAllText(site.Path("version.txt"), typeof(CheckVerup).Assembly.GetName().Version.ToString());
                var same = new CheckVerup { UseProxy = true };
                Assert.False(same.Check());
                Assert.Null(same.Exception);
            }
        }
    }
}
