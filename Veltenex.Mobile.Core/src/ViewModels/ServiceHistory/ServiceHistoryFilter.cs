/*
 * Holds the service-history query criteria and offers two checks over them: whether any criterion
 * is set, and whether any set criterion can only be served by the backend.
 */
using System;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory
{
	/// <summary>
	/// Stores the set of filters that can be applied to the query of the service history
	/// </summary>
	public class ServiceHistoryFilter
	{
		/// <summary>
		/// OrderId used to filter the results of the service history.
		/// </summary>
		public string OrderId { get; set; }

		/// <summary>
		/// Department id used to filter the results of the service history.
		/// </summary>
		public string DeptId { get; set; }

		/// <summary>
		/// Work type id used to filter the results of the service history.
		/// </summary>
		public string WorkTypeId { get; set; }

		/// <summary>
		/// Status id used to filter the results of the service history.
		/// </summary>
		public string StatusId { get; set; }

		/// <summary>
		/// The FromDate used to filter the results of the service history.
		/// </summary>
		public DateTime? FromDate { get; set; }

		/// <summary>
		/// The ToDate (end date) used to filter the results of the service history.
		/// </summary>
		public DateTime? ToDate { get; set; }

		/// <summary>
		/// The Transaction/Order type used to filter the results of the service history.
		/// </summary>
		public string DocType { get; set; }

		/// <summary>
		/// If true, filters the service history by the same contract as the current order.
		/// </summary>
		public bool SameContract { get; set; }

		/// <summary>
		/// If true, filters the service history by the same systems as the current order.
		/// </summary>
		public bool SameSystems { get; set; }

		/// <summary>
		/// If true, filters the service history by the same employee as the current order.
		/// </summary>
		public bool SameEmployee { get; set; }

		/// <summary>
		/// Indicates there are filters that only make sense to be applied remotely due to the data depending on associations that are not present on the local database.
		/// </summary>
		public bool IsAvailableOnlyRemotely()
		{
			// The three boolean flags are the remote-only criteria. For example, a filter with
			// only SameEmployee true returns true here, while one with only FromDate set returns
			// false.
			return SameContract || SameSystems || SameEmployee;
		}

		/// <summary>
		/// Indicates that at least one filter has a valid value.
		/// </summary>
		public bool IsNotEmpty()
		{
			// Null and empty strings both count as unset, and dates count only when non-null. Each
			// remote-only flag counts too, so a filter that is remote-only is always non-empty. A
			// freshly constructed filter returns false.
			return !string.IsNullOrEmpty(OrderId)
			   || !string.IsNullOrEmpty(DeptId)
			   || !string.IsNullOrEmpty(WorkTypeId)
			   || !string.IsNullOrEmpty(StatusId)
			   || FromDate != null
			   || ToDate != null
			   || !string.IsNullOrEmpty(DocType)
			   || SameContract
			   || SameSystems
			   || SameEmployee;
		}
	}
}
