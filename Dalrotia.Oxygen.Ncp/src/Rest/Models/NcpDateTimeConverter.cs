using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Json date time converter for NCP.
	/// </summary>
	public class NcpDateTimeConverter : DateTimeConverterBase
	{
		/// <summary>
		/// The literal "UTC" suffix is matched as fixed text by ParseExact, so "2017-10-02 15:53:03
		/// UTC" parses and any other zone text is rejected.
		/// </summary>
		private const string _ncpDateFormatSpec = "yyyy-MM-dd HH:mm:ss UTC";
		/// <summary>
		/// Selected per property through the JsonConverter attribute argument; only UTC is handled,
		/// and Undefined makes both read and write throw.
		/// </summary>
		private readonly NcpDateTimeFormat _dateTimeFormat;


		/// <summary>
		///  Constructor for NCP date time converter. Only "yyyy-MM-dd HH:mm:ss UTC" format is supported now.
		/// </summary>
		/// <param name="dateTimeFormat"> One of the predefined types of NCP date time format supported.</param>
		public NcpDateTimeConverter(NcpDateTimeFormat dateTimeFormat)
		{
			// Json.NET builds this converter from the attribute's constructor arguments, for
			// example NcpDateTimeFormat.UTC on MessageStartDate.
			this._dateTimeFormat = dateTimeFormat;
		}

		/// <summary>
		///  Supported types for NCP Datetime formatting.
		/// </summary>
		public enum NcpDateTimeFormat
		{
			/// <summary>
			/// Enum default value.
			/// </summary>
			Undefined = 0, 
			/// <summary>
			/// Date time format - "yyyy-MM-dd HH:mm:ss UTC"
			/// </summary>
			UTC = 1
		}


		/// <summary>
		///  Reads Json for a NCP Date time.
		/// </summary>
		/// <returns> Parsed DateTime object if conversion was successful.</returns>
		/// <param name="reader">Reader class passed from Json.Net framework with value to parse.</param>
		/// <param name="objectType">Expected object type to be read out.</param>
		/// <param name="existingValue">The existing value, this is unused in the current implementation.</param>
		/// <param name="serializer">Json serializer.</param>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null or a number for a date is rejected here, so a manifest with
			// "messageStartDate": null fails deserialisation instead of yielding
			// DateTime.MinValue.
			if (reader.TokenType != JsonToken.String)
			{
				throw new NotSupportedException();
			}

			// Guards against the Undefined value, which is the enum default and has no format.
			if (_dateTimeFormat != NcpDateTimeFormat.UTC)
			{
				throw new NotSupportedException();
			}

			// The result has DateTimeKind.Unspecified even though the text says UTC; callers
			// comparing it with local times must treat it as UTC themselves. A mismatched string
			// throws FormatException.
			return DateTime.ParseExact(reader.Value.ToString(), _ncpDateFormatSpec, CultureInfo.InvariantCulture);
		}

		/// <summary>
		///  Writes the value as Json.
		/// </summary>
		/// <returns> Converts a DateTime object to json string using the NCP Datetime format.</returns>
		/// <param name="writer">Writer object.</param>
		/// <param name="value">Value to be written out as a json string - DateTime object, which can be well known formatted.</param>
		/// <param name="serializer">Json serializer.</param>
		public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			// Mirrors the read path so that only UTC-formatted values can round-trip.
			if (_dateTimeFormat != NcpDateTimeFormat.UTC)
			{
				throw new NotSupportedException();
			}

			// The value is formatted as given, with no ToUniversalTime conversion, so a local
			// DateTime would be labelled "UTC" without being shifted. The invariant culture is used
			// here, as when parsing.
			var dateString = ((DateTime)value).ToString(_ncpDateFormatSpec, CultureInfo.InvariantCulture);
			// The value is written through the serializer as a JSON string token so that
			// ReadJson's string-token check accepts it on the way back.
			serializer.Serialize(writer, dateString);
		}
	}
}
