/*
 * Wraps the injected IRunWithConnectivity so callers need not pass the loading animation's size
 * and default text. Each method supplies the Constants values and forwards everything else
 * unchanged. The generic overload returns the task's result, and the offline variant also forwards
 * a connectivity check and an optional fallback task.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core
{
	public class RunWithConnectivityVeltenex
	{
		/// <summary>
		/// Gets or sets the injected run with connectivity utility.
		/// </summary>
		/// <value>The run with connectivity.</value>
		[Inject]
		public IRunWithConnectivity RunWithConnectivity { get; set; }

		#region Constants

		/// <summary>
		/// Width and Height are read from Constants on each call and are never cached.
		/// </summary>
		float Width { get { return Constants.WaveAnimationWidth; } }
		float Height { get { return Constants.WaveAnimationHeight; } }
		string LoadingText { get { return Constants.WaveAnimationLoadingText; } }

		#endregion

		public RunWithConnectivityVeltenex()
		{
			// BuildUp fills RunWithConnectivity from the shared container at construction, and
			// every method below dereferences it.
			TinyIoCContainer.Current.BuildUp(this);
		}

		public async Task RunWithGifLoadingAnimation(Func<Task> task, string progressText = null, string genericMessageError = null, bool underToolbar = false)
		{
			// A null progressText falls back to Constants.WaveAnimationLoadingText, while an empty
			// string is passed through as is.
			var loadingText = progressText ?? LoadingText;

			await RunWithConnectivity.RunWithGifLoadingAnimation(task, Width, Height, loadingText, genericMessageError, underToolbar);
		}

		public async Task<T> RunWithGifLoadingAnimation<T>(Func<Task<T>> task, string progressText = null, string genericMessageError = null, bool underToolbar = false)
		{
			var loadingText = progressText ?? LoadingText;

			return await RunWithConnectivity.RunWithGifLoadingAnimation(task, Width, Height, loadingText, genericMessageError, underToolbar);
		}

		/// <summary>
		/// Runs the operation with gif animation with an offline fallback.
		/// </summary>
		public async Task<T> RunOfflineConnectivityWithGifAnimation<T>(IConnectivityStatus connectivityStatus, Func<Task<T>> task, bool checkConnectivity, string progressText = null, string genericErrorMsg = null, Func<Task<T>> fallbackOfflineTask = null, string offlineMsg = null, bool underToolbar = false)
		{
			var loadingText = progressText ?? LoadingText;

			return await RunWithConnectivity.RunOfflineConnectivityWithGifAnimation<T>(connectivityStatus, task, checkConnectivity, Width, Height, loadingText, genericErrorMsg, fallbackOfflineTask, offlineMsg, underToolbar);
		}
	}
}
