/*
 * Reads a PDF's outline (bookmarks) into a TOC tree. Parse opens the file and returns a bare root
 * with Depth -1 when there are no outlines. Otherwise it lists the page dictionaries in page
 * order, has GetNext add one child per outline item with its title, depth and zero-based page
 * index, and applies TOCReader.SetIndex to the root. GetNext needs objlist filled first, because
 * it matches each destination's page object against that list. Any exception makes Parse return a
 * fresh TOC.
 */
using System.Collections.Generic;
using iTextSharp.text.pdf;
using System.Text;
using System;

namespace PDFDiet.Source
{
    using PDFDiet.BookMaker;
    
    public class PDFTOCReader
    {
        private List<iTextSharp.text.pdf.PdfObject> objlist;

        public TOC Parse(string filename)
        {
            try
            {
                var root = new TOC();
                root.Depth = -1;

                PdfReader reader = new PdfReader(filename);
                PdfDictionary catalog = reader.Catalog;
                PdfDictionary outlines = catalog.GetAsDict(PdfName.Outlines);
                if (outlines == null)
                {
                    return root;
                }

                PdfDictionary first = outlines.GetAsDict(PdfName.First);
                if (first == null)
                {
                    return root;
                }


                //ヘッダ用のオブジェクトリストを取得する
                int numberOfPages = reader.NumberOfPages;
                // objlist index i holds page i+1, so the page numbers stored in the TOC are
                // zero-based.
                objlist = new List<PdfObject>();
                for (int pageNum = 1; pageNum < numberOfPages + 1; pageNum++)
                {
                    PdfObject obj = reader.GetPageN(pageNum);
                    objlist.Add(obj);
                }

                if (first != null)
                {
                    GetNext(root, 0, first);
                }

                TOCReader.SetIndex(root);
                return root;
            }
            catch (Exception)
            {
                // The fallback TOC keeps its default Depth instead of the -1 the root gets above.
                return new TOC();
            }
        }

        /// <summary>
        /// Walks the outline depth-first with an explicit stack instead of recursion; visited skips
        /// any outline dictionary reached a second time through its links.
        /// </summary>
        private void GetNext(TOC parent, int depth, PdfDictionary dic)
        {
            var visited = new HashSet<PdfDictionary>();
            var pending = new Stack<Tuple<TOC, int, PdfDictionary>>();
            pending.Push(Tuple.Create(parent, depth, dic));

            while (pending.Count > 0)
            {
                var item = pending.Pop();
                parent = item.Item1;
                depth = item.Item2;
                dic = item.Item3;

                if (!visited.Add(dic))
                {
                    continue;
                }

                // The page comes from the item's /Dest array or, if that is missing, from the /D
                // array of its /A action; ?. stops a missing /A from throwing.
                var arr = dic.GetAsArray(PdfName.Dest) ?? dic.GetAsDict(PdfName.A)?.GetAsArray(PdfName.D);
                // pbNum stays 0 when no destination element matches a known page, so such items
                // point to the first page; if several elements match, the last one wins.
                int pbNum = 0;
                if (arr != null)
                foreach (PdfObject o in arr.ArrayList)
                {
                    if (o is PrIndirectReference)
                    {
                        PrIndirectReference iref = o as PrIndirectReference;
                        if (iref != null)
                        {
                            PdfObject pdfObj = iref.Reader.GetPdfObject(iref.Number);
                            if (pdfObj != null)
                            {
                                for (int i = 0; i < objlist.Count; i++)
                                {
                                    PdfObject obj = objlist[i];
                                    if (obj != null && obj.Equals(pdfObj))
                                    {
                                        pbNum = i;
                                    }
                                }
                            }
                        }
                    }
                }

                // A missing /Title makes pdfstr null, and the exception that follows is caught by
                // Parse, which returns an empty TOC.
                PdfString pdfstr = (PdfString)dic.Get(PdfName.Title);
                var strlst = new List<byte>(pdfstr.GetBytes());
                var title = "";
                // A title starting with the UTF-16BE byte order mark FE FF is decoded as
                // big-endian UTF-16 after the mark is removed; any other title is decoded as
                // ASCII, which turns bytes above 0x7F into '?'.
                if (strlst.Count >= 2 && strlst[0] == 0XFE && strlst[1] == 0XFF)
                {
                    strlst.RemoveAt(0);
                    strlst.RemoveAt(0);
                    title = System.Text.Encoding.BigEndianUnicode.GetString(strlst.ToArray());
                }
                else
                {
                    title = System.Text.Encoding.ASCII.GetString(strlst.ToArray());
                }

                var child = new TOC() { Parent = parent, Page = pbNum, Depth = depth, Title = title };
                parent.Child.Add(child);

                PdfDictionary nextChild = dic.GetAsDict(PdfName.Next);
                if (nextChild != null)
                {
                    // Next is pushed before First, so each item's children are popped and handled
                    // before its next sibling, which keeps the children in outline order.
                    pending.Push(Tuple.Create(parent, depth, nextChild));
                }
                PdfDictionary firstChild = dic.GetAsDict(PdfName.First);
                if (firstChild != null)
                {
                    pending.Push(Tuple.Create(child, depth + 1, firstChild));
                }
            }

        }
    }
}
