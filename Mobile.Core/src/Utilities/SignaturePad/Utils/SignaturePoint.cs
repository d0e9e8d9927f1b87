/*
 * Holds a 2D point and rescales lists of points. GetScaledPoints measures the X and Y extent of a
 * list and multiplies every point by frame size over extent, returning new points.
 * GetSignaturePointsWithBoundaries appends container corner points to the given list, so an extent
 * measured afterwards spans at least the whole container.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Utilities.SignaturePad.Utils
{
    public class SignaturePoint
    {
        public SignaturePoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public static List<SignaturePoint> GetScaledPoints(float frameWidth, float frameHeight, List<SignaturePoint> points)
        {
            // Both helpers use Aggregate without a seed, so an empty list throws; extents are
            // truncated to int, so a span of 300.7 becomes 300.
            int signatureWidth = GetSignatureWidth(points);
            int signatureHeight = GetSignatureHeight(points);

            var scaleX = frameWidth / signatureWidth;
            var scaleY = frameHeight / signatureHeight;
            // Points are multiplied, not shifted by the minimum: with an extent of 0 to 300 and
            // frame width 150, scaleX is 0.5 and X=300 maps to 150.
            return points.ConvertAll(p => p.Scale(scaleX, scaleY));
        }

        private static int GetSignatureWidth(List<SignaturePoint> points)
        {
            SignaturePoint min = points.Aggregate((curMin, cur) => curMin == null || cur.X < curMin.X ? cur : curMin);
            SignaturePoint max = points.Aggregate((curMax, cur) => curMax == null || cur.X > curMax.X ? cur : curMax);
            return (int)(max.X - min.X);
        }

        private static int GetSignatureHeight(List<SignaturePoint> points)
        {
            SignaturePoint min = points.Aggregate((curMin, cur) => curMin == null || cur.Y < curMin.Y ? cur : curMin);
            SignaturePoint max = points.Aggregate((curMax, cur) => curMax == null || cur.Y > curMax.Y ? cur : curMax);
            return (int)(max.Y - min.Y);
        }

        private SignaturePoint Scale(double ScaleX, double ScaleY, int offsetX = 0, int offsetY = 0)
        {
            return new SignaturePoint((X + offsetX) * ScaleX, (Y + offsetY) * ScaleY);
        }

        /// <summary>
        /// Mutates and returns the same list instance; the added points reach the origin,
        /// (containerWidth, 0), (containerWidth, containerHeight) and (0, containerHeight).
        /// </summary>
        public static List<SignaturePoint> GetSignaturePointsWithBoundaries(List<SignaturePoint> points, double containerWidth, double containerHeight)
        {
            points.Add(new SignaturePoint(0, 0));
            points.Add(new SignaturePoint(containerWidth, 0));
            points.Add(new SignaturePoint(0, 0));
            points.Add(new SignaturePoint(containerWidth, containerHeight));
            points.Add(new SignaturePoint(0, 0));
            points.Add(new SignaturePoint(0, containerHeight));

            return points;
        }
    }
}
