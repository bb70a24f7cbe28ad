namespace PDF2Image
{
    /// <summary>
    /// 画像抽出の方法: Automatic は PDF の画像オブジェクトを調べて Ghostscript か iTextSharp を選ぶ。
    /// </summary>
    public enum Mode
    {
        Automatic,
        Ghostscript,
        iTextSharp
    }
}
