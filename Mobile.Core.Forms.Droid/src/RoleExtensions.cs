/*
 * A role is the customer role when named CUSTOMER_LABEL; null is not.
 */
using Mobile.Core.Forms.Common;

namespace Mobile.Core.Forms.Droid
{
    internal static class RoleExtensions
    {
        public static bool IsCustomer(this CommonFormRole role) => role?.Name == BaseFormEditor.CUSTOMER_LABEL;
    }
}
