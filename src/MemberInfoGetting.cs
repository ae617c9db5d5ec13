/*
 * Returns the name of the field or property that a lambda such as () => x.Speed reads.
 */
using System.Linq.Expressions;
 
public static class MemberInfoGetting
{
    public static string GetMemberName<T>(Expression<System.Func<T>> memberExpression)
    {
        // A body that is not a member access, such as a method call, throws InvalidCastException.
        MemberExpression expressionBody = (MemberExpression)memberExpression.Body;
        return expressionBody.Member.Name;
    }
}
