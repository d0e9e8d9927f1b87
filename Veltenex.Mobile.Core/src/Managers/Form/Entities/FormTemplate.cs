/*
 * Pairs a template's display name with its string identifier on the shared business entity base.
 */
using Mobile.Core.BL.Contracts;

namespace Veltenex.Mobile.Core.Managers.Form.Entities
{
    public class FormTemplate : BusinessEntityBase
    {
        public string TemplateName { get; set; }

        public string TemplateId { get; set; }
    }
}
