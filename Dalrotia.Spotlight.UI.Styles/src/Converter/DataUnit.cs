/*
 * Turns a raw byte count into a scaled size plus unit, and maps each unit to a translation key for
 * its label. GetDataSizeInfo divides by 1024 once per unit step, so its Size is always expressed
 * in the Unit it returns; a caller passes that Unit to GetUnitTranslationString to get the label
 * key. The two methods share no state.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public class DataSizeInfo
    {
        public double Size { get; set; }

        public DataUnitType Unit { get; set; }
    }

    public static class DataUnit
    {
        public static DataSizeInfo GetDataSizeInfo(object value, DataUnitType minDataUnit = DataUnitType.Byte)
        {
            double result = Convert.ToDouble(value);
            double data = (result < 0) ? 0 : result;
            DataUnitType dataUnit = DataUnitType.Byte;

            // With the default Byte minimum the loop runs only while the value is at least 1024; a
            // higher minimum forces divisions even for small values until that unit is reached.
            bool isSmallestBouondReached = (minDataUnit == DataUnitType.Byte);
            // Example with the default minimum: 5,000,000 becomes 4882.8125 and then about 4.77,
            // which stops the loop two unit steps above Byte.
            while ((data >= 1024) || !isSmallestBouondReached)
            {
                data = data / 1024;
                dataUnit = dataUnit + 1;
                // YottaByte is the ceiling: the loop stops there even if the value is still 1024
                // or more, or the minimum has not been reached.
                if (dataUnit == DataUnitType.YottaByte)
                {
                    break;
                }                
                if (dataUnit == minDataUnit)
                {
                    isSmallestBouondReached = true;
                }
            }
           
            DataSizeInfo sizeInfo = new DataSizeInfo()
            {
                Size = data,
                Unit = dataUnit,
            };

            return sizeInfo;
        }

        /// <summary>
        /// Returns the translation key, not the translated text; an unmatched unit leaves the
        /// result as an empty string.
        /// </summary>
        public static string GetUnitTranslationString(DataUnitType dataUnit)
        {
            var translationKeyValue = string.Empty;
            switch (dataUnit)
            {
                case DataUnitType.Byte:
                    {
                        translationKeyValue = "SizeUnitByte";
                        break;
                    }
                case DataUnitType.KiloByte:
                    {
                        translationKeyValue = "SizeUnitKB";
                        break;
                    }
                case DataUnitType.MegaByte:
                    {
                        translationKeyValue = "SizeUnitMB";
                        break;
                    }
                case DataUnitType.GigaByte:
                    {
                        translationKeyValue = "SizeUnitGB";
                        break;
                    }
                case DataUnitType.TeraByte:
                    {
                        translationKeyValue = "SizeUnitTB";
                        break;
                    }
                case DataUnitType.PetaByte:
                    {
                        translationKeyValue = "SizeUnitPB";
                        break;
                    }
                case DataUnitType.ExaByte:
                    {
                        translationKeyValue = "SizeUnitEB";
                        break;
                    }
                case DataUnitType.ZettaByte:
                    {
                        translationKeyValue = "SizeUnitZB";
                        break;
                    }
                case DataUnitType.YottaByte:
                    {
                        translationKeyValue = "SizeUnitYB";
                        break;
                    }
            }
            return translationKeyValue;
        }
    }
}
