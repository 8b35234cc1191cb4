/*
 * Static lookup tables for the scheduler: Executors maps each of 23 TaskExecutor values to a Guid,
 * InternalTasks maps 16 of those values to a separate table of Guids, and ObsoleteTaskIds lists
 * six further Guids. Every property is expression-bodied, so each read builds a fresh collection
 * that callers may modify without touching later reads, at the cost of an allocation per read.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    /// <summary>
    /// Holds no state; the values exist only in the initializers below.
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// Entries go through Dictionary.Add, so a duplicate TaskExecutor key would throw
        /// ArgumentException on every read. SchedulerTask.ExecutorName searches this table by
        /// value, so the Guid here is what maps a task back to an executor name; if two keys shared
        /// a Guid, whichever FirstOrDefault met first would win. The braced Guid string on the Ncp
        /// entry parses the same as the unbraced ones.
        /// </summary>
        public static Dictionary<TaskExecutor, Guid> Executors => new Dictionary<TaskExecutor, Guid>
        {
            {TaskExecutor.ProductUpdate, new Guid("0F5684B5-784B-487F-95F6-DC95C7D11F7E")},
            {TaskExecutor.Heartbeat, new Guid("6E6A61DF-4F9F-4848-87F7-D000B9E30EA4")},
            {TaskExecutor.AvScan, new Guid("0532045F-6EC1-4338-BB46-B9A3FD451855")},
            {TaskExecutor.AvSchedulerJob, new Guid("947E6041-A984-42E0-82C3-62AF50BC40F1")},
            {TaskExecutor.SwuScan, new Guid("3235C864-57E5-4A79-8773-A9CF4E12F2FC")},
            {TaskExecutor.SwuUpdate, new Guid("12CDB523-B42C-4959-86FA-731AB1220839")},
            {TaskExecutor.VerifyLicenseExpirationTrigger, new Guid("2C0B60FD-3EF6-432E-A07B-8E28807FC1C0")},
            {TaskExecutor.MarketingTrigger, new Guid("CF61FD21-143B-4054-8A13-D11EBDEA0955")},
            {TaskExecutor.UpdateAppInstances, new Guid("B93AB948-DDB4-4E83-917B-1DDD5A58F6C7")},
            {TaskExecutor.AvUpdate, new Guid("72346CDD-0F4A-4B96-A30A-57CCDAF3539E")},
            {TaskExecutor.Ncp, new Guid("{497F3442-A5FF-4DD4-B612-7C02E4587657}")},
            {TaskExecutor.VerifyTrialLicenseTrigger, new Guid("5EE9E711-269B-48E3-94BF-DB309C011245")},
            {TaskExecutor.BgLicenseUpdate, new Guid("FE59DEEB-AA9C-4BB6-AB74-FA43D19E1707")},
            {TaskExecutor.TradeComplianceCheck, new Guid("5854E493-8E31-18F8-675B-1AD8907A4121")},
            {TaskExecutor.UpdateDevice, new Guid("7B8E95C5-C032-4A2D-A283-FA9E6172E41C")},
            {TaskExecutor.LegacyAvSettingsExtractor, new Guid("E32C7D38-8927-445D-B6BF-67AE4DC54286")},
            {TaskExecutor.CleanUpInstallers, new Guid("20975C73-C3FD-4B81-B90F-F02EB089A20D")},
            {TaskExecutor.BackgroundScan, new Guid("D8D58DD7-07AB-4102-9E86-35FDC04893A2")},
            {TaskExecutor.NcpStartup, new Guid("E910C357-1ABA-4AD9-B0AD-CF0F3B2D9B94")},
            {TaskExecutor.DailyNcpTrigger, new Guid("5F05AB97-C0B5-4C5D-8858-B05E01A1BC11")},
            {TaskExecutor.RepairSfWUpdater, new Guid("313E9A1A-D42C-490D-8B96-7F82A4D238AF")},
            {TaskExecutor.ScheduledSmartScan, new Guid("BD2F9B7C-D837-40CD-A10F-447ED210C5DD")},
            {TaskExecutor.SpeedupForceUpdate, new Guid("ACAA2FB2-4FC2-4A27-8E6C-3B808F364526")},
        };

        /// <summary>
        /// Keyed by the same TaskExecutor enum as Executors but covering only 16 of its 23 values,
        /// so indexing it with AvScan, AvSchedulerJob, SwuUpdate, Ncp, NcpStartup,
        /// ScheduledSmartScan or SpeedupForceUpdate throws KeyNotFoundException. A check followed
        /// by an index builds two dictionaries.
        /// </summary>
        public static Dictionary<TaskExecutor, Guid> InternalTasks => new Dictionary<TaskExecutor, Guid>
        {
            {TaskExecutor.ProductUpdate, new Guid("AD79C146-2B2F-46CA-8D98-9749793679E2")},
            {TaskExecutor.Heartbeat, new Guid("8B3FEC9D-91AD-4824-A518-E01546E9E196")},
            {TaskExecutor.SwuScan, new Guid("A4FF7677-9EB8-4B3F-A434-146E4BF94329")},
            {TaskExecutor.VerifyLicenseExpirationTrigger, new Guid("2C0B60FD-3EF6-432E-A07B-8E28807FC1C0")},
            {TaskExecutor.MarketingTrigger, new Guid("986EEDF8-B5C4-480B-8708-E8147F8B2180")},
            {TaskExecutor.UpdateAppInstances, new Guid("3173BB53-D205-46ED-BF5E-95288BAFB1CB")},
            {TaskExecutor.AvUpdate, new Guid("6E93F944-C48A-4208-A04F-EAEDDD8E2937")},
            {TaskExecutor.VerifyTrialLicenseTrigger, new Guid("5F61A3D0-E4CE-4EAA-A1E3-48703A146E9F")},
            {TaskExecutor.BgLicenseUpdate, new Guid("A9C5DA36-AE19-4126-9930-0D19C507BD83")},
            {TaskExecutor.TradeComplianceCheck, new Guid("E43736A8-C42E-41D0-1C7D-17D4A313FBE0")},
            {TaskExecutor.UpdateDevice, new Guid("DA5625D6-2679-49FD-A6BB-1DAC2840C181")},
            {TaskExecutor.LegacyAvSettingsExtractor, new Guid("289A49FC-F259-435E-B419-112ABBC0FCEF")},
            {TaskExecutor.CleanUpInstallers, new Guid("B16D5137-869D-4114-98E1-D2F614CB8EBE")},
            {TaskExecutor.BackgroundScan, new Guid("BB553305-CCF7-4F4C-A7E6-50FE6591C611")},
            {TaskExecutor.DailyNcpTrigger, new Guid("FFC6DAEE-D937-44CF-8224-BBD0C273FDE0")},
            {TaskExecutor.RepairSfWUpdater, new Guid("6259BD3D-08DA-4A34-B9A7-33427761FAEE")},
        };

        /// <summary>
        /// A plain list of six Guids with no executor attached; Contains on it is a linear scan,
        /// cheap at this size.
        /// </summary>
        public static List<Guid> ObsoleteTaskIds => new List<Guid>
        {
            new Guid("474EB3A5-3AD1-49F7-8158-D771712172A2"),
            new Guid("4959CC04-4025-4CFC-9E7B-A10655DFA508"),
            new Guid("306C8708-7431-4F10-9F2A-DCB744F5EC96"),
            new Guid("25EEB4E1-BA25-4492-ACF6-3A8B66CA1E30"),
            new Guid("9495C4E7-79D3-484B-A7CE-5E3005DB41B9"),
            new Guid("48735BE9-737C-44CB-9BE4-530B4044474F")
        };
    }
}
