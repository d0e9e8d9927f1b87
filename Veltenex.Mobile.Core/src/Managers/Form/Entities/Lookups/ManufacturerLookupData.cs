/*
 * Gives the "Manufacturer" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("Manufacturer")]
    public class ManufacturerLookupData : List<FormsManagerLookupResult> { }
}
