/*
 * Reads the on and off messages, plus optional on and off colors, for a set button. The token must
 * be an object with at least two properties that holds both "read_on_message" and
 * "read_off_message"; otherwise every field stays null. A color is read only when its own key
 * exists.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class SetButtonWebPointSettings : WebPointSettings
    {
        #region Private

        private string m_readOnMessage;
        private string m_readOffMessage;
        private string m_readOnColor;
        private string m_readOffColor;

        #endregion

        #region Public



        #endregion

        #region Internal

        internal SetButtonWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2)
            {
                // Both messages are needed together: a token with only "read_off_message" leaves
                // all four fields null.
                if (settings["read_on_message"] != null && settings["read_off_message"] != null)
                {
                    m_readOnMessage = Convert.ToString(((JValue)settings["read_on_message"]).Value);
                    m_readOffMessage = Convert.ToString(((JValue)settings["read_off_message"]).Value);

                    if (settings["read_on_color"] != null)
                    {
                        m_readOnColor = Convert.ToString(((JValue)settings["read_on_color"]).Value);
                    }

                    if (settings["read_off_color"] != null)
                    {
                        m_readOffColor = Convert.ToString(((JValue)settings["read_off_color"]).Value);
                    }
                }
            }
        }

        #endregion
    }
}
