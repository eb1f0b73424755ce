/*
 * Identifies one grid cell by row handle and column so it can serve as a key in hash-based
 * collections.
 */
using DevExpress.XtraGrid.Columns;

namespace BRISATIX.ECAD.DAL
{
    public class CustomGridCell
    {
        private int __rowHandle;
        private GridColumn __column;

        public CustomGridCell(int rowHandle, GridColumn column)
        {
            __rowHandle = rowHandle;
            __column = column;
        }

        public int RowHandle
        {
            get
            {
                return __rowHandle;
            }
            set
            {
                __rowHandle = value;
            }
        }

        public GridColumn Column
        {
            get
            {
                return __column;
            }
            set
            {
                __column = value;
            }
        }

        public override bool Equals(object obj)
        {
            var c = obj as CustomGridCell;
            // Two cells are equal when they hold the same column object and the same row handle.
            return c != null && (object)c.Column == (object)Column && c.RowHandle == RowHandle;
        }

        public override int GetHashCode()
        {
            // The hash is the row handle times the column's absolute index, so row 3 in column 4
            // gives 12. Equal cells always get equal hashes.
            return RowHandle * Column.AbsoluteIndex;
        }
    }
}
