/*
 * Builds a packing line description from a JSON object and exposes it through read-only
 * properties. FromJSON is the only place that fills an instance, because every setter is private,
 * and callers get either a populated PackingLine or null. Apart from ID and Name, every property
 * is a nullable integer that stays null unless its key appears in the JSON, so a consumer can tell
 * an absent entry from a present one. Two of these integers come from a nested "settings" object
 * and all the rest from the top level of the same object.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.Packhouse
{
    /// <summary>
    /// Holds an integer ID, an optional name and twenty-seven nullable integers, each copied from
    /// one JSON key; no member outside FromJSON assigns them.
    /// </summary>
    public class PackingLine
    {
        /// <summary>
        /// Always assigned by FromJSON, since an object without "id" is rejected; it is zero when
        /// the id value is JSON null or converts to zero.
        /// </summary>
        private int m_id;
        public int ID
        {
            get
            {
                return m_id;
            }
            private set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// Stays null when the JSON has no "name" key; a name that is an object or array makes
        /// FromJSON throw on its JValue cast.
        /// </summary>
        private string m_name;
        public string Name
        {
            get
            {
                return m_name;
            }
            private set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Read from settings.line_running_status_point rather than the top level, so a top-level
        /// key of that name is ignored.
        /// </summary>
        private int? m_lineRunningStatusPoint;
        public int? LineRunningStatusPoint
        {
            get
            {
                return m_lineRunningStatusPoint;
            }
            private set
            {
                m_lineRunningStatusPoint = value;
            }
        }

        /// <summary>
        /// Taken only from the nested settings object like the running status point; null if
        /// settings is missing or is not a JSON object.
        /// </summary>
        private int? m_linePackingStatusPoint;
        public int? LinePackingStatusPoint
        {
            get
            {
                return m_linePackingStatusPoint;
            }
            private set
            {
                m_linePackingStatusPoint = value;
            }
        }

        /// <summary>
        /// This and the other packrun id and name points come from top-level keys, and each stays
        /// null when its key is absent.
        /// </summary>
        private int? m_currentPackrunIdPoint;
        public int? CurrentPackrunIdPoint
        {
            get
            {
                return m_currentPackrunIdPoint;
            }
            private set
            {
                m_currentPackrunIdPoint = value;
            }
        }

        /// <summary>
        /// Filled independently of the current packrun points; FromJSON never compares current and
        /// next values.
        /// </summary>
        private int? m_nextPackrunIdPoint;
        public int? NextPackrunIdPoint
        {
            get
            {
                return m_nextPackrunIdPoint;
            }
            private set
            {
                m_nextPackrunIdPoint = value;
            }
        }

        /// <summary>
        /// Holds an integer like every other point, so a textual packrun name cannot be stored
        /// here; Convert.ToInt32 throws FormatException on non-numeric text.
        /// </summary>
        private int? m_currentPackrunNamePoint;
        public int? CurrentPackrunNamePoint
        {
            get
            {
                return m_currentPackrunNamePoint;
            }
            private set
            {
                m_currentPackrunNamePoint = value;
            }
        }

        private int? m_nextPackrunNamePoint;
        public int? NextPackrunNamePoint
        {
            get
            {
                return m_nextPackrunNamePoint;
            }
            private set
            {
                m_nextPackrunNamePoint = value;
            }
        }

        /// <summary>
        /// The six percentage points map one to one onto class1_, class2_, class3_, undersize_,
        /// waste_ and total_reject_percentage_point; none is derived from the others, so the total
        /// is whatever the JSON gives.
        /// </summary>
        private int? m_class1PercentagePoint;
        public int? Class1PercentagePoint
        {
            get
            {
                return m_class1PercentagePoint;
            }
            private set
            {
                m_class1PercentagePoint = value;
            }
        }

        private int? m_class2PercentagePoint;
        public int? Class2PercentagePoint
        {
            get
            {
                return m_class2PercentagePoint;
            }
            private set
            {
                m_class2PercentagePoint = value;
            }
        }

        private int? m_class3PercentagePoint;
        public int? Class3PercentagePoint
        {
            get
            {
                return m_class3PercentagePoint;
            }
            private set
            {
                m_class3PercentagePoint = value;
            }
        }

        private int? m_undersizePercentagePoint;
        public int? UndersizePercentagePoint
        {
            get
            {
                return m_undersizePercentagePoint;
            }
            private set
            {
                m_undersizePercentagePoint = value;
            }
        }

        private int? m_wastePercentagePoint;
        public int? WastePercentagePoint
        {
            get
            {
                return m_wastePercentagePoint;
            }
            private set
            {
                m_wastePercentagePoint = value;
            }
        }

        private int? m_totalRejectPercentagePoint;
        public int? TotalRejectPercentagePoint
        {
            get
            {
                return m_totalRejectPercentagePoint;
            }
            private set
            {
                m_totalRejectPercentagePoint = value;
            }
        }

        /// <summary>
        /// Weight points follow the same pattern as the percentage points with the _weight_point
        /// suffix, and are likewise copied, not computed.
        /// </summary>
        private int? m_class1WeightPoint;
        public int? Class1WeightPoint
        {
            get
            {
                return m_class1WeightPoint;
            }
            private set
            {
                m_class1WeightPoint = value;
            }
        }

        private int? m_class2WeightPoint;
        public int? Class2WeightPoint
        {
            get
            {
                return m_class2WeightPoint;
            }
            private set
            {
                m_class2WeightPoint = value;
            }
        }

        private int? m_class3WeightPoint;
        public int? Class3WeightPoint
        {
            get
            {
                return m_class3WeightPoint;
            }
            private set
            {
                m_class3WeightPoint = value;
            }
        }

        private int? m_undersizeWeightPoint;
        public int? UndersizeWeightPoint
        {
            get
            {
                return m_undersizeWeightPoint;
            }
            private set
            {
                m_undersizeWeightPoint = value;
            }
        }

        private int? m_wasteWeightPoint;
        public int? WasteWeightPoint
        {
            get
            {
                return m_wasteWeightPoint;
            }
            private set
            {
                m_wasteWeightPoint = value;
            }
        }

        private int? m_totalRejectWeightPoint;
        public int? TotalRejectWeightPoint
        {
            get
            {
                return m_totalRejectWeightPoint;
            }
            private set
            {
                m_totalRejectWeightPoint = value;
            }
        }


        /// <summary>
        /// Read from the top-level line_status_point key, separately from the two status points
        /// inside settings.
        /// </summary>
        private int? m_lineStatusPoint;
        public int? LineStatusPoint
        {
            get
            {
                return m_lineStatusPoint;
            }
            private set
            {
                m_lineStatusPoint = value;
            }
        }


        /// <summary>
        /// An integer, not a DateTime; the JSON value must be a number or numeric string, as it
        /// passes through Convert.ToInt32 like every other point.
        /// </summary>
        private int? m_currentPackrunStartTimestampPoint;
        public int? CurrentPackrunStartTimestampPoint
        {
            get
            {
                return m_currentPackrunStartTimestampPoint;
            }
            private set
            {
                m_currentPackrunStartTimestampPoint = value;
            }
        }


        /// <summary>
        /// Also an integer, taken from current_packrun_estimated_finish_point; no time arithmetic
        /// is done on it here.
        /// </summary>
        private int? m_currentPackrunEstimatedFinishPoint;
        public int? CurrentPackrunEstimatedFinishPoint
        {
            get
            {
                return m_currentPackrunEstimatedFinishPoint;
            }
            private set
            {
                m_currentPackrunEstimatedFinishPoint = value;
            }
        }


        /// <summary>
        /// Start-next and finish-current points are plain integers like the rest; nothing in this
        /// class acts on them.
        /// </summary>
        private int? m_startNextPackrunPoint;
        public int? StartNextPackrunPoint
        {
            get
            {
                return m_startNextPackrunPoint;
            }
            private set
            {
                m_startNextPackrunPoint = value;
            }
        }

        private int? m_finishCurrentPackrunPoint;
        public int? FinishCurrentPackrunPoint
        {
            get
            {
                return m_finishCurrentPackrunPoint;
            }
            private set
            {
                m_finishCurrentPackrunPoint = value;
            }
        }

        /// <summary>
        /// Allocated and remaining bin points are stored independently; no relation between them is
        /// checked.
        /// </summary>
        private int? m_currentPackrunAllocatedBinsPoint;
        public int? CurrentPackrunAllocatedBinsPoint
        {
            get
            {
                return m_currentPackrunAllocatedBinsPoint;
            }
            private set
            {
                m_currentPackrunAllocatedBinsPoint = value;
            }
        }

        private int? m_currentPackrunBinsRemainingPoint;
        public int? CurrentPackrunBinsRemainingPoint
        {
            get
            {
                return m_currentPackrunBinsRemainingPoint;
            }
            private set
            {
                m_currentPackrunBinsRemainingPoint = value;
            }
        }

        /// <summary>
        /// Grower name and code points are integers read the same way as the packrun name points,
        /// not strings.
        /// </summary>
        private int? m_currentPackrunGrowerNamePoint;
        public int? CurrentPackrunGrowerNamePoint
        {
            get
            {
                return m_currentPackrunGrowerNamePoint;
            }
            private set
            {
                m_currentPackrunGrowerNamePoint = value;
            }
        }

        private int? m_currentPackrunGrowerCodePoint;
        public int? CurrentPackrunGrowerCodePoint
        {
            get
            {
                return m_currentPackrunGrowerCodePoint;
            }
            private set
            {
                m_currentPackrunGrowerCodePoint = value;
            }
        }

        /// <summary>
        /// Returns null for a null object, fewer than two properties or a missing "id"; otherwise
        /// builds the line in one pass, testing each key for presence and converting its JValue
        /// with Convert.ToInt32. A present key holding an object or array throws
        /// InvalidCastException, a number beyond Int32 throws OverflowException, and JSON null
        /// converts to 0 rather than leaving the property null.
        /// </summary>
        public static PackingLine FromJSON(JObject json)
        {
            // Count >= 2 means an object holding only "id" is rejected: {"id": 4} returns null
            // while {"id": 4, "name": "A"} yields a line.
            if (json != null && json.Count >= 2 && json["id"] != null)
            {
                // Convert.ToInt32 also accepts numeric strings, so "id": "7" gives 7, and a
                // fractional number rounds to the nearest integer with ties to even, so 2.5 gives
                // 2.
                PackingLine line = new PackingLine
                {
                    ID = Convert.ToInt32(((JValue)json["id"]).Value)
                };

                // Convert.ToString turns a numeric name such as 12 into "12" instead of rejecting
                // it.
                if(json["name"] != null)
                {
                    line.Name = Convert.ToString(((JValue)json["name"]).Value);
                }

                // The is JObject test skips a settings value that is an array, string or JSON
                // null, leaving both settings-based points null instead of throwing.
                if(json["settings"] != null && json["settings"] is JObject)
                {
                    JObject settings = json["settings"] as JObject;

                    if(settings["line_running_status_point"] != null)
                    {
                        line.LineRunningStatusPoint = Convert.ToInt32(((JValue)settings["line_running_status_point"]).Value);
                    }

                    if (settings["line_packing_status_point"] != null)
                    {
                        line.LinePackingStatusPoint = Convert.ToInt32(((JValue)settings["line_packing_status_point"]).Value);
                    }
                }


                // From here on every key is read from the top level of json, not from settings.
                if (json["current_packrun_id_point"] != null)
                {
                    line.CurrentPackrunIdPoint = Convert.ToInt32(((JValue)json["current_packrun_id_point"]).Value);
                }

                if (json["next_packrun_id_point"] != null)
                {
                    line.NextPackrunIdPoint = Convert.ToInt32(((JValue)json["next_packrun_id_point"]).Value);
                }

                if (json["current_packrun_name_point"] != null)
                {
                    line.CurrentPackrunNamePoint = Convert.ToInt32(((JValue)json["current_packrun_name_point"]).Value);
                }

                if (json["next_packrun_name_point"] != null)
                {
                    line.NextPackrunNamePoint = Convert.ToInt32(((JValue)json["next_packrun_name_point"]).Value);
                }


                // Each block below repeats the same presence test and Int32 conversion; a new
                // point needs a field, a property with a private setter and one such block here.
                if (json["class1_percentage_point"] != null)
                {
                    line.Class1PercentagePoint = Convert.ToInt32(((JValue)json["class1_percentage_point"]).Value);
                }

                if (json["class2_percentage_point"] != null)
                {
                    line.Class2PercentagePoint = Convert.ToInt32(((JValue)json["class2_percentage_point"]).Value);
                }

                if (json["class3_percentage_point"] != null)
                {
                    line.Class3PercentagePoint = Convert.ToInt32(((JValue)json["class3_percentage_point"]).Value);
                }

                if (json["undersize_percentage_point"] != null)
                {
                    line.UndersizePercentagePoint = Convert.ToInt32(((JValue)json["undersize_percentage_point"]).Value);
                }

                if (json["waste_percentage_point"] != null)
                {
                    line.WastePercentagePoint = Convert.ToInt32(((JValue)json["waste_percentage_point"]).Value);
                }

                if (json["total_reject_percentage_point"] != null)
                {
                    line.TotalRejectPercentagePoint = Convert.ToInt32(((JValue)json["total_reject_percentage_point"]).Value);
                }


                if (json["class1_weight_point"] != null)
                {
                    line.Class1WeightPoint = Convert.ToInt32(((JValue)json["class1_weight_point"]).Value);
                }

                if (json["class2_weight_point"] != null)
                {
                    line.Class2WeightPoint = Convert.ToInt32(((JValue)json["class2_weight_point"]).Value);
                }

                if (json["class3_weight_point"] != null)
                {
                    line.Class3WeightPoint = Convert.ToInt32(((JValue)json["class3_weight_point"]).Value);
                }

                if (json["undersize_weight_point"] != null)
                {
                    line.UndersizeWeightPoint = Convert.ToInt32(((JValue)json["undersize_weight_point"]).Value);
                }

                if (json["waste_weight_point"] != null)
                {
                    line.WasteWeightPoint = Convert.ToInt32(((JValue)json["waste_weight_point"]).Value);
                }

                if (json["total_reject_weight_point"] != null)
                {
                    line.TotalRejectWeightPoint = Convert.ToInt32(((JValue)json["total_reject_weight_point"]).Value);
                }


                if (json["line_status_point"] != null)
                {
                    line.LineStatusPoint = Convert.ToInt32(((JValue)json["line_status_point"]).Value);
                }

                if (json["current_packrun_start_timestamp_point"] != null)
                {
                    line.CurrentPackrunStartTimestampPoint = Convert.ToInt32(((JValue)json["current_packrun_start_timestamp_point"]).Value);
                }

                if (json["current_packrun_estimated_finish_point"] != null)
                {
                    line.CurrentPackrunEstimatedFinishPoint = Convert.ToInt32(((JValue)json["current_packrun_estimated_finish_point"]).Value);
                }

                if (json["start_next_packrun_point"] != null)
                {
                    line.StartNextPackrunPoint = Convert.ToInt32(((JValue)json["start_next_packrun_point"]).Value);
                }

                if (json["finish_current_packrun_point"] != null)
                {
                    line.FinishCurrentPackrunPoint = Convert.ToInt32(((JValue)json["finish_current_packrun_point"]).Value);
                }

                if (json["current_packrun_allocated_bins_point"] != null)
                {
                    line.CurrentPackrunAllocatedBinsPoint = Convert.ToInt32(((JValue)json["current_packrun_allocated_bins_point"]).Value);
                }

                if (json["current_packrun_bins_remaining_point"] != null)
                {
                    line.CurrentPackrunBinsRemainingPoint = Convert.ToInt32(((JValue)json["current_packrun_bins_remaining_point"]).Value);
                }

                if (json["current_packrun_grower_name_point"] != null)
                {
                    line.CurrentPackrunGrowerNamePoint = Convert.ToInt32(((JValue)json["current_packrun_grower_name_point"]).Value);
                }

                if (json["current_packrun_grower_code_point"] != null)
                {
                    line.CurrentPackrunGrowerCodePoint = Convert.ToInt32(((JValue)json["current_packrun_grower_code_point"]).Value);
                }

                // Keys not tested above are ignored, so extra JSON properties never affect the
                // result.
                return line;
            }

            // Null is the only signal of the three rejection cases; FromJSON does not throw for
            // them.
            return null;
        }
    }
}
