/*
 * Holds one detected barcode and, from a list, picks the barcode whose bounding-box centre lies
 * nearest the centre of the camera view. The choice uses straight-line distance measured in
 * integer pixel coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Mobile.Core.Utilities.BarcodeScanning
{
	public class BarcodeResult
	{
		public BarcodeTypes BarcodeType { get; set; }
		public BarcodeFormats BarcodeFormat { get; set; }
		public string DisplayValue { get; set; }
		public string RawValue { get; set; }
		public byte[] RawData { get; set; }
		public Rectangle? BoundingBox { get; set; }

		public static BarcodeResult GetCentralBarcode(List<BarcodeResult> barcodes, int cameraViewWidth, int cameraViewHeight)
		{
			// A null or empty list, or a view size that is zero or negative, gives null.
			if (barcodes.IsEnumerableNullOrEmpty() || cameraViewWidth <= 0 || cameraViewHeight <= 0)
				 return null;

			var cameraViewCenterPoint = new Point(cameraViewWidth / 2, cameraViewHeight / 2);
			// Barcodes without a bounding box score double.MaxValue. If none has a box, the first
			// barcode is returned. On ties the earlier barcode is kept, because the comparison is
			// strict.
			var centralBarcode = barcodes.First();
			var shortestDistance = GetDistanceFromBarcodeCenterToPoint(centralBarcode, cameraViewCenterPoint);
			
			// Note: We start for loop at second element intentionally because we have centralBarcode variable to index 0
			for (int i = 1; i < barcodes.Count; i++)
			{
				var barcodeResult = barcodes[i];
				double calculatedDistance = GetDistanceFromBarcodeCenterToPoint(barcodeResult, cameraViewCenterPoint);

				if(calculatedDistance < shortestDistance)
				{
					centralBarcode = barcodeResult;
					shortestDistance = calculatedDistance;
				}
			}

			return centralBarcode;
		}

		static double GetDistanceFromBarcodeCenterToPoint(BarcodeResult barcode, Point point)
		{
			if (!barcode.BoundingBox.HasValue)
				return double.MaxValue;

			var barcodeBoundingBoxCenter = GetRectangleCenter(barcode.BoundingBox.Value);

			return GetDistanceBetweenPoints(barcodeBoundingBoxCenter, point);
		}

		static Point GetRectangleCenter(Rectangle rectangle)
		{
			// Uses integer division: a box 5 wide at Left 10 has centre X 12.
			return new Point(rectangle.Left + (rectangle.Width / 2), rectangle.Top + (rectangle.Height / 2));
		}

		static double GetDistanceBetweenPoints(Point point1, Point point2)
		{
			// For example, centres at (0,0) and (3,4) are 5 apart.
			return Math.Sqrt(Math.Pow(point2.X - point1.X, 2) + Math.Pow(point2.Y - point1.Y, 2));
		}
	}
}
