/*
 * Holds the state of one write request to a web point: whether it has finished, when, whether it
 * succeeded and any error text. FromJSON fills it from a status response, while the request ID
 * comes from the caller rather than the JSON; internal setters also let code in the same assembly
 * update an instance.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class WebPointWriteResult
    {
        /// <summary>
        /// Pending is the first member and so the default; a result whose JSON lacks write_status
        /// reports Pending.
        /// </summary>
        public enum enWriteStatus
        {
            Pending,
            Completed
        }

        private Guid m_requestId;
        public Guid RequestID
        {
            get
            {
                return m_requestId;
            }
            internal set
            {
                m_requestId = value;
            }
        }

        private enWriteStatus m_status;
        public enWriteStatus Status
        {
            get
            {
                return m_status;
            }
            internal set
            {
                m_status = value;
            }
        }

        private DateTime? m_writeTimestamp;
        public DateTime? WriteTimestamp
        {
            get
            {
                return m_writeTimestamp;
            }
            internal set
            {
                m_writeTimestamp = value;
            }
        }

        /// <summary>
        /// Null until write_result.status has been seen; then true only for the exact string
        /// "success".
        /// </summary>
        private bool? m_result;
        public bool? Result
        {
            get
            {
                return m_result;
            }
            internal set
            {
                m_result = value;
            }
        }

        private string m_errorMessage;
        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
            internal set
            {
                m_errorMessage = value;
            }
        }

        public static WebPointWriteResult FromJSON(Guid requestid, JObject json)
        {
            // Any object with at least one property produces a result, even if none of the keys
            // below is present.
            if (json != null && json.Count >= 1)
            {
                WebPointWriteResult writeresult = new WebPointWriteResult
                {
                    RequestID = requestid
                };

                if (json["write_status"] != null)
                {
                    // Only the exact lower-case "completed" marks completion; "Completed" or
                    // "failed" leave the status Pending.
                    if (Convert.ToString(((JValue)json["write_status"]).Value) == "completed")
                    {
                        writeresult.Status = enWriteStatus.Completed;
                    }
                    else
                    {
                        writeresult.Status = enWriteStatus.Pending;
                    }
                }

                // A missing or unparseable timestamp leaves WriteTimestamp null instead of
                // throwing; parsing follows the current culture.
                if (json["write_timestamp"] != null && DateTime.TryParse(Convert.ToString(((JValue)json["write_timestamp"]).Value), out DateTime timestamp))
                {
                    writeresult.WriteTimestamp = timestamp;
                }

                if (json["write_result"] != null && json["write_result"] is JObject)
                {
                    JObject resultobj = json["write_result"] as JObject;
                    if (resultobj["status"] != null)
                    {
                        if (Convert.ToString(((JValue)resultobj["status"]).Value) == "success")
                        {
                            writeresult.Result = true;
                        }
                        else
                        {
                            // Any status other than "success", including JSON null, counts as
                            // failure; the error message is read only on this path, so a
                            // successful result never carries one.
                            writeresult.Result = false;
                            
                            if (resultobj["error_message"] != null)
                            {
                                writeresult.ErrorMessage = Convert.ToString(((JValue)resultobj["error_message"]).Value);
                            }
                        }
                    }
                }

                return writeresult;
            }

            return null;
        }

        public WebPointWriteResult()
        {
        }
    }
}
