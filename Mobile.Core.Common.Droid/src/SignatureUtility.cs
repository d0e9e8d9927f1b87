/*
 * Turns sampled signature points into line segments for line-based consumers, with empty points
 * marking pen-up breaks. Points are first reduced by a factor of 10 and truncated to integers by
 * ScalePoints, and the Line type holds each segment's two endpoints and compares them by value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Mobile.Core.Common.Droid
{
    public static class SignatureUtility
    {
        /// <summary>
        ///   This is for backwards compatability with iOS and SigTouch
        ///   which both have line-based drawing, so we can only send them
        ///   each individual point in a drawing, which means we don't have
        ///   any concept of pen up/pen down intra-drawing.
        /// 
        ///   Android draws with a path and can handle things like 
        /// </summary>
        public static Line[] ConvertPointsToLines(PointF[] points)
        {
            // Fails before scaling, since ScalePoints would fail on null input.
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            // Scaling truncates toward zero, so any point with both coordinates under 10, such as
            // (5, 7), becomes (0, 0) and is then treated as a break like an empty point.
            points = ScalePoints(points, 10);

            var convertedLines = new List<Line>();
            var previousPointEmpty = false;
            for (int i = 0; i < points.Length; i++)
            {
                var pt = points[i];

                if (!pt.IsEmpty)
                {
                    // A point following a non-empty point ends the previous segment here. Scaled
                    // input (10,20), (15,25), empty, (30,30) yields (10,20)-(15,25),
                    // (15,25)-(15,25) and (30,30)-(30,30); the point after the gap starts fresh
                    // without closing the previous segment.
                    if (convertedLines.Count > 0 && !previousPointEmpty)
                    {
                        convertedLines.ElementAt(convertedLines.Count - 1).mx = (int)pt.X;
                        convertedLines.ElementAt(convertedLines.Count - 1).my = (int)pt.Y;
                    }

                    // Each point starts a zero-length segment that the next point may extend.
                    convertedLines.Add(new Line
                    {
                        lx = (int)pt.X,
                        ly = (int)pt.Y,
                        mx = (int)pt.X,
                        my = (int)pt.Y
                    });
                }

                previousPointEmpty = pt.IsEmpty;
            }

            return convertedLines.ToArray();
        }

        /// <summary>
        /// Each coordinate is divided and truncated, e.g. 157.9 / 10 becomes 15 and -15 / 10
        /// becomes -1.
        /// </summary>
        public static PointF[] ScalePoints(this PointF[] points, double scale = 10)
        {
            return points.Select(p => new PointF
            {
                X = (int)(p.X / scale),
                Y = (int)(p.Y / scale)
            })
            .ToArray();
        }
    }

    public class Line
    {
        public int lx { get; set; }
        public int ly { get; set; }
        public int mx { get; set; }
        public int my { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var item = obj as Line;
            if (item == null)
            {
                return false;
            }

            // Two lines are equal when all four endpoint coordinates match.
            return lx == item.lx && ly == item.ly && mx == item.mx && my == item.my;
        }

        public bool Equals(Line item)
        {
            if (item == null)
            {
                return false;
            }

            return lx == item.lx && ly == item.ly && mx == item.mx && my == item.my;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
