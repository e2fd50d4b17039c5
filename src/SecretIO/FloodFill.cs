/*
 * Flood-fills a grid of bools stored as array[y][x], turning every false cell 4-connected to the
 * start into true; true cells act as walls. Fill checks the start cell. _Fill walks up and left to
 * a corner of the open area, and FillCore sweeps rows downward, filling each run of false cells.
 * Wherever a run opens into unvisited cells above or below the previous row's span, _Fill or
 * FillCore is called recursively.
 */
using UnityEngine;

namespace SecretIO
{
    public class FloodFill : MonoBehaviour
    {

        /// <summary>
        /// Width comes from row 0, so all rows must be that length.
        /// </summary>
        public static void Fill(bool[][] array, int x, int y)
        {
            if (array[y][x]) return;
            _Fill(array, x, y, array[0].Length, array.Length);
        }

        /// <summary>
        /// Moves up, then left, until neither is possible: from (5, 5), with column 5 open up to
        /// row 2 and row 2 open left to column 1, it reaches (1, 2), and keeps going if (1, 1) is
        /// open.
        /// </summary>
        static void _Fill(bool[][] array, int x, int y, int width, int height)
        {

            for (; ; )
            {
                int oldX = x, oldY = y;
                while (y != 0 && !array[y - 1][x]) y--;
                while (x != 0 && !array[y][x - 1]) x--;
                if (x == oldX && y == oldY) break;
            }
            FillCore(array, x, y, width, height);
        }

        static void FillCore(bool[][] array, int x, int y, int width, int height)
        {
            // Length of the run filled in the row above, 0 for the first row; the current run is
            // compared with it to find openings.
            int lastRowLength = 0;
            do
            {
                int rowLength = 0, sx = x;
                // If the cell under the previous run's start is a wall, step right along that span
                // to the first open cell; if the whole span is walls, the area ends.
                if (lastRowLength != 0 && array[y][x])
                {
                    do
                    {
                        if (--lastRowLength == 0) return;
                    } while (array[y][++x]);
                    sx = x;
                }
                else
                {
                    // Otherwise extend left, filling as it goes and checking above each new cell,
                    // since the previous span never reached there. lastRowLength grows with it so
                    // the comparison below counts from the new left end.
                    while (x != 0 && !array[y][x - 1])
                    {
                        array[y][--x] = true;
                        if (y != 0 && !array[y - 1][x])
                        {
                            _Fill(array, x, y - 1, width, height);
                        }
                        rowLength++;
                        lastRowLength++;
                    }
                }
                while (sx < width && !array[y][sx])
                {
                    array[y][sx] = true;
                    rowLength++; sx++;
                }
                // This run stopped before the previous span did, so open cells under the rest of
                // that span are unconnected through this run and each is filled separately.
                if (rowLength < lastRowLength)
                {
                    for (int end = x + lastRowLength; ++sx < end;)
                    {
                        if (!array[y][sx]) FillCore(array, sx, y, width, height);
                    }
                }
                else if (rowLength > lastRowLength && y != 0)
                {
                    // This run reaches past the previous span, so cells above the extra part were
                    // never visited and any open one starts a new upward fill.
                    for (int ux = x + lastRowLength; ++ux < sx;)
                    {
                        if (!array[y - 1][ux]) _Fill(array, ux, y - 1, width, height);
                    }
                }
                // The sweep stops once a row fills nothing or the bottom row is done.
                lastRowLength = rowLength;
            }
            while (lastRowLength != 0 && ++y < height);
        }
    }

}
