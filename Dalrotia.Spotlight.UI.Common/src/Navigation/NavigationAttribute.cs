/*
 * Marks a view-model class with how navigation places it. A null parent gives Main scope and a
 * parent type gives Local scope. An optional menu category can also be set, and the navigation
 * service reads it back by reflection.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NavigationAttribute : Attribute
    {
        /// <summary>
        /// Scope comes from the chained constructor, so a null parentType still yields Main scope
        /// while keeping the given category.
        /// </summary>
        public NavigationAttribute(Type parentType, Category category)
            : this(parentType)
        {
            ParentPageType = parentType;
            Category = category;
        }

        public NavigationAttribute(Type parentType = null)
        {
            Scope = parentType == null ? NavigationScope.Main : NavigationScope.Local;
            ParentPageType = parentType;
            Category = Maybe<Category>.None;
        }

        /// <summary>
        /// Leaves ParentPageType null, so category lookup cannot fall back to a parent when this
        /// category is used.
        /// </summary>
        public NavigationAttribute(Category category)
        {
            Scope = NavigationScope.Main;
            Category = category;
        }

        public NavigationScope Scope { get; }

        public Maybe<Category> Category { get; }

        public Type ParentPageType { get; }
    }
}
