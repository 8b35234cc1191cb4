namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    /// <summary>
    /// One entry of the getProductPropertyList request; nothing in the product reads its fields.
    /// </summary>
    public class ProductProperty
    {
    }
}
