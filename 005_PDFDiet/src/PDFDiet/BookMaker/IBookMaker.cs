/*
 * Contract for the output builders. The caller fills in the book metadata, Param, FolderPath and
 * OutputPath, then calls Convert with the table of contents, and Start, Progress and Finished
 * report the run.
 */
using System;
using System.Drawing.Imaging;
using PDFDiet.Sink;

namespace PDFDiet.BookMaker
{
	/// <summary>
	/// 製本を行うインタフェース
	/// </summary>
	public interface IBookMaker
	{

		/// <summary>
		/// 製本に必要な情報の取得と代入のプロパティ
		/// </summary>
		string Author { get; set; }
		/// <summary>
		/// The summary above names only the first property; Keywords, Subject and Title are the
		/// other metadata strings.
		/// </summary>
		string Keywords { get; set; }
		string Subject { get; set; }
		string Title { get; set; }

		/// <summary>
		/// パラメータの取得と代入のプロパティ
		/// </summary>
		Parameter Param { get; set; }

		/// <summary>
		/// 一時ファルダパスの取得と代入のプロパティ
		/// </summary>
		string FolderPath { get; set; }

		/// <summary>
		/// 出力ファイル名の取得と代入のプロパティ
		/// </summary>
		string OutputPath { get; set; }

		/// <summary>
		/// 製本を始めるイベント
		/// </summary>
		event System.EventHandler Start;

		/// <summary>
		/// 製本が進んだ時のイベント
		/// </summary>
		event ProgressEventHandler Progress;

		/// <summary>
		/// 製本が終わったときのイベント
		/// </summary>
		event System.EventHandler Finished;

		/// <summary>
		/// 製本メソッド
		/// </summary>
		/// <param name="toc">目次情報</param>
		void Convert(TOC toc);
	}
}
