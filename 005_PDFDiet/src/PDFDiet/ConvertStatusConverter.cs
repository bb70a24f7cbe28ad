/*
 * Translates between ConvertStatus values and their display strings, both taken from the
 * PDFDietLibrary resource table. ToStatus maps a string back to an enum value by testing each
 * resource text in turn. ToString maps an enum value to its resource text. ToStatusString chains
 * the two, so any incoming string is turned into one of the known texts.
 */
using System;
using PDFDietLibrary.Properties;

namespace PDFDiet
{
    /// <summary>
    /// 処理ステータス文字列変換
    /// </summary>
    public static class ConvertStatusConverter
    {
        /// <summary>
        /// 変換ステータスから状態を表す文字列にて変換する
        /// </summary>
        public static string ToStatusString(string status)
        {
            // Round trip through the enum: a text that matches a resource comes back as that same
            // resource text, while any unmatched text, such as an empty string, comes back as the
            // Status_None text.
            return ToString(ToStatus(status));
        }
        /// <summary>
        /// 状態文字列から変換ステータスに変換する
        /// </summary>
        public static ConvertStatus ToStatus(string status)
        {
            // Comparisons use string.Equals, which is ordinal and case-sensitive, and they run in
            // this order, so if two resource texts were identical the earlier line would win.
            if (status.Equals(Resources.Status_Analyzing)) return ConvertStatus.Analyzing;
            if (status.Equals(Resources.Status_Closing)) return ConvertStatus.Closing;
            if (status.Equals(Resources.Status_Compress)) return ConvertStatus.Compress;
            if (status.Equals(Resources.Status_Converting)) return ConvertStatus.Converting;
            if (status.Equals(Resources.Status_Error)) return ConvertStatus.Error;
            if (status.Equals(Resources.Status_Finished)) return ConvertStatus.Finished;
            if (status.Equals(Resources.Status_GetTOC)) return ConvertStatus.GetTOC;
            if (status.Equals(Resources.Status_Idle)) return ConvertStatus.Idle;
            if (status.Equals(Resources.Status_None)) return ConvertStatus.None;
            if (status.Equals(Resources.Status_Opened)) return ConvertStatus.Opened;
            if (status.Equals(Resources.Status_PageSplit)) return ConvertStatus.PageSplit;
            if (status.Equals(Resources.Status_Waiting)) return ConvertStatus.Waiting;
            if (status.Equals(Resources.Status_Stopped)) return ConvertStatus.Stopped;
            if (status.Equals(Resources.Status_ChainSettings)) return ConvertStatus.ChainSettings;

            // A text that matches none of the resources falls back to None rather than throwing.
            return ConvertStatus.None;
        }

        /// <summary>
        /// 変換ステータスから状態を表す文字列にて変換する
        /// </summary>
        public static string ToString(ConvertStatus status)
        {
            switch (status)
            {
                case ConvertStatus.Analyzing: return Resources.Status_Analyzing;
                case ConvertStatus.Closing: return Resources.Status_Closing;
                case ConvertStatus.Compress: return Resources.Status_Compress;
                case ConvertStatus.Converting: return Resources.Status_Converting;
                case ConvertStatus.Error: return Resources.Status_Error;
                case ConvertStatus.Finished: return Resources.Status_Finished;
                case ConvertStatus.GetTOC: return Resources.Status_GetTOC;
                case ConvertStatus.Idle: return Resources.Status_Idle;
                case ConvertStatus.None: return Resources.Status_None;
                case ConvertStatus.Opened: return Resources.Status_Opened;
                case ConvertStatus.PageSplit: return Resources.Status_PageSplit;
                case ConvertStatus.Waiting: return Resources.Status_Waiting;
                case ConvertStatus.Stopped: return Resources.Status_Stopped;
                case ConvertStatus.ChainSettings: return Resources.Status_ChainSettings;
                // Values outside the listed members, for example an integer cast to ConvertStatus,
                // also yield the None text.
                default: return Resources.Status_None;
            }
        }

    }
}
