/*
 * Exposes the dashboard banner message as an observable. The constructor asks the service for
 * records on a thread-pool thread, turns that task into an observable and maps the records through
 * the converter. Publish and RefCount let concurrent subscribers share one subscription to this
 * pipeline.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
	[ExportEx(typeof(IBannerMessageProvider))]
	internal sealed class BannerMessageProvider : IBannerMessageProvider
	{
		private readonly IObservable<Maybe<IMessageModel>> _feed;

		public BannerMessageProvider(INcpService ncp, IBannerMessageConverter converter, ITaskRunner taskRunner)
		{
			_feed = taskRunner
				.RunOnThreadPoolThread(ncp.FetchRecords).ToObservable()
				.Select(converter.Convert).Publish().RefCount();
		}

		public IObservable<IMessageModel> GetMessage()
		{
			return _feed.GetItemsWithValue();
		}
	}
}
