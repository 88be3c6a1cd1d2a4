/*
 * Holds the board and announces changes to it: SetTarget, UpdateBrickShape and AddBricks each
 * change a value and then dispatch the matching BattleModelEvent. Reset clears the grid, centres
 * the character and picks a shape without dispatching anything, so its listeners are not told of a
 * new round by the model itself.
 */
using Common.Event;
using System.Collections.Generic;
using UnityEngine;

namespace Play.Scene.Impl.Battle
{
    /// <summary>
    /// The board: the height of each tile (position = row × Column + column), the character's tile
    /// and the shape that drops next.
    /// </summary>
    public class BattleModel : EventDispatcher
    {
        public BattleModel()
        {
            Grid = new int[Row * Column];
        }

        public int Row
        {
            get;
        } = 5;

        public int Column
        {
            get;
        } = 5;

        public int[] Grid
        {
            get;
            private set;
        }

        public int TargetPosition
        {
            get;
            private set;
        }

        public BrickShape Shape
        {
            get;
            set;
        }

        /// <summary>
        /// A new round: a flat board, the character on the centre tile and a random shape.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < Grid.Length; i++)
            {
                Grid[i] = 0;
            }
            // On the 5 × 5 board, Row / 2 and Column / 2 are both 2, giving tile 2 × 5 + 2 = 12,
            // the centre.
            TargetPosition = GetPosition(Row / 2, Column / 2);
            Shape = BrickShape.SHAPES[Random.Range(0, BrickShape.SHAPES.Length)];
        }

        /// <summary>
        /// Example: position 13 on a 5-wide board gives row 2, column 3.
        /// </summary>
        public void GetRowAndColumnIndex(int position, out int row, out int column)
        {
            row = position / Column;
            column = position % Column;
        }

        public int GetPosition(int row, int column)
        {
            return row * Column + column;
        }

        public void SetTarget(int position)
        {
            TargetPosition = position;
            Dispatch(BattleModelEvent.TargetPositionUpdate, null);
        }

        public void UpdateBrickShape()
        {
            Shape = BrickShape.SHAPES[Random.Range(0, BrickShape.SHAPES.Length)];
            Dispatch(BattleModelEvent.ShapeUpdate, null);
        }

        public void AddBricks(List<int> positions)
        {
            // Each entry raises its tile by one level, so a position listed twice rises by two. An
            // entry outside the grid throws after the earlier entries were already applied, and
            // then no AddBricks event is sent.
            for (int i = 0; i < positions.Count; i++)
            {
                Grid[positions[i]]++;
            }
            Dispatch(BattleModelEvent.AddBricks, new AddBricksData { positions = positions });
        }
    }
}
