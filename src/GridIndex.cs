/*
 * A cell's row and column inside a BrickShape's box, counted from 0.
 */
namespace Play.Scene.Impl.Battle
{
    public class GridIndex
    {
        public int rowIndex;
        public int columnIndex;

        public GridIndex(int rowIndex, int columnIndex)
        {
            this.rowIndex = rowIndex;
            this.columnIndex = columnIndex;
        }
    }
}
