/*
 * Combines the three exclusion backends, chosen by the names they are exported under, into one
 * service. GetList loads the static, dynamic and user lists for the requested type, drops blank
 * entries, and returns their union without duplicates and sorted. SetList writes to either the
 * user or the dynamic backend and never to the static one.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Exclusions
{
	[ExportEx(typeof(IExclusionListService))]
	public class ExclusionListService : IExclusionListService
	{
		private readonly IExclusionListBackend _staticExclusionList;
		private readonly IExclusionListBackend _dynamicExclusionList;
		private readonly IExclusionListBackend _userExclusionList;

		public ExclusionListService([ImportEx("StaticExclusions")] IExclusionListBackend staticExclusionList,
			[ImportEx("DynamicExclusions")] IExclusionListBackend dynamicExclusionList,
			[ImportEx("UserExclusions")] IExclusionListBackend userExclusionList)
		{
			_staticExclusionList = staticExclusionList;
			_dynamicExclusionList = dynamicExclusionList;
			_userExclusionList = userExclusionList;
		}

		public ExclusionListResponse GetList(GetExclusionListRequest request)
		{
			// Each Load sets the response's Exclusions; only the merged list is kept, not the
			// backends' Result flags.
			var tempResponse = _staticExclusionList.Load(request.ExclusionType, request.SessionId);
			var exclusions = tempResponse.Exclusions.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();

			tempResponse = _dynamicExclusionList.Load(request.ExclusionType, request.SessionId);
			exclusions.AddRange(tempResponse.Exclusions.Where(item => !string.IsNullOrWhiteSpace(item)).ToList());

			tempResponse = _userExclusionList.Load(request.ExclusionType, request.SessionId);
			exclusions.AddRange(tempResponse.Exclusions.Where(item => !string.IsNullOrWhiteSpace(item)).ToList());

			// Distinct on strings compares ordinally and case-sensitively, so 'C:\a' and 'c:\a'
			// both stay. OrderBy uses the default string comparer, which follows the current
			// culture.
			var result = new ExclusionListResponse(exclusions.Distinct().OrderBy(i => i))
			{
				Response = EResponse.Ok
			};
			return result;
		}

		public ExclusionListResponse SetList(SetExclusionListRequest request)
		{
			// Blank items are dropped and duplicates removed before saving, so ['a', ' ', 'a']
			// saves as ['a'].
			var itemsToSave = request.Exclusions.Where(item => !string.IsNullOrWhiteSpace(item)).Distinct().ToList();
			// The user backend replaces its file with this list. The dynamic backend instead
			// upserts it with fresh timestamps.
			if (!request.IsDynamic)
			{
				return new ExclusionListResponse
				{
					Result = _userExclusionList.Save(request.ExclusionType, itemsToSave),
					Response = EResponse.Ok
				};
			}
			return new ExclusionListResponse
			{
				Result = _dynamicExclusionList.Save(request.ExclusionType, itemsToSave),
				Response = EResponse.Ok
			};
		}
	}
}
