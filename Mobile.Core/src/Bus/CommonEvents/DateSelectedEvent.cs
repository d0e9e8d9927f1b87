/*
 * Bus message carrying a selected date along with its sender object.
 */
using System;

namespace Mobile.Core.Bus.CommonEvents
{
	public class DateSelectedEvent : GenericTinyMessage<DateTime>
	{
		public DateSelectedEvent(object sender, DateTime date) : base(sender, date)
		{ }
	}
}
