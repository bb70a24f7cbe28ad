/*
 * Holds a named settings profile whose converter parameters are stored in an XML file at Filename.
 * The parameters load on first access, and new defaults are created when loading returns null.
 * Save writes the current parameters back to that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using SybeVo.Data;


namespace PDFDietEasy.classes
{
    public class Profile
    {
        private PDFDiet.Parameter _Parameter;


        public string Title { get; set; }

        public string Filename { get; set; }

        public bool CanDelete { get; set; }

        public bool IsEnabled
        {
            get
            {
                // This is true once the Parameter getter has run, because that getter always
                // leaves _Parameter set.
                if (_Parameter != null) return true;
                return false;
            }
        }
                

        public PDFDiet.Parameter Parameter
        {
            get
            {
                if (_Parameter == null)
                {
                    _Parameter = LocalSettings.Load<PDFDiet.Parameter>(Filename);
                    if (null == _Parameter)
                    {
                        // 新規作成
                        _Parameter = new PDFDiet.Parameter();
                        // The default reader list comes from the shared profile manager, so
                        // App.ProfileManager must exist before the first access.
                        _Parameter.DocReaders = GetDocReaders();
                    }
                }
                return _Parameter;
            }
        }


        /// <summary>
        /// The shared device list; apart from the Parameter getter, so that the getter compiles
        /// where the WPF App type cannot be loaded (Mono).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<PDFDiet.DocReader> GetDocReaders()
        {
            return App.ProfileManager.DocReaders;
        }

        public Profile()
		{
			Title = "";
			Filename = "";
			CanDelete = true;
        }


        #region OverrideMethods

        public override string ToString()
        {
            return this.Title;
        }

        #endregion


        /// <summary>
        /// An exception is reported as false. A file that does not exist still returns true,
        /// because File.Delete does not throw in that case.
        /// </summary>
        public bool Delete()
        {
            try {
                File.Delete(this.Filename);
                return true;
            }
            catch (Exception) { }
            return false;
        }

        public bool Save()
        {
            // Reading Parameter here means that saving a profile which was never loaded first
            // loads it or creates defaults.
            return LocalSettings.Save<PDFDiet.Parameter>(Parameter, Filename);
        }

        public static string GetPath( string profilename)
        {
            // For example, the profile name Large gives settings-Large.xml in the startup folder.
            string filepath = Path.Combine(LocalSettings.GetStartupPath,
                    "settings-"+profilename+".xml"); 
            return filepath;
        }
    }
}
