/*
 * Holds the split direction and page order of a page split.
 */
using PDFDiet.Filter;

namespace PDFDietEasy.classes
{
    public class PageSplitSetting
    {
        public SplitDirection Direction { get; set; }
        public SplitPageOrder PageOrder { get; set; }
    }
}
