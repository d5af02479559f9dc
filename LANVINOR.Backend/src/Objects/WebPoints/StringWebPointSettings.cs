/*
 * Holds settings for a string point. The constructor passes id, type, write flag and units to the
 * base class and reads nothing from the settings token.
 */
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class StringWebPointSettings : WebPointSettings
    {
        #region Internal

        internal StringWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {

        }

        #endregion
    }
}
