namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
	/// <summary>
	/// Public key details structure for JSON parsing
	///This is being kept here (and not directly in module status) to avoid parsing json over and over again
	/// </summary>
	public class AntivirusPublicKey
	{
		/// <summary>
		/// Held as text exactly as read; nothing here checks or converts the value.
		/// </summary>
		public string Exponent { get; set; }

		public string Module { get; set; }
	}
}
