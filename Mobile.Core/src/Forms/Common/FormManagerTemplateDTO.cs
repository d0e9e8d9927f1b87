/*
 * Plain data record of a template as listed, with no logic.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// A template as the server lists it; Branches holds branch ids as text.
    /// </summary>
    public class FormManagerTemplateDTO
    {
        /// <summary>
        /// An int here, while CommonFormManagerTemplate keeps TemplateId as a string.
        /// </summary>
        public int TemplateId { get; set; }
        public string TemplateFormName { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Starts as an empty list, so readers can enumerate it without a null check unless
        /// something assigns null.
        /// </summary>
        public List<string> Branches { get; set; } = new List<string>();
        public string CreatedBy { get; set; }
        public string TemplateStatus { get; set; }
        public string ImageUrl { get; set; }
        public bool IsAvailableOffline { get; set; }
        public bool IsBookmarked { get; set; }
        public bool IsRegulatory { get; set; }
    }
}
