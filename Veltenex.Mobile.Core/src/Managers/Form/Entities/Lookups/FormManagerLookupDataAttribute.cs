/*
 * Attaches a fixed lookup name to a class. FormsLookupManager reads it by reflection to pick both
 * the server lookup and the cached row.
 */
using System;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FormManagerLookupDataAttribute : Attribute
    {
        public FormManagerLookupDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
