using System.Linq.Expressions;
using Mobile.Core.Mvvm.Common.Bindings.Parse;

namespace Mobile.Core.Mvvm.Common.Bindings.Base;

/// <summary>
/// Base binding descriptions
/// </summary>
public abstract class BaseBindingDescription : IDisposable
{
    /// <summary>
    /// Apply the current binding
    /// </summary>
    public abstract void Apply();

    /// <summary>
    /// Dispose resources
    /// </summary>
    public void Dispose()
    {
        // Passing true tells overrides they may release managed resources; the base override
        // releases nothing.
        Dispose(true);
        // Suppressing finalization keeps a finalizer in a subclass from running again after
        // explicit disposal.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose resources
    /// </summary>
    /// <param name="isDisposing"></param>
    protected virtual void Dispose(bool isDisposing)
    {
    }

    /// <summary>
    /// Simplify property name expression to string
    /// </summary>
    /// <param name="targetPropertyPath"></param>
    /// <typeparam name="TTarget"></typeparam>
    /// <typeparam name="TPropertyType"></typeparam>
    /// <returns></returns>
    protected static string GetPropertyNameFromExpression<TTarget, TPropertyType>(
        Expression<Func<TTarget, TPropertyType>> targetPropertyPath)
    {
        // The parsed expression is printed back as the property path string that bindings refer
        // to.
        return PropertyExpressionParser.Parse(targetPropertyPath).Print();
    }
}
