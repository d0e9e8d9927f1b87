/*
 * App-wide values: storage keys, date and time format strings, the payment culture and limits,
 * timing values, and nested groups of string codes that must match what the back office sends.
 * Most members are static readonly and fixed once the class is first used. CBMBaseUrl is the
 * exception and is read again on each access.
 */
using System.Globalization;
using Veltenex.Mobile.Core.Utils;

namespace Veltenex.Mobile.Core
{
    /// <summary>
    /// Class used to set main constants to be used throughout the app.
    /// </summary>
    public static class Constants
    {
        public static readonly string CurrentLanguageStoreKey = "CurrentLanguage";

        public static readonly string SessionKey = "SMMobileUserSession";
        
		public static readonly string DateFormat = "MMMM dd, yyyy";
		public static readonly string DateNoYearFormat = "MMM dd";
		public static readonly string DateFormatShort = "MMM dd, yyyy";
		public static readonly string DateTransactionFormat = "MMM dd, yyyy";
		public static readonly string SqlDateTimeFormat = @"yyyy-MM-ddTHH:mm:ss";
		/// <summary>
		/// "hh" is the 12-hour clock with no AM/PM marker, so 14:05 gives "02:05".
		/// </summary>
		public static readonly string TimeFormat = @"hh:mm";
		public static readonly string TimeFormatAmPm = @"hh:mm tt";
		public static readonly string TimeFormatAmPmNoSpace = "hh:mmtt";
		
		public static readonly string DateFormatSchedule = @"MMM dd, yyyy hh:mm tt";
		/// <summary>
		/// Time comes first, then the date, for example "09:30 AM • Jan 02, 2024" style text.
		/// </summary>
		public static readonly string DateFormatShortAndTimeAmPm = TimeFormatAmPm + " • " + DateFormatShort;

		public static readonly string LastSyncDateTimeUtc = "LastSyncDateTimeUtc";

		public static readonly string BackOfficeVersion = "BackOfficeVersion";

		public static readonly string BackOfficeVersionHeader = "veltenex_back_office";

		public static readonly float WaveAnimationWidth = 200.0f;
		public static readonly float WaveAnimationHeight = 200.0f;
		/// <summary>
		/// The resource text is read once, when the class is first used, so a later language change
		/// does not update it.
		/// </summary>
		public static readonly string WaveAnimationLoadingText = $"{Resources.AppStrings.Loading}...";

		public static readonly string ServiceHistoryDateFormat = @"MM/dd/yyyy";
		public static readonly string FormsDateFormat = @"MM/dd/yyyy";

		/// <summary>
		/// Read on every access, so setting the environment variable overrides the default without
		/// a rebuild.
		/// </summary>
		public static string CBMBaseUrl => Environment.GetEnvironmentVariable("VELTENEX_CBM_URL") ?? "https://cbm-api.service-cloud.example";

		public static readonly string PushToken = "VeltenexPushToken";
		public static readonly string PushServerTopic = "VeltenexServerPush";

		/// <summary>
		/// Amounts are formatted and parsed with this culture so "." stays the decimal separator on
		/// any device; SerializationCulture is the same instance.
		/// </summary>
		public static readonly CultureInfo PaymentCulture = new CultureInfo("EN-US");
		public static readonly CultureInfo SerializationCulture = PaymentCulture;

		/// <summary>
		/// The maximum amount allowed to be collected as part of a payment.
		/// </summary>
		public static readonly decimal PaymentMaxAmount = 999999.99m; // Below 1,000,000.00 to ensure other things like +VAT, +ChargeForPayType, etc. are still covered for future changes.

        /// <summary>
        /// The max quantity allowed to be applied to a line item
        /// </summary>
        public static readonly decimal MaxQuantity = 999999.99999m;

        public static readonly string DateFormatTransaction = "MM/dd/yyyy";

        /// <summary>
        /// Up to five decimals, matching MaxQuantity's scale: 1234.5 gives "1,234.5" and 2 gives
        /// "2".
        /// </summary>
        public const string ItemQuantityFormat = @"#,0.#####";

		/// <summary>
		/// The value is in milliseconds: 600000 ms is 10 minutes.
		/// </summary>
		public const int FallBackTimerCBM = 600000; // 10 minutes

        public const int SyncOnComingToForegroundThreshold = 1;

        /// <summary>
        /// WorkOrder.VisibleSchedules keeps schedules whose local date is on or after today minus
        /// this many days, so 1 keeps yesterday's schedules.
        /// </summary>
        public const int DaysVisibleInPast = 1;

        public const int VideoFileMaxSizeInMegabytes = 30;

        public const int PhotoFileMaxSizeInMegabytes = 5;

		/// <summary>
		/// Timeout of how long a message will pop to appear in the top of the screen.
		/// </summary>
		public enum InAppNotificationTimeOut
		{
			Default = 0,
			Small = 1,
			Medium = 2,
			Long = 3,
			Infinite = 4
		}

		/// <summary>
		/// Constants for Payment Classes
		/// </summary>
		public static class PayType
		{
			public const string Credit = "Credit";
			public const string Cash = "Cash";
			public const string Check = "Check";
			public const string ScannedCheck = "ScannedCheck";
			public const string Eft = "EFT";
		}

		public static class OrderType
		{
			/// <summary>
			/// WorkOrder.Type, OrdSts.Type and ServiceHistoryRecord.OrderType are compared against
			/// these codes.
			/// </summary>
			public const string Order = "SVC";
			public const string Quote = "QUO";
		}

		public static class ItemType
		{
			/// <summary>
			/// GetSearchTypeString maps SearchItemType to these strings, so spacing and hyphens
			/// must match the back office's item type names exactly.
			/// </summary>
			public const string StockItem = "Stock Item";
			public const string NonStock = "Non-stock";
			public const string FlatRate = "Flat Rate";
			public const string Template = "Template";
			public const string Labor = "Labor";
			public const string Service = "Service";
		}

		public static class PushNotificationDataMessageKey
		{
			public const string NotificationId = "NotificationId";
			/// <summary>
			/// Push data carries the session token under the key "Jwt".
			/// </summary>
			public const string SessionId = "Jwt";
			public const string Time = "Time";
			public const string EmployeeId = "EmployeeId";
			public const string CompanyId = "CompanyId";
		}

		public static class CreditCardTransactionStatus
		{
			public const string Approved = "Approved";
			public const string Cancelled = "Cancelled";
			public const string NotApproved = "NotApproved";
		}
	}
}
