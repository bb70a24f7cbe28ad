/*
 * Picks an input source by extension, compared in lower case: ".zip" gives ZipSource, ".pdf" and
 * any other extension give PDFSource, and no extension gives FolderSource. The path is then stored
 * in Source.
 */
using System;
using System.IO;

namespace PDFDiet.Source
{
    public class SourceFactory
    {
        public static ISource GetSource(string filename)
        {
            ISource returnSource = null;

            // A folder whose name contains a dot counts as having an extension, so it gets
            // PDFSource rather than FolderSource.
            if (Path.HasExtension(filename))
            {
                if (Path.GetExtension(filename).ToLower().Equals(".pdf"))
                {
                    returnSource = new PDFSource();
                }
                else if (Path.GetExtension(filename).ToLower().Equals(".zip"))
                {
                    returnSource = new ZipSource();
                }
                else
                {
                    // 現状は引数のフォーマットを無視して強制で入力する
                    returnSource = new PDFSource();
                }
            }
            else
            {
                returnSource = new FolderSource();
            }

            returnSource.Source = filename;

            return returnSource;
        }
    }
}
