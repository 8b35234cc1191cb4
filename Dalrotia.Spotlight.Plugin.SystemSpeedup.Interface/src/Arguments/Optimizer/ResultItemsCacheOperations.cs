/*
 * Argument shapes for changing the checked state of cached scan results: for a whole category, for
 * one item in a category, or for a batch of category and value pairs. The file also holds the
 * responses that return the items of one category or the list of categories.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer
{
    [Serializable]
    public class CategoryArgs : DefaultArgs
    {
        public string CategoryId { get; set; }
    }

    [Serializable]
    public class SetCategoryCheckedArgs : CategoryArgs
    {
        public bool Value { get; set; }
    }

    [Serializable]
    public class SetItemCheckedArgs : CategoryArgs
    {
        public long Id { get; set; }
        public bool Value { get; set; }
    }

    [Serializable]
    public class SetCategoriesCheckedArgs : DefaultArgs
    {
        #region ctors

        /// <summary>
        /// Leaves CategoriesChecked null until a value is set.
        /// </summary>
        public SetCategoriesCheckedArgs()
        {
        }

        /// <summary>
        /// Wraps one pair in a list of one element, so a single category goes through the same list
        /// shape as a batch.
        /// </summary>
        public SetCategoriesCheckedArgs(string categoryId, bool isChecked)
        {
            CategoriesChecked = new List<(String, bool)>
            {
                (categoryId, isChecked)
            };
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later edits to that list show up here.
        /// </summary>
        public SetCategoriesCheckedArgs(List<(String, bool)> categoriesChecked)
        {
            CategoriesChecked = categoriesChecked;
        }

        #endregion

        /// <summary>
        /// In each tuple the category id comes first and its checked value second.
        /// </summary>
        public List<(string, bool)> CategoriesChecked { get; set; }
    }

    [Serializable]
    public class QueryCategoryItemsResponseArgs : DefaultArgs
    {
        public string CategoryId { get; set; }
        public List<ResultItem> Items { get; set; }
    }

    [Serializable]
    public class QueryCategoriesResponseArgs : DefaultArgs
    {
        public List<ResultCategory> Categories { get; set; }
    }
}
