namespace Dalrotia.Spotlight.Bootstrapper.ProductLabel.Common.Interfaces
{
    /// <summary>
    /// Product identity values shown in the installer user interface.
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// Name of company providing product.
        /// </summary>
        string CompanyName { get; }

        /// <summary>
        /// Name of product to be visualized.
        /// </summary>
        string ProductName { get; }


        /// <summary>
        /// Installer Auto Start Task name
        /// </summary>
        string InstallerSystrayAutoStartTask { get; }
    }
}
