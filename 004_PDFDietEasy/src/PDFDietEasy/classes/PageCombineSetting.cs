/*
 * Holds the direction and page order used when combining pages.
 */
using PDFDiet.Filter;

namespace PDFDietEasy.classes
{
    public class PageCombineSetting
    {
        public CombineDirection Direction { get; set; }
        public CombinePageOrder PageOrder { get; set; }
    }
}
