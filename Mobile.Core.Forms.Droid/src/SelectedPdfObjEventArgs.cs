/*
 * Event data carrying the currently selected PDF object and the one selected before it; both are
 * set once through the constructor.
 */
using System;

using Mobile.Core.Forms.Common;

namespace Mobile.Core.Forms.Droid
{
	public class SelectedPdfObjEventArgs : EventArgs
	{
		public PDFObject PreviousPdfObj { get; private set; }
		public PDFObject CurrentPdfObj { get; private set; }

		public SelectedPdfObjEventArgs (PDFObject currentPdfObj, PDFObject previousPdfObj)
		{
			CurrentPdfObj = currentPdfObj;
			PreviousPdfObj = previousPdfObj;
		}
	}
}
