/*
 * Finds walks across the board by breadth-first search. Tiles are dequeued in the order they were
 * reached, so the first time the target comes out, its chain of previous tiles is a shortest walk.
 * The row and column parameters are the board's counts, not indices.
 */
using System.Collections.Generic;

namespace Play.Scene.Impl.Battle
{
    public static class PathUtil
    {
        private static int[] ROW_STEPS = { -1, 1, 0, 0 };
        private static int[] COLUMN_STEPS = { 0, 0, -1, 1 };

        /// <summary>
        /// The shortest walk from one tile to another, both included, by orthogonal steps that climb
        /// at most one level and drop any; null when there is none.
        /// </summary>
        public static List<int> Find(int[] grid, int row, int column, int from, int to)
        {
            int[] previous = new int[grid.Length];
            for (int i = 0; i < previous.Length; i++)
            {
                previous[i] = -1;
            }
            // previous doubles as the visited mark: −1 means unreached, and from points to itself
            // so the rebuilding loop stops there. When from equals to, the path is just that tile.
            previous[from] = from;
            Queue<int> queue = new Queue<int>();
            queue.Enqueue(from);
            while (queue.Count > 0)
            {
                int position = queue.Dequeue();
                if (position == to)
                {
                    List<int> path = new List<int> { to };
                    while (path[0] != from)
                    {
                        // Walks back from the target, inserting each predecessor at the front;
                        // from 12 to 14 on a flat 5-wide board this gives 12, 13, 14.
                        path.Insert(0, previous[path[0]]);
                    }
                    return path;
                }
                for (int i = 0; i < ROW_STEPS.Length; i++)
                {
                    int nextRow = position / column + ROW_STEPS[i];
                    int nextColumn = position % column + COLUMN_STEPS[i];
                    if (nextRow < 0 || nextRow >= row || nextColumn < 0 || nextColumn >= column)
                    {
                        continue;
                    }
                    int next = nextRow * column + nextColumn;
                    // Example: a tile of height 1 may step to a neighbour of height 2 but not 3,
                    // and may step down to a tile of any lower height.
                    if (previous[next] < 0 && grid[position] + 1 >= grid[next])
                    {
                        previous[next] = position;
                        queue.Enqueue(next);
                    }
                }
            }
            return null;
        }
    }
}
