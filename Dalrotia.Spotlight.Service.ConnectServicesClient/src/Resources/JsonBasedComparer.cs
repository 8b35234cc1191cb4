using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    /// <summary>
    /// Compares two objects by their JSON form, so separately built instances with the same content
    /// count as equal; two nulls are equal, a null and a value are not.
    /// </summary>
    internal static class JsonBasedComparer
    {
        public static new bool Equals(object x, object y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            return JsonConvert.SerializeObject(x) == JsonConvert.SerializeObject(y);
        }
    }
}
