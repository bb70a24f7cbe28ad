/*
 * Maps a BookMakerType to a new sink of the matching kind, and gives each sink the same Parameter
 * object passed in; a type without its own case gets a PDFSink.
 */
using PDFDiet.BookMaker;

namespace PDFDiet.Sink
{
    /// <summary>
    /// ブック出力のSink（保存のみ）を作成するためのファクトリ
    /// </summary>
    public class SinkFactory
    {
        /// <summary>
        /// Sinkを取得する
        /// </summary>
        /// <param name="type">Sinkの種類</param>
        /// <param name="param">パラメータ</param>
        /// <returns></returns>
        public static ISink GetSink(BookMakerType type ,Parameter param)
        {
            switch (type)
            {
                case BookMakerType.Zip:
                    return new ZipSink() { Param = param };
                case BookMakerType.PDF:
                    return new PDFSink() { Param = param };
                case BookMakerType.ePub:
                    return new ePubSink() { Param = param };
                case BookMakerType.Mobi:
                    return new MobiSink() { Param = param };
                case BookMakerType.File:
                    return new FileSink() { Param = param };
                default:
                    break;
            }

            // Types that reach the default case fall out of the switch to this PDF sink instead of
            // raising an error.
            return new PDFSink() { Param = param };
        }
    }
}
