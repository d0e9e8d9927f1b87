namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// How a template or flat rate is priced: from its components or from its own price.
/// </summary>
public enum ComponentCalculationType
{
    None,
    UseComponentsPrice,
    UseTemplatePrice
}
