/*
 * Carries one form as listed by the form service and read with Newtonsoft.Json, with no behaviour
 * of its own. FormManagerFormData.IsCorrespondingForm compares it with a local record by FormId
 * or, failing that, by MobileGuid.
 */
using System;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Forms;

public class FormManagerForm
{
    public Guid? MobileGuid { get; set; }

    /// <summary>
    /// Bound to the JSON key "id". A value of 0 makes IsCorrespondingForm fall back to comparing
    /// MobileGuid.
    /// </summary>
    [JsonProperty("id")]
    public int FormId { get; set; }

    public string FormName { get; set; }

    public string Status { get; set; }

    public string CreatedBy { get; set; }

    public string ModifiedBy { get; set; }

    public string TemplateName { get; set; }

    public string TemplateCategory { get; set; }

    public DateTime? CreatedDate { get; set; }

    public DateTime? ModifiedDate { get; set; }

    /// <summary>
    /// Five numbered type/id slots link the form to outside records. The local counterpart scans
    /// the same slots to derive its order id.
    /// </summary>
    public string ExternalEntityType1 { get; set; }

    public string ExternalEntityId1 { get; set; }

    public string ExternalEntityType2 { get; set; }

    public string ExternalEntityId2 { get; set; }

    public string ExternalEntityType3 { get; set; }

    public string ExternalEntityId3 { get; set; }

    public string ExternalEntityType4 { get; set; }

    public string ExternalEntityId4 { get; set; }

    public string ExternalEntityType5 { get; set; }

    public string ExternalEntityId5 { get; set; }
}
