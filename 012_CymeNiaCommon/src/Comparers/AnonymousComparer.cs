#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace CymeNia.Common.Comparers
{
    /// <summary>
    /// This class represents a parametrized anonymous comparer by a given object type.
    /// </summary>
    /// <typeparam name="T">The compared type</typeparam>
    public class AnonymousComparer<T> : IComparer<T>
    {
        #region Fields

        private readonly Func<T, T, int> _comparator;

        #endregion

        #region Constructors

        /// <summary>
        /// The delegate must follow IComparer ordering: negative when x sorts first, zero when
        /// equal, positive otherwise. It is called as given, so nulls reach it unchanged.
        /// </summary>
        public AnonymousComparer(Func<T, T, int> comparator)
        {
            _comparator = comparator;
        }

        #endregion

        #region Methods

        public int Compare(T x, T y)
        {
            return _comparator.Invoke(x, y);
        }

        #endregion
    }
}
