/*
 * Represents a button point; the constructor passes only id, type and color to the base
 * constructor and ignores the JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerButtonWebPoint : WebPoint
    {
        internal IntegerButtonWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
        }
    }
}
