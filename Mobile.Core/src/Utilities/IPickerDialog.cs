/*
 * Shows date and time pickers; each result is wrapped in OptionalResult, and the date bounds are
 * optional.
 */
using System;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities;

public interface IPickerDialog
{
    Task<OptionalResult<DateTime>> DatePickerAsync(DateTime selectedDate, DateTime? minDate = null, DateTime? maxDate = null);
    Task<OptionalResult<DateTime>> TimePickerAsync(DateTime selectedTime);
}
