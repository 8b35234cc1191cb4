/*
 * Client-side proxy for the host service that holds optimizer result categories and items. Query
 * and check-state calls are sent by method name through SendCommand and return only a
 * DefaultResponse. The query results themselves are described by the two finished events declared
 * here.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Services
{
    [ExportEx(typeof(IResultItemsServiceClient), IfAlreadyExported.AppendNotKeyed)]
    public class ClientResultItemsService
        : ClientBaseService, IResultItemsServiceClient
    {
        public ClientResultItemsService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IResultItemsServiceHost);

        /// <summary>
        /// These events carry the category and item results whose queries return only a
        /// DefaultResponse; no code in this class raises them.
        /// </summary>
        public event EventHandler<QueryCategoriesResponseArgs> QueryCategoriesFinished;
        public event EventHandler<QueryCategoryItemsResponseArgs> QueryItemsFinished;

        public DefaultResponse GetStatus() =>
            SendCommand<DefaultResponse>(nameof(GetStatus));

        /// <summary>
        /// The reply only acknowledges the request; the categories arrive through
        /// QueryCategoriesFinished.
        /// </summary>
        public DefaultResponse QueryCategories(QueryCategoriesArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(QueryCategories));

        public DefaultResponse QueryItems(CategoryArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(QueryItems));

        /// <summary>
        /// Check state can be set at three levels: every item of one category, several categories,
        /// or a single item.
        /// </summary>
        public DefaultResponse SetAllCategoryItemsChecked(SetCategoryCheckedArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(SetAllCategoryItemsChecked));

        public DefaultResponse SetCategoriesChecked(SetCategoriesCheckedArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(SetCategoriesChecked));

        public DefaultResponse SetItemChecked(SetItemCheckedArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(SetItemChecked));
    }
}
