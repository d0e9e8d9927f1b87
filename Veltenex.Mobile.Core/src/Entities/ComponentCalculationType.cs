// How a template or flat rate is priced: from its components or from its own price.
namespace Veltenex.Mobile.Core.Entities;

public enum ComponentCalculationType
{
    None,
    UseComponentsPrice,
    UseTemplatePrice
}
