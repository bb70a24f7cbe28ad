using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;


// アセンブリに関する全般的な情報は以下の属性セットを通して制御されます。
// アセンブリに関連付けられている情報を変更するには、
// これらの属性値を変更してください。
[assembly: AssemblyTitle("ぺーじ簡単ダイエット")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("NorveVik")]
[assembly: AssemblyProduct("ぺーじ簡単ダイエット")]
[assembly: AssemblyCopyright("Copyright © NorveVik 2009")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// ComVisible を false に設定すると、このアセンブリ内の型は COM コンポーネントから 
//表示されません。COM コンポーネントから 
// この中の型にアクセスする場合は、その型の ComVisible 属性を true に設定してください。
[assembly: ComVisible(false)]

//このプロジェクトが COM に公開される場合、次の GUID がタイプ ライブラリの ID になります。
[assembly: Guid("a930a815-07e8-4914-b380-7f297283b0b7")]

// アセンブリのバージョン情報は以下の 4 つの値で構成されています:
//
//      メジャー バージョン
//      マイナー バージョン 
//      ビルド番号
//      Revision
//
[assembly: AssemblyVersion("2013.10.5.1")]
[assembly: AssemblyFileVersion("2013.10.5.1")]
