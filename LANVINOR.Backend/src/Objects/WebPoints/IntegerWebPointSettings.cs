/*
 * Holds settings for an integer point. The constructor passes id, type, write flag and units to
 * the base class and reads nothing from the settings token.
 */
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerWebPointSettings : WebPointSettings
    {
        #region Internal

        internal IntegerWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {

        }

        #endregion
    }
}
