namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Migration
{
    public interface IAvMigrationInfo
    {
        /// <summary>
        /// Check if the last migration occurred in the last 30 days
        /// </summary>
        /// <returns>True if the last migration occurred in the last 30 days, otherwise false</returns>
        bool WasMigratedRecently();
    }
}
