/*
 * Base for fixed sets of conditions or pause conditions: subclasses hand their items to the
 * protected constructor, and enumeration walks them in the order given.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    internal abstract class Enumerable<T> : IEnumerable<T>
    {
        private readonly T[] _items;

        /// <summary>
        /// With params, a subclass's argument list arrives as one array, kept for the object's
        /// life.
        /// </summary>
        protected Enumerable(params T[] items)
        {
            _items = items;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return GetEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<T> GetEnumerable()
        {
            return _items;
        }
    }
}
