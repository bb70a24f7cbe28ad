// Stand-in for ZBar (zbar-sharp): the ImageScanner, Symbol, SymbolType and Config members this suite calls,
// decoding EAN-13 barcodes through ZXing.Net.
using System;
using System.Collections.Generic;
using System.Drawing;
using ZXing;

namespace ZBar
{
    /// <summary>Symbol types, numbered as ZBar numbers them.</summary>
    public enum SymbolType
    {
        None = 0,
        ISBN10 = 10,
        EAN13 = 13,
        ISBN13 = 14
    }

    /// <summary>Configuration settings.</summary>
    public enum Config
    {
        Enable = 0
    }

    /// <summary>A decoded barcode.</summary>
    public class Symbol
    {
        public SymbolType Type { get; internal set; }
        public string Data { get; internal set; }

        public override string ToString()
        {
            return Type + ":" + Data;
        }
    }

    /// <summary>Scans images for barcodes.</summary>
    public class ImageScanner : IDisposable
    {
        private readonly HashSet<SymbolType> enabled = new HashSet<SymbolType>();
        private BarcodeReader reader;

        public ImageScanner()
        {
            reader = new BarcodeReader();
            reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.EAN_13 };
            reader.Options.TryHarder = true;
        }

        /// <summary>Whether results are cached between scans; every scan here stands alone.</summary>
        public bool Cache { get; set; }

        public void SetConfiguration(SymbolType symbol, Config config, int value)
        {
            if (config == Config.Enable)
            {
                if (value != 0)
                {
                    enabled.Add(symbol);
                }
                else
                {
                    enabled.Remove(symbol);
                }
            }
        }

        /// <summary>Decodes the EAN-13 barcodes of the image; those of the ISBN prefixes 978 and 979 are ISBN13 symbols when ISBN13 is enabled.</summary>
        public List<Symbol> Scan(Bitmap image)
        {
            if (reader == null)
            {
                throw new ObjectDisposedException("ImageScanner");
            }
            List<Symbol> symbols = new List<Symbol>();
            Result[] results = reader.DecodeMultiple(image);
            if (results == null)
            {
                return symbols;
            }
            foreach (Result r in results)
            {
                SymbolType type = SymbolType.EAN13;
                if (enabled.Contains(SymbolType.ISBN13) && (r.Text.StartsWith("978") || r.Text.StartsWith("979")))
                {
                    type = SymbolType.ISBN13;
                }
                symbols.Add(new Symbol() { Type = type, Data = r.Text });
            }
            return symbols;
        }

        public void Dispose()
        {
            reader = null;
        }
    }
}
