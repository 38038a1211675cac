/*
 * Stores only the cells that have been set, mapping each cell's key width*row+col to a slot in a
 * list of values kept in insertion order. Removing a cell clears its slot to default(T) but never
 * shrinks the list, so enumeration, GetValueList, GetAny and IsEmpty still see removed slots.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Belvevik.Kotr.Utility
{
    [Serializable]
    public class SparseSquareMatrix<T> : IEnumerable
    {
        #region Constructors/Initialization/Cleanup

        public SparseSquareMatrix(int width)
        {
            _width = width;
            _rows = new Dictionary<int, int>();
            _values = new List<T>();
        }

        #endregion

        #region Private Methods

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Keys collide when col is not below width: with width 4, cells (0,5) and (1,1) both use
        /// key 5 and share one value.
        /// </summary>
        public T this[int row, int col]
        {
            get
            {
                int rowIndex;
                if (_rows.TryGetValue((_width*row + col), out rowIndex))
                {
                    return _values[rowIndex];
                }
                // Unset or removed cells read as default(T).
                return default(T);
            }
            set
            {
                int rowIndex;
                if (_rows.TryGetValue((_width*row + col), out rowIndex))
                {
                    _values[rowIndex] = value;
                }
                else
                {
                    // A new key, including one that was removed earlier, gets a fresh slot at the
                    // end of the list.
                    rowIndex = _values.Count;
                    _values.Add(value);
                    _rows[_width*row + col] = rowIndex;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Here x and y take the roles of row and col. Returns the removed value, or default(T)
        /// when the cell was not set.
        /// </summary>
        public T Remove(int x, int y)
        {
            int valueIndex;
            int key = (_width*x + y);

            if (_rows.TryGetValue(key, out valueIndex) && _rows.ContainsKey(key))
            {
                T removedValue = _values[valueIndex];
                _rows.Remove(key);
                _values[valueIndex] = default(T);
                return removedValue;
            }

            return default(T);
        }

        public void Clear()
        {
            _values.Clear();
            _rows.Clear();
        }

        public bool IsEmpty()
        {
            return _values.Count == 0;
        }

       
        /// <summary>
        /// Provides the list of objects in this matrix.
        /// </summary>
        public List<T> GetValueList()
        {
            // The live list is returned, so a caller's changes affect the matrix.
            return _values;
        }

        public T GetAny()
        {
            if (_values.Count > 0)
            {
                return _values[0];
            }

            return default(T);
        }

        #endregion

        #region Backing Fields

        protected Dictionary<int, int> _rows;
        protected List<T> _values;
        private int _width;

        #endregion
    }
}
