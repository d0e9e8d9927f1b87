/*
 * Holds the file-name suffix that marks temporary form PDFs.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Forms
{
    public static class FormsConstants
    {
        public const string TempFormFileEnding = "_form_manager_tmp.pdf";
    }
}
