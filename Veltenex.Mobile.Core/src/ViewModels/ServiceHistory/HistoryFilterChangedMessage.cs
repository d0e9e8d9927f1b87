/*
 * Bus message that carries a ServiceHistoryFilter to subscribers, with the sender passed to
 * TinyMessageBase.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory
{
    /// <summary>
	/// Signals that the there was additional changes in the filters.
	/// </summary>
	public class HistoryFilterChangedMessage : TinyMessageBase
	{
		/// <summary>
		/// Filter being applied to the query of the service history on the backend.
		/// </summary>
		public ServiceHistoryFilter Parameter { get; }

		/// <inheritdoc/>
        public HistoryFilterChangedMessage(object sender, ServiceHistoryFilter parameter) : base(sender)
		{
			// The filter object is stored by reference, so edits made to it after publishing are
			// visible to receivers.
			Parameter = parameter;
		}
	}
}
