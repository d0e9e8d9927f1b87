/*
 * Plain data carrier with no behaviour. It holds a form's ids, its page data, its work context and
 * audit fields.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// A filled form as the server returns it; the status comes as FormStatus.
    /// </summary>
    public class FormManagerFormDataDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Nullable, unlike Id. EmailFormManagerForm and FormNotificationInputModel use MobileGuid
        /// for a form that has no FormId yet.
        /// </summary>
        public Guid? MobileGuid { get; set; }
        public int FormId { get; set; }
        public int TemplateId { get; set; }
        public string FlattenPDFUrl { get; set; }
        public string EditUrl { get; set; }
        public string FormName { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// One PDF per page, each listing its fields in PdfObjList.
        /// </summary>
        public List<PDF> Data { get; set; }
        public bool IsMandatory { get; set; }
        public string ServiceLocationName { get; set; }
        public string WorkOrderNumber { get; set; }
        public FormStatus FormStatus { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Nullable, so a missing date stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        /// <summary>
        /// Five numbered pairs of entity type and id, all plain strings that may be null.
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
}
