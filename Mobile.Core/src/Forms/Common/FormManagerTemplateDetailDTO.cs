/*
 * Plain data record of one template in full: its field pages, items and settings.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Forms.Common
{
    public class FormManagerTemplateDetailDTO
    {
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public int CategoryId { get; set; }
        /// <summary>
        /// An int here but a string in FormManagerTemplateDTO.
        /// </summary>
        public int TemplateStatus { get; set; }
        public bool SendToCustomer { get; set; }
        public bool IsMandatory { get; set; }
        public List<PDF> Data { get; set; }
        public List<Item> Items { get; set; }
        /// <summary>
        /// Not nullable, unlike the listed DTO's ModifiedDate.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
    }
}
