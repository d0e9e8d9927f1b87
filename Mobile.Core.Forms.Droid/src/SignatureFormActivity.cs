/*
 * Lets the user draw or review a signature for one PDF form field and returns the saved image path
 * to the caller. The launching intent supplies the field as JSON, a prior image path and the
 * annotation's minimum size. If a prior image file exists, it is shown with a Clear action;
 * otherwise the drawing pad is shown with a Save action. Saving crops the strokes to their
 * bounding box, writes a PNG named after the field, sets the path as the activity result and
 * finishes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;
using Mobile.Core.Common.Droid.Services.SignaturePad.SignatureViews;
using Mobile.Core.Forms.Common.Interfaces;
using static Android.Views.ViewGroup;

namespace Mobile.Core.Forms.Droid
{
	[Activity (ScreenOrientation = ScreenOrientation.SensorLandscape)]
	public class SignatureFormActivity : BaseCoreCompatActivity
	{
		/// <summary>
		/// Intent extra keys: SIGNATURE_PATH is read on start and written back in the result,
		/// PDFOBJ holds the field as JSON, and MINWIDTH and MINHEIGHT hold the annotation size,
		/// defaulting to 0.
		/// </summary>
		public static string SIGNATURE_PATH = "SIGNATURE_PATH";
		public static string PDFOBJ = "PDFOBJ";
		public static string MINWIDTH = "MINWIDTH";
		public static string MINHEIGHT = "MINHEIGHT";

		[Inject]
		public IPathUtility PathUtility { get; set; }

		[Inject]
		public IFormsStrings FormsStrings { get; set; }

		SignaturePadView SignaturePadView { get; set; }
		ImageView SignatureImage { get; set; }
		public PDFObject CurrentSelectedPDFObject;
		public int AnnotationWidth;
		public int AnnotationHeight;

		protected override int LayoutResource
		{
			get { return Resource.Layout.SignaturePadLayout; }
		}

		protected override int ToolbarResource
		{
			get {
				return Resource.Id.ToolbarForms;
			}
		}

		string SignatureImagePath { get; set; }
		/// <summary>
		/// True when the pad is shown for drawing; it decides which of Save and Clear the menu
		/// shows.
		/// </summary>
		bool IsEditSignature { get; set; }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			RequestedOrientation = ScreenOrientation.SensorLandscape;

			SignaturePadView = FindViewById<SignaturePadView> (Resource.Id.SignatureView);
			SignaturePadView.StrokeWidth = 11;
			SignaturePadView.StrokeColor = GetColor (Android.Resource.Color.Black);
			SignaturePadView.Background = new ColorDrawable (GetColor (Resource.Color.paleGrey));
			SignaturePadView.CaptionText = FormsStrings.SignAboveTheLine;
			SignaturePadView.ClearLabelText = FormsStrings.Clear;
			SignatureImage = FindViewById<ImageView> (Resource.Id.SignatureImage);

			CurrentSelectedPDFObject = JsonConvert.DeserializeObject<PDFObject> (Intent.GetStringExtra (PDFOBJ));
			SignatureImagePath = Intent.GetStringExtra (SIGNATURE_PATH);
			AnnotationWidth = Intent.GetIntExtra (MINWIDTH, 0);
			AnnotationHeight = Intent.GetIntExtra (MINHEIGHT, 0);

			// A path to a file that no longer exists is dropped, so the activity opens with the
			// empty pad as if nothing had been saved.
			if (!File.Exists (SignatureImagePath)) {
				SignatureImagePath = null;
			}

			IsEditSignature = SignatureImagePath.IsEmpty ();
			SignaturePadView.Visible (IsEditSignature); //Show the edit pad by default if no prior file exists.
			SignatureImage.Visible (!IsEditSignature);

			if (!SignatureImagePath.IsEmpty ()) {
				SignatureImage.SetImageBitmap (BitmapFactory.DecodeFile (SignatureImagePath));
			}
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			if ((int)Build.VERSION.SdkInt >= 27) {
				RequestedOrientation = ScreenOrientation.SensorLandscape;
			}
		}

		protected override void OnPause ()
		{
			base.OnPause ();

			// Portrait is requested while paused on API 27 and later; OnResume requests landscape
			// again.
			if ((int)Build.VERSION.SdkInt >= 27) {
				RequestedOrientation = ScreenOrientation.Portrait;
			}
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Resource.Id.SaveSignature) {
				item.SetEnabled (false);
				Task.Run (async () => await SaveSignature ());
				item.SetEnabled (true);
				return true;
			} else if (item.ItemId == Resource.Id.ClearSignature) {
				// Switching to edit mode and invalidating the menu makes OnCreateOptionsMenu run
				// again, which hides Clear and shows Save.
				IsEditSignature = true;
				SignaturePadView.Visible (true);
				SignatureImage.SetImageBitmap (null);
				SignatureImage.Visible (false);
				InvalidateOptionsMenu ();
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.SignatureToolbar, menu);

			var save = menu.FindItem (Resource.Id.SaveSignature);
			save.SetTitle (FormsStrings.Save);
			save.SetVisible (IsEditSignature);

			var clear = menu.FindItem (Resource.Id.ClearSignature);
			clear.SetTitle (FormsStrings.Clear);
			clear.SetVisible (!IsEditSignature);

			return base.OnCreateOptionsMenu (menu);
		}

		public async Task SaveSignature ()
		{
			await RunWithProgressDialog (FormsStrings.Saving, async () => {
				await Task.Yield();

				// A blank pad deletes any prior image and returns a null path to the caller.
				if (SignaturePadView.IsBlank) {
					if (File.Exists (SignatureImagePath)) {
						File.Delete (SignatureImagePath);
					}
					SignatureImagePath = null;
				} else {
					// The name depends only on the field id, so saving the same field again
					// overwrites its earlier file.
					string fileName = CurrentSelectedPDFObject.FieldId + "_form.png";
					Bitmap finalImage = null;

					Bitmap signatureOrigImage = SignaturePadView.GetImage (Android.Graphics.Color.Black, Android.Graphics.Color.White, 1, false, true);

					if (signatureOrigImage != null) {
						try {
							int offset = Convert.ToInt32 (SignaturePadView.StrokeWidth);

							var points = SignaturePadView.Points.Select (p => new System.Drawing.Point ( 
								(int)System.Math.Round (p.X),
								(int)System.Math.Round (p.Y)
							)).Where (p => p.X >= 0 && p.Y >= 0 && p.X <= signatureOrigImage.Width && p.Y <= signatureOrigImage.Height);

							// If no point lies inside the image, Min throws and the empty catch
							// leaves finalImage null, so the saved path becomes null.
							int left = points.Min (p => p.X);
							int top = points.Min (p => p.Y);
							int right = points.Max (p => p.X);
							int bottom = points.Max (p => p.Y);

							// The stroke width pads the box on each side while staying inside the
							// image. Example: width 11, points X 100 to 300 on a 1000-pixel image
							// give left 89 and diffx 300 - 89 + 11 = 222, covering pixels 89 to
							// 311.
							left = left - offset >= 0 ? left - offset : left;
							top = top - offset >= 0 ? top - offset : top;
							int diffx = (right - left + offset) <= (signatureOrigImage.Width - left) ? right - left + offset : signatureOrigImage.Width - left;
							int diffy = (bottom - top + offset) <= (signatureOrigImage.Height - top) ? bottom - top + offset : signatureOrigImage.Height - top;

							// If the box is smaller than the annotation both ways, the whole image
							// is kept. If only its width is smaller, a full-width strip of height
							// diffy from top is cut. Otherwise the box itself is cut and passed on
							// with 5 dp offsets and the standard white colour. With both sizes at
							// 0, the last case is always taken.
							if (diffx < AnnotationWidth && diffy < AnnotationHeight) { // only minor offset, this means there is no need for it!
								finalImage = signatureOrigImage;
							} else {
								if (diffx < AnnotationWidth) {
									finalImage = Bitmap.CreateBitmap (signatureOrigImage, 0, top, signatureOrigImage.Width, diffy);
								} else {
									int offsetBg = DipsToPixels (5);
									finalImage = BitmapUtility.CreateBackgroundImageWithOffset (Bitmap.CreateBitmap (signatureOrigImage, left, top, diffx, diffy), offsetBg, offsetBg, offsetBg, offsetBg, GetColor (Resource.Color.standardWhite));
								}

								// The original is released only when it was replaced; otherwise it
								// is the bitmap about to be written.
								if (finalImage != signatureOrigImage) {
									signatureOrigImage.Recycle ();
									signatureOrigImage.Dispose ();
								}
							}
						} catch (System.Exception) {
						}
					}

					if (finalImage != null) {
						string fullPath = PathUtility.GetAbsolutePath (global::Mobile.Core.Utilities.DocumentPaths.UserSettingsDirectory, fileName ?? "");
						using (var fileStream = new FileStream (fullPath, FileMode.Create)) {
							finalImage.Compress (Bitmap.CompressFormat.Png, 100, fileStream);
						}

						SignatureImagePath = fullPath;
					} else {
						SignatureImagePath = null;
					}

				}

				// The result is set before Exit calls Finish, so the caller receives it; the path
				// may be null.
				var resultIntent = new Android.Content.Intent ();
				resultIntent.PutExtra (SIGNATURE_PATH, SignatureImagePath);
				SetResult (Android.App.Result.Ok, resultIntent);
			});

			Exit ();
		}

		private void FreeMemory()
		{
			// Clearing, disposing and nulling the pad makes later calls do nothing; GoBack and
			// Exit both call this on the UI thread before leaving.
			if (SignaturePadView != null) {
				SignaturePadView.Clear ();
				SignaturePadView.Dispose ();
				SignaturePadView = null;
			}
		}

		public override void GoBack() {
			EnsureRunOnUiThread(() => {
				FreeMemory();
				base.GoBack();
			});
		}

		void Exit()
		{
			EnsureRunOnUiThread (() => {
				FreeMemory ();
				Finish();
			});
		}
	}
}
