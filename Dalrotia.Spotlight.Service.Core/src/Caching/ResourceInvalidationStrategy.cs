/*
 * Decides which cache keys depend on a given key. A template predicate holding a placeholder token
 * is copied with the token replaced by the key's text, yielding a predicate that matches keys
 * directly beneath that key. A negated form matches everything else.
 */
using System;
using System.Linq.Expressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Caching
{
    [ExportEx(typeof(IDependentKeyInvalidationStrategy))]
    public class ResourceInvalidationStrategy : IDependentKeyInvalidationStrategy
    {
        public Maybe<Expression<Func<string, bool>>> GetDependentKeyPredicate(ICacheKey key)
        {
            string keyString = key.ToString();
            // Keys not starting with "/" have no dependents. Example: "/apps" gives otherKey =>
            // !IsNullOrEmpty(otherKey) && (StartsWith("/apps/") || StartsWith("/apps?")), which
            // matches "/apps/1" and "/apps?x=1" but not "/apps" or "/applications".
            return keyString.StartsWith("/") == false
                ? Maybe<Expression<Func<string, bool>>>.None
                : Maybe.Some(
                    new ReplaceVisitor(KeyReplacementToken, keyString).Visit(_defaultExpression) as
                        Expression<Func<string, bool>>);
        }

        public Maybe<Expression<Func<string, bool>>> GetNegativeDependentKeyPredicate(ICacheKey key)
        {
            var dependent = GetDependentKeyPredicate(key);
            return dependent.Select(
                predicate => Expression.Lambda<Func<string, bool>>(Expression.Not(predicate.Body), predicate.Parameters[0]));
        }

        private class ReplaceVisitor : ExpressionVisitor
        {
            public ReplaceVisitor(string replaceWhat, string replaceWith)
            {
                _replaceWhat = replaceWhat;
                _replaceWith = replaceWith;
            }

            public override Expression Visit(Expression node)
            {
                ConstantExpression constantExpression = node as ConstantExpression;
                // Only string constants are rewritten, and Replace swaps every occurrence inside
                // them; all other nodes are descended into normally.
                if (constantExpression?.Value is string value && value.Contains(_replaceWhat))
                {
                    return Expression.Constant(value.Replace(_replaceWhat, _replaceWith));
                }

                return base.Visit(node);
            }

            private readonly string _replaceWhat;
            private readonly string _replaceWith;
        }

        private const string KeyReplacementToken = "###KeyReplacementToken###";

        /// <summary>
        /// Each token concatenation is a compile-time constant, so the tree holds it as one string
        /// constant that ReplaceVisitor can find and rewrite.
        /// </summary>
        private readonly Expression<Func<string, bool>> _defaultExpression =
            otherKey => !string.IsNullOrEmpty(otherKey) &&
                        (otherKey.StartsWith(KeyReplacementToken + "/") ||
                         otherKey.StartsWith(KeyReplacementToken + "?"));
    }
}
