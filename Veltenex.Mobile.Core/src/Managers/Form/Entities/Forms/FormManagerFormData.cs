/*
 * Stores one form instance on the device, whether it was downloaded or created locally, with its
 * PDF field data serialized into a text column. A nonzero FormId marks a record known to the
 * server. Until then MobileGuid is its only identity, and IsRemote, IsCorrespondingForm, GetId and
 * IsNew all branch on that rule. OrderId is not stored: it is derived on each read by scanning the
 * five external entity slots for the "order" type.
 */
using System;
using System.Collections.Generic;
using Mobile.Core.Forms.Common;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Forms
{
    public class FormManagerFormData : VeltenexBusinessEntityBase
    {
        #region Declarations

        /// <summary>
        /// Values compared with the ExternalEntityType slots. Within this class only OrderIdKey is
        /// read, through GetId.
        /// </summary>
        public const string BranchIdKey = "branch";
        public const string DepartmentIdKey = "department";
        public const string ClientIdKey = "client";
        public const string OrderIdKey = "order";

        #endregion

        #region Properties

        /// <summary>
        /// Recomputed on every read and left out of JSON. It is Guid.Empty when no slot has type
        /// "order" with a parseable GUID.
        /// </summary>
        [JsonIgnore]
        public Guid OrderId => GetId(OrderIdKey);

        public Guid? MobileGuid { get; set; }

        public int FormId { get; set; }

        public int TemplateId { get; set; }

        public string FlattenPDFUrl { get; set; }

        public string EditUrl { get; set; }

        public string FormName { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// SQLite-Net Extensions writes this list as text into DataBlobbed. The attribute string
        /// must match that property's name.
        /// </summary>
        [TextBlob("DataBlobbed")]
        public List<Veltenex.Mobile.Core.Entities.Forms.PDF> Data { get; set; }

        /// <summary>
        /// Hidden from JSON so only the Data list is sent or read, while SQLite still persists it.
        /// </summary>
        [JsonIgnore]
        public string DataBlobbed { get; set; }

        public bool IsMandatory { get; set; }

        public string ServiceLocationName { get; set; }

        public string WorkOrderNumber { get; set; }

        public FormStatus Status { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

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

        #endregion

        #region Private Instance Methods

        /// <summary>
        /// Checks slots 1 to 5 in order and returns the first whose type equals entityType exactly
        /// (case-sensitive) and whose id parses as a GUID. A slot with the right type but an
        /// unparsable id is skipped. For example, slot 1 "order"/"abc" with slot 3 "order" and a
        /// valid GUID yields slot 3's GUID.
        /// </summary>
        private Guid GetId(string entityType)
        {
            if (ExternalEntityType1 == entityType && Guid.TryParse(ExternalEntityId1, out var id))
            {
                return id;
            }

            if (ExternalEntityType2 == entityType && Guid.TryParse(ExternalEntityId2, out id))
            {
                return id;
            }

            if (ExternalEntityType3 == entityType && Guid.TryParse(ExternalEntityId3, out id))
            {
                return id;
            }

            if (ExternalEntityType4 == entityType && Guid.TryParse(ExternalEntityId4, out id))
            {
                return id;
            }

            if (ExternalEntityType5 == entityType && Guid.TryParse(ExternalEntityId5, out id))
            {
                return id;
            }

            return Guid.Empty;
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// A FormId of 0 means the record has no server id.
        /// </summary>
        public bool IsRemote()
        {
            return FormId != 0;
        }

        /// <summary>
        /// FormId is compared only when both sides have one. Otherwise MobileGuid decides, so two
        /// records whose MobileGuid values are both null also count as corresponding.
        /// </summary>
        public bool IsCorrespondingForm(FormManagerForm form)
        {
            if (IsRemote() && form.FormId != 0)
            {
                return FormId == form.FormId;
            }

            return MobileGuid == form.MobileGuid;
        }

        /// <summary>
        /// Local records return their MobileGuid as text, which is an empty string when it is null.
        /// Remote records return FormId as text.
        /// </summary>
        public string GetId()
        {
            if (!IsRemote()) return MobileGuid.ToString();

            return FormId.ToString();
        }

        /// <summary>
        /// True only for a local record whose MobileGuid is null or Guid.Empty. Any record with a
        /// nonzero FormId is never new.
        /// </summary>
        public bool IsNew()
        {
            if (!IsRemote())
            {
                if (MobileGuid.HasValue)
                {
                    return MobileGuid.Value == Guid.Empty;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
