/*
 * Setting responses: the get and reset responses each carry one value of their generic type, and
 * the collection response carries an enumerable of Setting objects.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Settings;
    using System.Collections.Generic;

    [Serializable]
    public class GetSettingResponse<T> : DefaultResponse
    {
        public T Value { get; set; }
    }

    [Serializable]
    public class ResetSettingsResponse<T> : DefaultResponse
    {
        public T Value { get; set; }
    }

    [Serializable]
    public class GetSettingsCollectionResponse : DefaultResponse
    {
        public IEnumerable<Setting> Value { get; set; }
    }
}
