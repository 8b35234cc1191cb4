/*
 * Declares the result item contract. QueryCategories and QueryItems return only a DefaultResponse,
 * while the category and item response types arrive only through the paired finished events, so a
 * caller that needs those results subscribes before querying.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    public interface IResultItemsServiceBase
    {
        event EventHandler<QueryCategoriesResponseArgs> QueryCategoriesFinished;
        event EventHandler<QueryCategoryItemsResponseArgs> QueryItemsFinished;

        DefaultResponse QueryCategories(QueryCategoriesArgs args);

        DefaultResponse QueryItems(CategoryArgs args);

        /// <summary>
        /// Checked state is set at three levels: several categories, all items of one category, or
        /// a single item.
        /// </summary>
        DefaultResponse SetCategoriesChecked(SetCategoriesCheckedArgs args);

        DefaultResponse SetAllCategoryItemsChecked(SetCategoryCheckedArgs args);

        DefaultResponse SetItemChecked(SetItemCheckedArgs args);

        DefaultResponse GetStatus(); 
    }
}
