/*
 * Generates random sets of grid cells inside a BoundsInt. CreatePaths scatters a requested number
 * of distinct cells, while CreatePaths1 walks from a start point in horizontal or vertical
 * segments that each end on a random column or row, collecting every cell stepped over by calling
 * GetPaths for each segment. Both log an error and return null for bounds one cell or less on an
 * axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using RendalioRes;

namespace Minevia
{
    public class MineviaMoney
    {
        /// <summary>
        /// 密度
        /// </summary>
        public static HashSet<Vector3Int> CreatePaths(Vector3Int startPoint, BoundsInt bounds, int deep, out HashSet<Vector3Int> points)
        {
            points = new HashSet<Vector3Int>();

            // The picks below include xMax and yMax, which gives (size.x+1)*(size.y+1) candidates,
            // so the retry loop can always fill any deep that passes this check.
            if((bounds.size.x <= 1 || bounds.size.y <= 1 || deep > bounds.size.x * bounds.size.y))
            {
                Debug.LogErrorFormat("Not support. bounds={0}", bounds);
                return null;
            }

            HashSet<Vector3Int> paths = new HashSet<Vector3Int>();
            int num = 0;
            // Duplicates are redrawn until deep distinct cells exist, so points and paths end up
            // holding identical cells. The loop body runs once before the test, so a deep of 0
            // still yields one cell.
            do
            {
                Vector3Int v = new Vector3Int();
                v.x = UnityEngine.Random.Range(bounds.xMin, bounds.xMax + 1);
                v.y = UnityEngine.Random.Range(bounds.yMin, bounds.yMax + 1);
                if (!points.Contains(v))
                {
                    points.Add(v);
                    paths.Add(v);
                    num++;
                }
            }
            while (num < deep);

            return paths;
        }

        /// <summary>
        /// 密度+不垂直
        /// </summary>
        public static HashSet<Vector3Int> CreatePaths1(Vector3Int startPoint, BoundsInt bounds, int deep, out List<Vector3Int> points)
        {
            points = new List<Vector3Int>();

            // Unlike CreatePaths, deep has no upper limit here, because segments may cross and
            // revisit cells and the HashSet drops repeats.
            if ((bounds.size.x <= 1 || bounds.size.y <= 1) )
            {
                Debug.LogErrorFormat("Not support. bounds={0}", bounds);
                return null;
            }

            HashSet<Vector3Int> paths = new HashSet<Vector3Int>();

            Vector3Int curPoint = startPoint;

            System.Random r = new System.Random((int)Time.realtimeSinceStartup);

            for (int i = 0; i < deep; ++i)
            {
                UnityEngine.Random.Range(0, 1);
                bool x = r.NextDouble() > 0.5;
                int length = 0;

                if (x)
                {
                    // The length reaches a random column in [xMin, xMax], and zero is redrawn so
                    // every segment moves at least one cell. Example: curPoint.x 2 and drawn
                    // column 0 give length -2.
                    do
                    {
                        length = UnityEngine.Random.Range(bounds.xMin, bounds.xMax + 1) - curPoint.x;
                    }
                    while (length == 0);
                }
                else
                {
                    do
                    {
                        length = UnityEngine.Random.Range(bounds.yMin, bounds.yMax + 1) - curPoint.y;
                    }
                    while (length == 0);
                }

                // Segment cells exclude curPoint, so startPoint appears in the result only if a
                // later segment crosses it.
                List<Vector3Int> segment = GetPaths(curPoint, x, length);
                for (int j = 0; j < segment.Count; ++j)
                {
                    paths.Add(segment[j]);
                }

                if (x) curPoint.x += length;
                else curPoint.y += length;

                points.Add(curPoint);
            }

            return paths;
        }

        /// <summary>
        /// Returns the cells from src, exclusive, to src+length, inclusive, along one axis.
        /// Example: src (2,3), x true and length -2 give (1,3) then (0,3).
        /// </summary>
        private static List<Vector3Int> GetPaths(Vector3Int src, bool x, int length)
        {
            List<Vector3Int> cells = new List<Vector3Int>();
            int dir = length > 0 ? 1 : -1;
            for (int i = 1; i <= Mathf.Abs(length); ++i)
            {
                Vector3Int cell = src;
                int offset = i * dir;
                if (x) cell.x += offset;
                else cell.y += offset;

                cells.Add(cell);
            }

            return cells;
        }
    }
}
