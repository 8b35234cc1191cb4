/*
 * Holds one registry finding as a category, key and value name, and converts it to and from JSON
 * text with Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public class RegistryScannerItem
    {
        public string Category { get; set; }
        
        public string Key { get; set; }

        public string Item { get; set; }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
        
        /// <summary>
        /// Blank or whitespace-only input throws ArgumentException; any other text is passed
        /// unchanged to the JSON deserializer.
        /// </summary>
        public static RegistryScannerItem Parse(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException("input is empty");
            }
            
            return JsonConvert.DeserializeObject<RegistryScannerItem>(input);
        }
    }
}
