/*
 * Holds the compress filter settings: the CompressType to apply, a margin color with a force flag,
 * and horizontal and vertical margins in pixels, defaulting to RemoveWhiteSpace, white and 15
 * pixels, enabled.
 */
using System;
using System.Windows;
using System.Drawing;

namespace PDFDiet.Filter
{
    public class CompressFilterParam : IFilterParam, ICloneable
    {
        public bool Enable
        {
            get;
            set;
        }
        public CompressType CompressType = CompressType.RemoveWhiteSpace;

        public Color MarginBackgroundColor = Color.White;
        public bool MarginBackgroundForce = false;

        public int MarginXPixel = 15;
        public int MarginYPixel = 15;


        public CompressFilterParam()
        {
            this.Enable = true;
        }

        public object Clone()
        {
            // Copies all six settings into a new instance; Color is a struct, so the copy shares
            // no state with the original.
            var r = new CompressFilterParam();
            r.Enable = this.Enable;
            r.MarginBackgroundColor = this.MarginBackgroundColor;
            r.MarginBackgroundForce = this.MarginBackgroundForce;
            r.MarginXPixel = this.MarginXPixel;
            r.MarginYPixel = this.MarginYPixel;
            r.CompressType = this.CompressType;

            return r;
        }
    }
}
