using System.Linq.Expressions;
using Mobile.Core.Mvvm.Common.Bindings.Constants;

namespace Mobile.Core.Mvvm.Common.Bindings.Parse;

// Turns "v => v.EditText.Text" into the path "EditText.Text"; a call such as "v.BindClick()" adds the binding name it returns.
public static class PropertyExpressionParser
{
    public static PropertyPath Parse<TTarget, TProperty>(Expression<Func<TTarget, TProperty>> expression)
    {
        var names = new List<string>();
        Parse(expression.Body, names);
        return new PropertyPath(names);
    }

    private static void Parse(Expression expression, List<string> names)
    {
        switch (expression)
        {
            case ParameterExpression:
                return;
            case UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } unary:
                Parse(unary.Operand, names);
                return;
            case MemberExpression { Expression: not null } member:
                Parse(member.Expression, names);
                names.Add(member.Member.Name);
                return;
            case MethodCallExpression { Method.IsStatic: true, Arguments.Count: > 0 } call:
                // The receiver of these extension calls is never read, so they run with null arguments.
                Parse(call.Arguments[0], names);
                names.Add((string)call.Method.Invoke(null, new object[call.Arguments.Count]));
                return;
            default:
                throw new ArgumentException($"Unsupported binding expression: {expression}");
        }
    }
}

public sealed class PropertyPath(IReadOnlyList<string> names)
{
    public string Print() => string.Join(BindingConstants.PathSeparator, names);
}
