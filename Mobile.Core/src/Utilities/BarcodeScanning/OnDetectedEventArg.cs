/*
 * Event payload for a detection. The result list and image bytes start empty rather than null,
 * while CentralBarcodeResult starts null.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Utilities.BarcodeScanning
{
    public class OnDetectedEventArg : EventArgs
    {
		public List<BarcodeResult> BarcodeResults { get; set; }
		public BarcodeResult CentralBarcodeResult { get; set; }
		public byte[] ImageData { get; set; }

		public OnDetectedEventArg()
        {
			ImageData = new byte[] { };
			BarcodeResults = new List<BarcodeResult>();
        }
    }
}
