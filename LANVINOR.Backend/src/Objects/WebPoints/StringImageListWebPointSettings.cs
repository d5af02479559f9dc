/*
 * Holds settings for a string image list point. The constructor passes id, type, write flag and
 * units to the base class, and the class exposes no settings of its own.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class StringImageListWebPointSettings : WebPointSettings
    {
        #region Internal

        internal StringImageListWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2)
            {
                if (settings["xxx"] != null && settings["xxx"] != null)
                {
                    string m_readOnMessage = Convert.ToString(((JValue)settings["xxx"]).Value);
                    string m_readOffMessage = Convert.ToString(((JValue)settings["xxx"]).Value);

                    if (settings["xxx"] != null)
                    {
                        string m_readOnColor = Convert.ToString(((JValue)settings["xxx"]).Value);
                    }
                }
            }
        }

        #endregion
    }
}
