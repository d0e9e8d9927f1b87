/*
 * Shows a single-choice dialog over the options; defaultSelectedIndex defaults to -1, and the
 * result is an optional index.
 */
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.RadioButtonDialog;

public interface IRadioButtonDialog
{
    Task<OptionalResult<int>> ShowRadioButtonDialog(string title, string okButtonText, string cancelButtonText, int defaultSelectedIndex = -1, bool considerDefaultIndexAsResult = false, params string[] options);
}
