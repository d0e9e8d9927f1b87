/*
 * Computes the distance in meters between two latitude/longitude points given in degrees, on the
 * WGS-84 ellipsoid, with Vincenty's iterative inverse method, and rounds it to two decimals. The
 * trigonometry uses local arctangent routines: Atan and Atan2 handle signs and quadrants, _atan
 * narrows the range, and _atanX evaluates a rational approximation. It returns 0 both for
 * coincident points and when the iteration does not settle.
 */
using System;

namespace Mobile.Core.Utilities
{
    public static class GeofenceUtils
    {
        public static double DistanceBetween(double lat1, double lon1, double lat2,  double lon2)
        {
            // Ellipsoid semi-major and semi-minor axes in meters, then flattening.
            var a = 6378137.0;
            var b = 6356752.314245;
            var f = 1 / 298.257223563;
           var L = ConvertToRadians(lon2 - lon1);
            // Reduced latitudes on the auxiliary sphere.
            var U1 = Atan((1 - f) * Math.Tan(ConvertToRadians(lat1)));
            var U2 = Atan((1 - f) * Math.Tan(ConvertToRadians(lat2)));
            var sinU1 = Math.Sin(U1);
            var cosU1 = Math.Cos(U1);
            var sinU2 = Math.Sin(U2);
            var cosU2 = Math.Cos(U2);

            var lambdaL = L;
            double sinLambda, cosLambda, sinSigma, cosSigma, sigma, sinAlpha, cosSqAlpha, cos2SigmaM, lambdaLprime;

            // Caps the iteration at 100 rounds.
            var iterbound = 100;

            do
            {
                sinLambda = Math.Sin(lambdaL);
                cosLambda = Math.Cos(lambdaL);
                sinSigma = Math.Sqrt((cosU2 * sinLambda) * (cosU2 * sinLambda) +
                                     (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda) * (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda));

                // Coincident points give a zero sine of the angular distance; returning here also
                // avoids dividing by it below.
                if (Math.Abs(sinSigma) < double.Epsilon)
                    return 0;

                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;

                sigma = Atan2(sinSigma, cosSigma);
                sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                cos2SigmaM = cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha;

                if (double.IsNaN(cos2SigmaM))
                    cos2SigmaM = 0; // equatorial line: cosSqAlpha=0 (§6)

                var C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));

                lambdaLprime = lambdaL;
                lambdaL = L + (1 - C) * f * sinAlpha *
                               (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));

                // Stops once lambda changes by 1e-12 rad or less; the negated form also stops on
                // NaN.
                if (!(Math.Abs(lambdaL - lambdaLprime) > 1e-12))
                    break;
            } while (--iterbound > 0);

            if (Math.Abs(iterbound) < double.Epsilon)
                return 0; // formula failed to converge

            // These series terms turn the converged angle into the ellipsoid length b·A·(sigma −
            // deltaSigma).
            var uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            var A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            var B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            var deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));

            return Round(b * A * (sigma - deltaSigma), 2);
        }

        public static double Round(double num, int numDecim)
        {
            // Scales, adds 0.5 and truncates through int: 123.456 with 2 gives 12345.6 + 0.5, then
            // 12346, then 123.46.
            long powerOfTen = 1;

            for (int i = 0; i < numDecim; i++)
                powerOfTen *= 10;

            return (int)(powerOfTen * num + 0.5) / (double)powerOfTen;
        }

        //Math.IEEE Atan2
        public static double Atan2(double Y, double X)
        {
            // X is zero: the angle points straight up or straight down, or is 0 at the origin.
            if (Math.Abs(X) < double.Epsilon)
            {
                if (Y > 0) return Math.PI / 2;
                if (Y < 0) return -Math.PI / 2;
                return 0;
            }
            // Left half-plane is reflected across the y axis, e.g. X −1, Y 1 gives π − π/4 = 3π/4.
            if (X < 0.0)
                if (Y >= 0.0)
                    return Math.PI - _atan(-Y / X);
                else
                    return -(Math.PI - _atan(Y / X));
            if (X > 0.0)
                if (Y > 0.0)
                    return _atan(Y / X);
                else
                    return -_atan(-Y / X);

            return 0.0;
        }

        //Math.IEEE Atan
        public static double Atan(double X)
        {
            // Uses odd symmetry so _atan only receives non-negative input.
            if (X > 0)
                return _atan(X);
            return -_atan(-X);
        }

        /// <summary>
        /// Range reduction keeps _atanX on small arguments: large X uses atan(X) = π/2 − atan(1/X),
        /// middle X uses π/4 + atan((X−1)/(X+1)).
        /// </summary>
        public static double _atan(double X)
        {
            if (X < 0.41421356237309503)
                return (_atanX(X));
            if (X > 2.414213562373095)
                return (Math.PI / 2 - _atanX(1.0 / X));
            return (Math.PI / 4 + _atanX((X - 1) / (X + 1)));
        }

        public static double _atanX(double X)
        {
            /* returns the arctangent in the domain -0.4142.. to + 0.4142 .. */
            double g = X * X;
            return (X * ((((16.15364129822302 * g + 268.42548195503974) * g + 1153.029351540485) * g + 1780.406316433197) * g + 896.7859740366387) / (((((g + 58.95697050844462) * g + 536.2653740312153) * g + 1666.7838148816338) * g + 2079.33497444541) * g + 896.7859740366387));
        }

        public static double ConvertToRadians(double angle)
        {
            // Degrees to radians, π/180 per degree.
            return (0.01745329251994329576923690768489 * angle);
        }

        public static double MetersToFeet(double meters, bool squared = false)
        {
            // Divides by the per-foot factor, or by its square when squared is set for areas.
            return meters / Math.Pow(0.30480061, squared ? 2 : 1);
        }
    }
}
