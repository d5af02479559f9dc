/*
 * Holds settings for a JSON data table point. The constructor passes id, type, write flag and
 * units to the base class and reads nothing from the token.
 */
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class JSONDataTableWebPointSettings : WebPointSettings
    {
        #region Internal

        internal JSONDataTableWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {

        }

        #endregion
    }
}
