/*
 * Holds the filter parameter objects for one numbered entry, together with Enable and Changed
 * flags. Get builds a new entry with default parameters for eight filters. CopyTo copies another
 * entry's flags and cloned parameters into this one, and GetParam finds one parameter object by
 * its exact type.
 */
using System;
using System.Collections.Generic;

namespace PDFDiet.Filter
{
    /// <summary>
    /// フィルタ編集用パラメータ
    /// </summary>
    public class Param
    {
        /// <summary>
        /// 番号
        /// </summary>
        public int Index;

        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool Enable;

        /// <summary>
        /// 変更されているかどうか
        /// </summary>
        public bool Changed;

        /// <summary>
        /// フィルタで使用するパラメータ
        /// </summary>
        public List<IFilterParam> FilterParams;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Param()
        {
            this.Index = 0;
            this.Changed = false;
            this.Enable = true;
            this.FilterParams = new List<IFilterParam>();
        }

        /// <summary>
        /// 指定したクラスからコピーを行う
        /// </summary>
        /// <param name="p"></param>
        public void CopyTo(Param p)
        {
            // Copies from p into this object: Enable, Changed and clones of p's parameters replace
            // this object's own. Index is kept, so an entry can take another's settings without
            // changing its number.
            this.Enable = p.Enable;
            this.Changed = p.Changed;
            // Cleared first, so the list is replaced rather than appended to, and the clones keep
            // later edits from reaching p.
            this.FilterParams.Clear();
            foreach (var fp in p.FilterParams)
            {
                this.FilterParams.Add((IFilterParam)fp.Clone());
            }
        }

        /// <summary>
        /// 指定した番号の新しいParamを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Param Get(int index)
        {
            // Each new entry gets its own fresh parameter objects in this fixed order, so entries
            // never share settings.
            return new Param()
            {
                Index = index,
                Enable = true,
                Changed = false,
                FilterParams = new List<IFilterParam>(new IFilterParam[]{
                    new RotateImageParam(),
                    new FastDietParam(),
                    new CompressFilterParam(),
                    new ScaleImageParam(),
                    new BinaryImageFilterParam(),
                    new ErodeFilterParam(),
                    new GammaCorrectionFilterParam(),
                    new UnsharpMaskFilterParam()
                })
            };
        }

        /// <summary>
        /// 指定したParam内の指定した型のパラメータを取得する
        /// 見つからなければnull
        /// </summary>
        /// <param name="param"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IFilterParam GetParam(Param param, Type type)
        {
            foreach (var fp in param.FilterParams)
            {
                // Requires exact type equality, so a subclass instance does not match, and the
                // first match wins; e.g. GetParam(Param.Get(0), typeof(ScaleImageParam)) returns
                // the fourth element.
                if (type.Equals(fp.GetType()))
                {
                    return fp;
                }
            }
            return null;
        }
    }
}
