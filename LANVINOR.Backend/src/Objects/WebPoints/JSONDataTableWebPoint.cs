/*
 * Builds a JSON data table point that carries only the id, type and color set by the base class.
 * The constructor stores nothing from the JSON.
 */
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class JSONDataTableWebPoint : WebPoint
    {
        #region Internal

        internal JSONDataTableWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            if (json != null)
            {
                if (json.Count > 0)
                {
                    
                }
            }
        }

        #endregion
    }
}
