/*
 * Describes a reading device by name, screen size and device type, and can build one from a
 * tab-separated settings line. Parse returns null rather than throwing on any malformed line, so
 * callers have to check its result.
 */
using System;
using System.Drawing;

namespace PDFDiet
{
    /// <summary>
    /// 端末情報
    /// </summary>
    public class DocReader
    {
        /// <summary>
        /// 端末名
        /// 端末選択に利用
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 端末の画面サイズ
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// デバイス種別
        /// </summary>
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// 画面サイズの説明
        /// </summary>
        public string SizeDescription
        {
            get
            {
                // For example, a 600 x 800 screen reads "600 x 800".
                return Size.Width + " x " + Size.Height;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DocReader()
        {
            // DeviceType is left at its enum default, as it also is in the two-argument
            // constructor.
            Name = "";
            Size = new Size(600, 800);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">端末名</param>
        /// <param name="size">画面サイズ</param>
        public DocReader(string name, Size size)
        {
            Name = name;
            Size = size;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">端末名</param>
        /// <param name="size">画面サイズ</param>
        public DocReader(string name, Size size, DeviceType deviceType)
        {
            this.Name = name;
            this.Size = size;
            this.DeviceType = deviceType;
        }

        /// <summary>
        /// 設定行からの読み込み
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static DocReader Parse(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }

            // Expects exactly four fields in the order name, width, height, device type. An extra
            // or missing tab makes the result null.
            var words = line.Split('\t');
            if (words.Length != 4)
            {
                // エラー、4個で1組
                return null;
            }

            var x = 0;
            var y = 0;

            // Any integer is accepted for width and height, including zero and negatives.
            if (!int.TryParse(words[1], out x))
            {
                // エラー、xサイズに不正な数字
                return null;
            }

            if (!int.TryParse(words[2], out y))
            {
                // エラー、yサイズに不正な数字
                return null;
            }

            var dType = DeviceType.None;
            // Enum.TryParse here is case-sensitive and also accepts numeric text, even a number
            // that matches no defined member.
            if (!Enum.TryParse<DeviceType>(words[3], out dType))
            {
                // エラー、不正なデバイスタイプ
                return null;
            }

            DocReader reader = new DocReader
            {
                Name = words[0],
                Size = new Size(x, y),
                DeviceType = dType
            };

            return reader;
        }
    }
}
