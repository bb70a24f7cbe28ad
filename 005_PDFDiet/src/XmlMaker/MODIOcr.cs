using System;
using MODI;

namespace XmlMaker
{
    /// <summary>
    /// Microsoft OfficeDocument Imaging (MODI)のシングルトンクラス
    /// </summary>
    public class ModiOCREngine
    {
        public MODI.Document doc;

        private static ModiOCREngine instance = new ModiOCREngine();

        private ModiOCREngine()
        {
            this.doc = new MODI.Document();
        }

        public static ModiOCREngine Instance
        {
            get
            {
                return instance;
            }
        }
    }

    /// <summary>
    /// Microsoft OfficeDocument Imaging (MODI)のOCRエンジンクラス
    /// </summary>
    public class MODIOcr : OCRBaseClass
    {
        public override event OCRProgressEventHandler Progress;
        public override event FoundWordEventHandler FoundWord;
        public override event OCRProgressEventHandler Finished;

        public MODIOcr()
        {
            
        }

        private void doc_OnOCRProgress(int Progress, ref bool Cancel)
        {
            if (this.Progress != null)
            {
                 this.Progress(this, new OCRProgressEventArgs("", Progress));
            }
        }

        public void Close(){
            ModiOCREngine.Instance.doc.Close(false);
        }
    }
}
