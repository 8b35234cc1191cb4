/*
 * Picks the one banner message to show on the dashboard from a set of message records and wraps it
 * in a model. Convert keeps only records that pass CanConvert. A record passes if it has the
 * dashboard-banner subject with an allowed mode, a state that is set and not deleted, an expiry in
 * the future, and the viewable flag. Convert then sorts the survivors by display timestamp, newest
 * first, and builds a model from the first one. CreateModel pairs the stored bridge script and the
 * record's content with the id the shared evaluator returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
	internal sealed class BannerMessageConverter : IBannerMessageConverter
	{
		/// <summary>
		/// Modes are compared without regard to case, so "UI_Replacement" also passes.
		/// </summary>
		private static readonly string[] AllowedMessageModes = { "ui_replacement", "ui replacement" };
		private static readonly Serilog.ILogger Logger = LoggerFactory.GetLogger<BannerViewModel>();
		private const int BridgeVersion = 1;

		private readonly IScriptStorage _scriptStorage;
		private readonly IContentStorage _contentStorage;
		private readonly INcpEvaluator _evaluator;
		private readonly INativeBridge _nativeBridge;
		private readonly IClock _clock;

		public BannerMessageConverter(
			IScriptStorage scriptStorage,
			IContentStorage contentStorage,
			IFactory<DisplayContext, INativeBridge, INcpEvaluator> evaluatorFactory,
			INativeBridge nativeBridge,
			IClock clock)
		{
			_scriptStorage = scriptStorage;
			_contentStorage = contentStorage;

			_nativeBridge = nativeBridge;
			// The evaluator is built once per converter for the dashboard banner context, and
			// every model this converter creates shares it.
			_evaluator = evaluatorFactory.Create(DisplayContext.DashboardBanner, nativeBridge);
			_clock = clock;
		}

		/// <summary>
		/// Returns none when no record passes the filters, and also for an empty sequence.
		/// </summary>
		public Maybe<IMessageModel> Convert(IEnumerable<MCRecordData> records)
		{
			return records
				.Where(CanConvert)
				.OrderByDescending(x => x.MessageDisplayTimeStamp)
				.Select(CreateModel)
				.FirstOrNone();
		}

		private IMessageModel CreateModel(MCRecordData record)
		{
			Logger.Information("Creating model for: {0}", record);
			var script = _scriptStorage.GetBridgeScript(BridgeVersion);
			var content = _contentStorage.GetContent(record.MessageId, record.MessageContentVersion);

			// The id given to the model comes from the evaluator, not straight from the record.
			var messageId = _evaluator.Initialize(record);

			return new MessageModel(messageId, script, content, _nativeBridge);
		}

		private bool CanConvert(MCRecordData record)
		{
			return IsBannerMessage(record) && IsAlive(record) && IsMessageViewable(record);
		}

		private static bool IsBannerMessage(MCRecordData record)
		{
			Logger.Information("The record has following mode: {0}", record.MessageMode);
			return
				string.Equals(record.MessageSubject, "DashboardBanner", StringComparison.OrdinalIgnoreCase) &&
				AllowedMessageModes.Contains(record.MessageMode, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The "DELETED" check is case-sensitive. The expiry is in Unix milliseconds: a value of 0
		/// maps to 1970-01-01 UTC, which is earlier than the clock, so such a record is rejected.
		/// </summary>
		private bool IsAlive(MCRecordData record)
		{
			return
				record.MessageState != null &&
				record.MessageState != "DELETED" &&
				From(record.MessageExpirationTimeStamp) > _clock.UtcNow;
		}

		private static bool IsMessageViewable(MCRecordData record)
		{
			return record.MessageViewableState;
		}

		private static DateTime From(long timestamp)
		{
			return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).UtcDateTime;
		}
	}
}
