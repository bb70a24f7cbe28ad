/*
 * Carries page progress counts and display strings to a progress form handler. The two-number
 * constructor takes its title from the resources and leaves Text and Filename empty. The
 * four-argument constructor sets text and title from its arguments.
 */
using System;
using PDFDietLibrary.Properties;

namespace PDFDiet
{
   /// <summary>
    /// ProgressForm 用ハンドラ
   /// </summary>
   public class ProgressEventArgs : EventArgs
   {
       public int MaxPage;
       public int CurrentPage;
       public string Text;
       public string Title;
       public string Filename;
       public ProgressEventArgs(int currentPage, int maxPage)
       {
           this.CurrentPage = currentPage;
           this.MaxPage = maxPage;
           this.Text = "";
           this.Title = Resources.ProgressEventArgsTitle;
           this.Filename = "";
       }

       public ProgressEventArgs(int currentPage, int maxPage,string text,string title)
       {
           this.CurrentPage = currentPage;
           this.MaxPage = maxPage;
           this.Text = text;
           this.Title = title;
           this.Filename = "";
       }
   }
}
