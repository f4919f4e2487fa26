/*
 * Value holding a visible child count, a cell size and row and column counts, set only by the
 * constructor.
 */
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    internal struct LayoutData
    {
        /// <summary>
        /// this() zero-fills the struct first, so the private setters may run in the constructor.
        /// </summary>
        public LayoutData(int visibleChildCount, Size cellSize, int rows, int columns)
            : this()
        {
            VisibleChildCount = visibleChildCount;
            CellSize = cellSize;
            Rows = rows;
            Columns = columns;
        }

        public int VisibleChildCount { get; private set; }
        public Size CellSize { get; private set; }
        public int Rows { get; private set; }
        public int Columns { get; private set; }
    }
}
