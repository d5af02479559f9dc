/*
 * Carries only the base settings fields; the constructor ignores the settings token entirely.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class FloatWebPointSettings : WebPointSettings
    {
        internal FloatWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
        }
    }
}
