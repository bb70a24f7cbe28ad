/*
 * Fetches bibliographic data for an ISBN and finds an ISBN barcode in a document. Start queries an
 * SRU search endpoint, takes the last Dublin Core title, creator, subject and publisher elements,
 * and returns them as ISBNData. GetISBN scans a source's final pages with ZBar. Both methods
 * report any failure as an empty result instead of throwing, so callers test IsEmpty or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using PDFDiet.Source;
using System.Drawing;

namespace PDFDietLibrary.Misc
{
        /// <summary>
        /// Plain result holder; IsEmpty tests Title alone, and Start leaves Title empty on errors,
        /// on no match and when the title contains 〓.
        /// </summary>
        public class ISBNData
        {
            public string Title ="";
            public string SubTitle="";
            public string Subject="";
            public string Creator="";
            public string Publisher = "";
            public bool IsEmpty { get { return "".Equals(Title); } }

            public ISBNData()
            {
            }
        }
    /// <summary>
    /// ISBNデータをダウンロードするクラス
    /// </summary>
    public class ISBNDownloader
    {
        /// <summary>
        /// ISBNデータをダウンロードする
        /// </summary>
        /// <param name="isbn">ISBN</param>
        /// <returns></returns>
        public static ISBNData Start(string isbn)
        {
            try
            {
                string urlformat = @"http://iss.ndl.go.jp/api/sru?operation=searchRetrieve&query=isbn=%22{0}%22&recordPacking=xml";
                XNamespace dc = @"http://purl.org/dc/elements/1.1/";
                // DTDs in the response are ignored rather than processed, so a DOCTYPE does not
                // stop the load.
                XmlReaderSettings settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore };
                XElement xml;
                using (XmlReader reader = XmlReader.Create(string.Format(urlformat, isbn), settings))
                {
                    xml = XElement.Load(reader);
                }
                IEnumerable<XElement> titles = from r in xml.Descendants(dc + "title") select r;
                IEnumerable<XElement> creators = from r in xml.Descendants(dc + "creator") select r;
                IEnumerable< XElement> subjects = from r in xml.Descendants(dc + "subject") select r;
                IEnumerable<XElement> publishers = from r in xml.Descendants(dc + "publisher") select r;
                // 文字列加工
                string split = " : ";
                // Only the last matching element of each kind is used, and a missing element gives
                // an empty string.
                string title = titles.LastOrDefault()!=null?titles.LastOrDefault().Value:"";
                string subtitle = "";
                // Everything from the first " : " goes to the subtitle, and every separator is
                // then removed: "A : B" gives title A and subtitle B, while "A : B : C" gives A
                // and BC.
                if (title.Contains(split))
                {
                    subtitle = title.Substring(title.IndexOf(split));
                    title = title.Replace(subtitle, "");
                    subtitle = subtitle.Replace(split, "");

                }
                string creator = creators.LastOrDefault()!=null? creators.LastOrDefault().Value:"";
                string subject = subjects.LastOrDefault()!=null? subjects.LastOrDefault().Value:"";
                string publisher = publishers.LastOrDefault()!=null? publishers.LastOrDefault().Value:"";
                // A title containing 〓 blanks every field, so the result is treated as empty.
                if (title.Contains("〓"))
                {
                    title = "";
                    subtitle = "";
                    creator = "";
                    subject = "";
                    publisher = "";
                }
                
                //戻り値
                return new ISBNData(){Title = title,SubTitle=subtitle,Subject=subject,Creator=creator,Publisher=publisher};
            }
            catch
            {
                // Network, XML and parsing errors all yield an empty ISBNData.
                return new ISBNData();
            }
        }

        /// <summary>
        /// Image から ISBN を取得する
        /// </summary>
        /// <returns>ISBN</returns>
        public static string GetISBN(ISource source)
        {
            ZBar.ImageScanner scanner = new ZBar.ImageScanner();
            scanner.Cache = false;
            // The scanner is enabled for ISBN-13, and the results below are still filtered to
            // ISBN-13 and ISBN-10 symbols.
            scanner.SetConfiguration(ZBar.SymbolType.ISBN13, ZBar.Config.Enable, 1);
            
            try{
                //イメージ取得
                int pages = source.MaxPages;
                //3ページ未満はスキップ
                if (pages < 3) { return ""; }
                int count = 0;
                // Scans backwards from the last page, and count is tested before it is
                // incremented, so at most five pages are scanned, for example indices 9 down to 5
                // of a 10-page source; sources under 3 pages return "" without scanning.
                for (int i=pages-1; i>=0;i--)
                {

                    List<ZBar.Symbol> symbols = scanner.Scan(source.GetImage(i).Image);
                    IEnumerable<ZBar.Symbol> symbolList = from s in symbols where s.Type == ZBar.SymbolType.ISBN13 || s.Type == ZBar.SymbolType.ISBN10 select s;
                    //バーコードが見つかる
                    if (symbolList != null && symbolList.Count() > 0)
                    {
                        // The first matching symbol on the latest page that has one wins, and its
                        // decoded text is returned as is.
                        return symbolList.First().Data;
                    }
                    //末尾から数ページ分だけ調べる
                    if (count > 3)
                    {
                        break;
                    }
                    count++;
                }
                return "";

            }
            catch (Exception)
            {
                // Any failure, including a page that cannot be loaded, ends the search with "".
                return "";
            }
            finally
            {
                // The scanner is disposed on every exit path, including the early returns.
                scanner.Dispose();
            }
        }
    }
}
