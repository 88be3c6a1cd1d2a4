/*
 * Describes the shapes that can drop: each lists the cells it fills within its row × column box,
 * and BattleModel picks one of SHAPES at random.
 */
namespace Play.Scene.Impl.Battle
{
    /// <summary>
    /// Bricks laid in a box of row × column cells; the focus cell is aimed at the character's tile.
    /// </summary>
    public class BrickShape
    {
        public static BrickShape[] SHAPES = new BrickShape[]
        {
            new BrickShape(1, 1, 0, new GridIndex(0, 0)),
            new BrickShape(1, 2, 0, new GridIndex(0, 0), new GridIndex(0, 1)),
            new BrickShape(2, 1, 0, new GridIndex(0, 0), new GridIndex(1, 0)),
            new BrickShape(1, 3, 1, new GridIndex(0, 0), new GridIndex(0, 1), new GridIndex(0, 2)),
            new BrickShape(3, 1, 1, new GridIndex(0, 0), new GridIndex(1, 0), new GridIndex(2, 0)),
            new BrickShape(2, 2, 1, new GridIndex(0, 0), new GridIndex(1, 0), new GridIndex(1, 1)),
            new BrickShape(2, 2, 0, new GridIndex(0, 0), new GridIndex(0, 1), new GridIndex(1, 0), new GridIndex(1, 1))
        };

        public int row;
        public int column;
        /// <summary>
        /// In SHAPES, every cell lies within 0 to row − 1 and 0 to column − 1 of its own box.
        /// </summary>
        public GridIndex[] indices;
        /// <summary>
        /// In SHAPES, every focus value (0 or 1) is a valid index into that shape's indices.
        /// </summary>
        public int focus;

        public BrickShape(int row, int column, int focus, params GridIndex[] indices)
        {
            this.row = row;
            this.column = column;
            this.focus = focus;
            this.indices = indices;
        }
    }
}
