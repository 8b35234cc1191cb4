/*
 * Builds heartbeat telemetry records by combining identity, platform, product and heartbeat
 * sections, each taken from its own injected factory.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    [ExportEx(typeof(IRecordFactory), IfAlreadyExported.AppendNotKeyed)]
    internal class RecordFactory : IRecordFactory
    {
        private readonly IIdentityFactory _identityFactory;
        private readonly IPlatformFactory _platformFactory;
        private readonly IProductFactory  _productFactory;
        private readonly IHeartbeatFactory _heartbeatFactory;

        public RecordFactory(IIdentityFactory identityFactory,
            IPlatformFactory platformFactory,
            IProductFactory productFactory,
            IHeartbeatFactory heartbeatFactory)
        {
            _heartbeatFactory = heartbeatFactory;
            _platformFactory = platformFactory;
            _identityFactory = identityFactory;
            _productFactory = productFactory;
        }

        /// <summary>
        /// Each call asks all four factories afresh rather than reusing earlier sections, and the
        /// given timestamp goes to the record's constructor.
        /// </summary>
        public HeartbeatRecord CreateHeartbeat(System.DateTime timeStamp) =>
            new HeartbeatRecord(timeStamp)
            {
                Identity = _identityFactory.Create(),
                Platform = _platformFactory.Create(),
                Product = _productFactory.Create(),
                Heartbeat = _heartbeatFactory.Create()
            };
    }
}
