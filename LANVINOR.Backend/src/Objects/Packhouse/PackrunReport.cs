/*
 * Turns a Newtonsoft JSON tree into a packrun report object. PackrunReport.FromJSON reads the
 * "packrun_report" object and fills the header fields directly. It hands each of the five grade
 * sections to ClassData.FromJSON, which passes each category entry to CategoryTotalsData.FromJSON.
 * Sizer batch, reject bin scale and bin tip records are built inline. Optional values stay null
 * when their key is absent, and collections start empty and are replaced rather than left null.
 * Malformed values are not caught, so a bad field ends the whole parse with an exception.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANVINOR.Backend.Objects.Packhouse
{
    /// <summary>
    /// Holds one packrun's parsed results. Every property setter is private, and FromJSON is the
    /// only code here that assigns them, so callers read a report rather than build one.
    /// </summary>
    public class PackrunReport
    {
        /// <summary>
        /// Unknown is member 0, so a report gets it both when "state" is absent and when the string
        /// is not one of the three known words.
        /// </summary>
        public enum enPackrunState
        {
            Unknown,
            Created,
            Started,
            Finished
        }

        /// <summary>
        /// Grade of a reject bin scale reading, matched from the reading's "type" string. Unknown
        /// is member 0 and is also BinScaleWeightData's initializer, so it covers both a missing
        /// type and an unrecognised one. The five named members line up with the report's five
        /// ClassData sections.
        /// </summary>
        public enum enClassType
        {
            Unknown,
            Class1,
            Class2,
            Class3,
            Undersize,
            Waste
        }

        /// <summary>
        /// Totals for one grade section. The numeric members are nullable so that a key missing
        /// from the JSON stays null instead of reading as zero.
        /// </summary>
        public class ClassData
        {
            /// <summary>
            /// Starts as an empty dictionary. When "category_totals" is an object, FromJSON
            /// replaces it with a new dictionary rather than merging into it.
            /// </summary>
            public Dictionary<string, CategoryTotalsData> CategoryTotals = new Dictionary<string, CategoryTotalsData>();
            public double? AverageFruitSize;
            public double? AverageFruitWeight;
            public double? AverageTrayWeight;
            public int? TotalFruitCount;
            public double? TotalTrayDistribution;
            /// <summary>
            /// Tray figures are doubles, so fractional tray counts survive parsing; TotalFruitCount
            /// is the only integer total here.
            /// </summary>
            public double? TotalTrays;
            public double? TotalWeight;
            public double? TotalWeightDistribution;

            /// <summary>
            /// Returns null for a null or empty object, so a section written as {} leaves the
            /// report's property null. Any key that is present must hold a JSON scalar: an object
            /// or array there makes the as JValue cast null, and .Value then throws
            /// NullReferenceException.
            /// </summary>
            public static ClassData FromJSON(JObject json)
            {
                if (json != null && json.Count > 0)
                {
                    ClassData ret = new ClassData();

                    // If "category_totals" is an array or a scalar, it is skipped without error
                    // and CategoryTotals keeps its empty default.
                    if (json["category_totals"] != null && json["category_totals"] as JObject != null)
                    {
                        JObject ct = json["category_totals"] as JObject;
                        // Keys are the JSON property names, not each entry's own "name" field. The
                        // two can differ, and nothing here compares them.
                        Dictionary<string, PackrunReport.CategoryTotalsData> categoryTotals = new Dictionary<string, PackrunReport.CategoryTotalsData>();
                        List<String> names = ct.Properties().Select(p => p.Name).ToList();
                        foreach (String name in names)
                        {
                            // Entries that are not objects are dropped without error. So are
                            // entries that CategoryTotalsData.FromJSON rejects because they are
                            // empty or lack "name".
                            if (ct[name] != null && ct[name] as JObject != null) 
                            { 
                                PackrunReport.CategoryTotalsData category = PackrunReport.CategoryTotalsData.FromJSON(ct[name] as JObject);
                                if (category != null)
                                {
                                    // Keeps the first entry if a name repeats, so Add cannot throw
                                    // on a duplicate key.
                                    if (!categoryTotals.ContainsKey(name))
                                    {
                                        categoryTotals.Add(name, category);
                                    }
                                }
                            }
                        }
                        ret.CategoryTotals = categoryTotals;
                    }
                    
                    if (json["total_weight"] != null)
                    {
                        // A numeric string such as "12.5" is also accepted and is parsed with the
                        // current culture. A non-numeric string throws FormatException.
                        ret.TotalWeight = Convert.ToDouble((json["total_weight"] as JValue).Value);
                    }
                    if (json["total_weight_distribution"] != null)
                    {
                        ret.TotalWeightDistribution = Convert.ToDouble((json["total_weight_distribution"] as JValue).Value);
                    }
                    if (json["total_trays"] != null)
                    {
                        ret.TotalTrays = Convert.ToDouble((json["total_trays"] as JValue).Value);
                    }
                    if (json["average_tray_weight"] != null)
                    {
                        ret.AverageTrayWeight = Convert.ToDouble((json["average_tray_weight"] as JValue).Value);
                    }
                    if (json["total_tray_distribution"] != null)
                    {
                        ret.TotalTrayDistribution = Convert.ToDouble((json["total_tray_distribution"] as JValue).Value);
                    }
                    if (json["total_fruit_count"] != null)
                    {
                        // Newtonsoft stores JSON integers as Int64, and Convert.ToInt32 throws
                        // OverflowException above 2147483647. Fractions are rounded to the nearest
                        // even number, so 12.5 becomes 12 and 13.5 becomes 14.
                        ret.TotalFruitCount = Convert.ToInt32((json["total_fruit_count"] as JValue).Value);
                    }
                    if (json["average_fruit_weight"] != null)
                    {
                        ret.AverageFruitWeight = Convert.ToDouble((json["average_fruit_weight"] as JValue).Value);
                    }
                    if (json["average_fruit_size"] != null)
                    {
                        ret.AverageFruitSize = Convert.ToDouble((json["average_fruit_size"] as JValue).Value);
                    }
                    return ret;
                }
                return null;
            }
        }

        /// <summary>
        /// Totals for one named category within a grade section. Size and FruitCount are whole
        /// numbers and the rest are doubles.
        /// </summary>
        public class CategoryTotalsData
        {
            public string Name;
            public int? Size;
            public double? Weight;
            public double? WeightDistribution;
            public double? Trays;
            public double? TrayDistribution;
            public double? AverageTrayWeight;
            public int? FruitCount;

            /// <summary>
            /// Returns null for a null or empty object, or when "name" is missing; ClassData then
            /// skips the entry. Every other key is optional and stays null when absent.
            /// </summary>
            public static CategoryTotalsData FromJSON(JObject json)
            {
                if (json != null && json.Count > 0)
                {
                    if (json["name"] != null)
                    {
                        // An explicit "name": null yields an empty string, because
                        // Convert.ToString on a null object returns String.Empty, so such a
                        // category is still kept.
                        CategoryTotalsData ret = new CategoryTotalsData() { Name = Convert.ToString((json["name"] as JValue).Value) };
                        if (json["size"] != null)
                        {
                            // Rounds like the integer totals in ClassData: 7.5 becomes 8 and 6.5
                            // becomes 6.
                            ret.Size = Convert.ToInt32((json["size"] as JValue).Value);
                        }
                        if (json["weight"] != null)
                        {
                            ret.Weight = Convert.ToDouble((json["weight"] as JValue).Value);
                        }
                        if (json["trays"] != null)
                        {
                            ret.Trays = Convert.ToDouble((json["trays"] as JValue).Value);
                        }
                        if (json["fruit_count"] != null)
                        {
                            ret.FruitCount = Convert.ToInt32((json["fruit_count"] as JValue).Value);
                        }
                        if (json["weight_distribution"] != null)
                        {
                            ret.WeightDistribution = Convert.ToDouble((json["weight_distribution"] as JValue).Value);
                        }
                        if (json["tray_distribution"] != null)
                        {
                            ret.TrayDistribution = Convert.ToDouble((json["tray_distribution"] as JValue).Value);
                        }
                        if (json["average_tray_weight"] != null)
                        {
                            ret.AverageTrayWeight = Convert.ToDouble((json["average_tray_weight"] as JValue).Value);
                        }
                        return ret;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// One entry from "sizer_batches". All six fields come from required JSON keys, so a batch
        /// missing any of them makes FromJSON throw.
        /// </summary>
        public class SizerBatchData
        {
            public Guid ID;
            public string Name;
            public DateTime CreatedTimestamp;
            public int SizerID;
            public string SizerName;
            public string SizerType;
        }

        /// <summary>
        /// One reject bin scale reading. Type has a default so that a reading without "type" still
        /// has a defined grade; every other field comes from a required key.
        /// </summary>
        public class BinScaleWeightData
        {
            public Guid ID;
            public enClassType Type = enClassType.Unknown;
            public DateTime Timestamp;
            public double Weight;
            public int ScaleID;
            public string ScaleName;
        }

        /// <summary>
        /// One tipped bin. Only BinNumber is required. The empty and full readings and their times
        /// are nullable, so either side can be absent on its own.
        /// </summary>
        public class BinTipWeightData
        {
            public int BinNumber;
            public double? EmptyWeight;
            public DateTime? EmptyTimestamp;
            public double? FullWeight;
            public DateTime? FullTimestamp;
            public double? NetWeight;
        }

        private Guid m_id;
        public Guid ID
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

        private int m_seasonId;
        public int SeasonID
        {
            get
            {
                return m_seasonId;
            }
            private set
            {
                m_seasonId = value;
            }
        }

        private int m_lineId;
        public int LineID
        {
            get
            {
                return m_lineId;
            }
            private set
            {
                m_lineId = value;
            }
        }

        private String m_packrunCode;
        public String PackrunCode
        {
            get
            {
                return m_packrunCode;
            }
            private set
            {
                m_packrunCode = value;
            }
        }

        private int m_varietyId;
        public int VarietyID
        {
            get
            {
                return m_varietyId;
            }
            private set
            {
                m_varietyId = value;
            }
        }

        /// <summary>
        /// Null only when "start_timestamp" is absent. Nothing checks it against State or
        /// FinishTimestamp, so a finish earlier than a start is kept as given.
        /// </summary>
        private DateTime? m_startTimestamp;
        public DateTime? StartTimestamp
        {
            get
            {
                return m_startTimestamp;
            }
            private set
            {
                m_startTimestamp = value;
            }
        }

        private DateTime? m_finishTimestamp;
        public DateTime? FinishTimestamp
        {
            get
            {
                return m_finishTimestamp;
            }
            private set
            {
                m_finishTimestamp = value;
            }
        }

        private enPackrunState m_state;
        public enPackrunState State
        {
            get
            {
                return m_state;
            }
            private set
            {
                m_state = value;
            }
        }

        /// <summary>
        /// Each of the five grade sections stays null unless its JSON key holds a non-empty object,
        /// so callers must null-check before reading totals.
        /// </summary>
        private ClassData m_class1;
        public ClassData Class1
        {
            get
            {
                return m_class1;
            }
            private set
            {
                m_class1 = value;
            }
        }

        private ClassData m_class2;
        public ClassData Class2
        {
            get
            {
                return m_class2;
            }
            private set
            {
                m_class2 = value;
            }
        }

        private ClassData m_class3;
        public ClassData Class3
        {
            get
            {
                return m_class3;
            }
            private set
            {
                m_class3 = value;
            }
        }

        private ClassData m_undersize;
        public ClassData Undersize
        {
            get
            {
                return m_undersize;
            }
            private set
            {
                m_undersize = value;
            }
        }

        private ClassData m_waste;
        public ClassData Waste
        {
            get
            {
                return m_waste;
            }
            private set
            {
                m_waste = value;
            }
        }

        /// <summary>
        /// Initialised here so it is never null, and FromJSON only adds to it. The getter hands out
        /// the live dictionary, so a caller can still change its entries despite the private
        /// setter.
        /// </summary>
        private Dictionary<Guid, SizerBatchData> m_sizerBatches = new Dictionary<Guid, SizerBatchData>();
        public Dictionary<Guid, SizerBatchData> SizerBatches
        {
            get
            {
                return m_sizerBatches;
            }
            private set
            {
                m_sizerBatches = value;
            }
        }

        /// <summary>
        /// Starts empty. It is swapped for a freshly built list only when "reject_bins.weights" is
        /// an array; otherwise it stays empty and is never null.
        /// </summary>
        private List<BinScaleWeightData> m_binScaleWeights = new List<BinScaleWeightData>();
        public List<BinScaleWeightData> BinScaleWeights
        {
            get
            {
                return m_binScaleWeights;
            }
            private set
            {
                m_binScaleWeights = value;
            }
        }

        /// <summary>
        /// The bin scale aggregates are copied from "reject_bins" as supplied, not recomputed from
        /// BinScaleWeights, so they can disagree with the list's count or average.
        /// </summary>
        private int? m_binScaleTotalBinsWeighed;
        public int? BinScaleTotalBinsWeighed
        {
            get
            {
                return m_binScaleTotalBinsWeighed;
            }
            private set
            {
                m_binScaleTotalBinsWeighed = value;
            }
        }

        private double? m_binScaleAverageNetWeight;
        public double? BinScaleAverageNetWeight
        {
            get
            {
                return m_binScaleAverageNetWeight;
            }
            private set
            {
                m_binScaleAverageNetWeight = value;
            }
        }

        private double? m_binScaleBinsWeighedPerHour;
        public double? BinScaleBinsWeighedPerHour
        {
            get
            {
                return m_binScaleBinsWeighedPerHour;
            }
            private set
            {
                m_binScaleBinsWeighedPerHour = value;
            }
        }

        /// <summary>
        /// Starts empty and is replaced only when "bin_tip.weights" is an array.
        /// </summary>
        private List<BinTipWeightData> m_binTipWeights = new List<BinTipWeightData>();
        public List<BinTipWeightData> BinTipWeights
        {
            get
            {
                return m_binTipWeights;
            }
            private set
            {
                m_binTipWeights = value;
            }
        }

        /// <summary>
        /// All bin tip aggregates are read from "bin_tip" as given; none is derived here from
        /// BinTipWeights.
        /// </summary>
        private double? m_binTipAverageEmptyWeight;
        public double? BinTipAverageEmptyWeight
        {
            get
            {
                return m_binTipAverageEmptyWeight;
            }
            private set
            {
                m_binTipAverageEmptyWeight = value;
            }
        }

        private double? m_binTipAverageFullWeight;
        public double? BinTipAverageFullWeight
        {
            get
            {
                return m_binTipAverageFullWeight;
            }
            private set
            {
                m_binTipAverageFullWeight = value;
            }
        }

        private double? m_binTipAverageNetWeight;
        public double? BinTipAverageNetWeight
        {
            get
            {
                return m_binTipAverageNetWeight;
            }
            private set
            {
                m_binTipAverageNetWeight = value;
            }
        }

        private double? m_binTipBinsTippedPerHour;
        public double? BinTipBinsTippedPerHour
        {
            get
            {
                return m_binTipBinsTippedPerHour;
            }
            private set
            {
                m_binTipBinsTippedPerHour = value;
            }
        }

        private int? m_binTipTotalBinsTipped;
        public int? BinTipTotalBinsTipped
        {
            get
            {
                return m_binTipTotalBinsTipped;
            }
            private set
            {
                m_binTipTotalBinsTipped = value;
            }
        }

        private int? m_binTipTotalEmptyBinsWeighed;
        public int? BinTipTotalEmptyBinsWeighed
        {
            get
            {
                return m_binTipTotalEmptyBinsWeighed;
            }
            private set
            {
                m_binTipTotalEmptyBinsWeighed = value;
            }
        }

        private double? m_binTipTotalEmptyWeight;
        public double? BinTipTotalEmptyWeight
        {
            get
            {
                return m_binTipTotalEmptyWeight;
            }
            private set
            {
                m_binTipTotalEmptyWeight = value;
            }
        }

        private int? m_binTipTotalFullBinsWeighed;
        public int? BinTipTotalFullBinsWeighed
        {
            get
            {
                return m_binTipTotalFullBinsWeighed;
            }
            private set
            {
                m_binTipTotalFullBinsWeighed = value;
            }
        }

        private double? m_binTipTotalFullWeight;
        public double? BinTipTotalFullWeight
        {
            get
            {
                return m_binTipTotalFullWeight;
            }
            private set
            {
                m_binTipTotalFullWeight = value;
            }
        }

        private double? m_binTipTotalNetWeight;
        public double? BinTipTotalNetWeight
        {
            get
            {
                return m_binTipTotalNetWeight;
            }
            private set
            {
                m_binTipTotalNetWeight = value;
            }
        }

        /// <summary>
        /// Report-level totals read from the top of "packrun_report". They are separate from the
        /// per-class totals in Class1 to Waste and are not summed from them.
        /// </summary>
        private double? m_totalWeight;
        public double? TotalWeight
        {
            get
            {
                return m_totalWeight;
            }
            private set
            {
                m_totalWeight = value;
            }
        }

        private double? m_totalWeightDistribution;
        public double? TotalWeightDistribution
        {
            get
            {
                return m_totalWeightDistribution;
            }
            private set
            {
                m_totalWeightDistribution = value;
            }
        }

        private double? m_totalRejectWeight;
        public double? TotalRejectWeight
        {
            get
            {
                return m_totalRejectWeight;
            }
            private set
            {
                m_totalRejectWeight = value;
            }
        }

        private int? m_totalFruitCount;
        public int? TotalFruitCount
        {
            get
            {
                return m_totalFruitCount;
            }
            private set
            {
                m_totalFruitCount = value;
            }
        }

        private double? m_totalTrays;
        public double? TotalTrays
        {
            get
            {
                return m_totalTrays;
            }
            private set
            {
                m_totalTrays = value;
            }
        }

        private double? m_packedTraysPerHour;
        public double? PackedTraysPerHour
        {
            get
            {
                return m_packedTraysPerHour;
            }
            private set
            {
                m_packedTraysPerHour = value;
            }
        }

        private double? m_packedTraysPerBin;
        public double? PackedTraysPerBin
        {
            get
            {
                return m_packedTraysPerBin;
            }
            private set
            {
                m_packedTraysPerBin = value;
            }
        }

        /// <summary>
        /// Stored exactly as the JSON gives it, with no conversion applied here.
        /// </summary>
        private double? m_recoveryRate;
        public double? RecoveryRate
        {
            get
            {
                return m_recoveryRate;
            }
            private set
            {
                m_recoveryRate = value;
            }
        }

        private double? m_rejectRate;
        public double? RejectRate
        {
            get
            {
                return m_rejectRate;
            }
            private set
            {
                m_rejectRate = value;
            }
        }

        /// <summary>
        /// Non-nullable, so a missing "total_run_seconds" leaves TimeSpan.Zero. That cannot be told
        /// apart from a run reported as 0 seconds.
        /// </summary>
        private TimeSpan m_totalRunTime;
        public TimeSpan TotalRunTime
        {
            get
            {
                return m_totalRunTime;
            }
            private set
            {
                m_totalRunTime = value;
            }
        }

        /// <summary>
        /// Returns null when "packrun_report" is missing or not an object, or when it has no "id".
        /// Header keys are required and throw if absent. Section keys are optional and are skipped
        /// when missing or of the wrong shape. Nothing catches the exceptions from malformed
        /// values, so one bad field aborts the parse instead of yielding a partial report.
        /// </summary>
        public static PackrunReport FromJSON(JObject json)
        {
            // The whole report must sit under a "packrun_report" object; a root that carries only
            // "packrun_report" is enough. A null root returns null.
            if (json != null && json["packrun_report"] != null)
            {
                // A "packrun_report" that is an array or scalar becomes null here and falls
                // through to the final return null.
                JObject packrun = json["packrun_report"] as JObject;
                if (packrun != null && packrun["id"] != null)
                {
                    // Once "id" exists, season_id, line_id, packrun_code and variety_id are
                    // required too: a missing one makes the as JValue cast null, and .Value throws
                    // NullReferenceException. Guid.Parse throws FormatException on a malformed id,
                    // and also on an explicit null, which reads as an empty string.
                    PackrunReport ret = new PackrunReport()
                    {
                        ID = Guid.Parse(Convert.ToString((packrun["id"] as JValue).Value)),
                        SeasonID = Convert.ToInt32((packrun["season_id"] as JValue).Value),
                        LineID = Convert.ToInt32((packrun["line_id"] as JValue).Value),
                        PackrunCode = Convert.ToString((packrun["packrun_code"] as JValue).Value),
                        VarietyID = Convert.ToInt32((packrun["variety_id"] as JValue).Value)
                    };

                    if (packrun["start_timestamp"] != null)
                    {
                        // Newtonsoft may already have turned an ISO-8601 string into a DateTime
                        // while reading, and Convert.ToDateTime passes that through. Any other
                        // string is parsed with the current culture. An explicit null becomes
                        // DateTime.MinValue, not null.
                        ret.StartTimestamp = Convert.ToDateTime((packrun["start_timestamp"] as JValue).Value);
                    }
                    if (packrun["finish_timestamp"] != null)
                    {
                        ret.FinishTimestamp = Convert.ToDateTime((packrun["finish_timestamp"] as JValue).Value);
                    }
                    if (packrun["state"] != null)
                    {
                        // The string is lowercased first, so "Started" and "STARTED" both map to
                        // Started. Any other text maps to Unknown, including the empty string an
                        // explicit null produces.
                        switch (Convert.ToString((packrun["state"] as JValue).Value).ToLower())
                        {
                            case "created":
                                ret.State = enPackrunState.Created;
                                break;

                            case "started":
                                ret.State = enPackrunState.Started;
                                break;

                            case "finished":
                                ret.State = enPackrunState.Finished;
                                break;

                            default:
                                ret.State = enPackrunState.Unknown;
                                break;
                        }
                    }
                    // An empty class object makes ClassData.FromJSON return null, so the property
                    // stays null exactly as when the key is missing.
                    if (packrun["class1"] != null && packrun["class1"] as JObject != null)
                    {
                        ClassData class1 = ClassData.FromJSON(packrun["class1"] as JObject);
                        if (class1 != null)
                        {
                            ret.Class1 = class1;
                        }
                    }
                    if (packrun["class2"] != null && packrun["class2"] as JObject != null)
                    {
                        ClassData class2 = ClassData.FromJSON(packrun["class2"] as JObject);
                        if (class2 != null)
                        {
                            ret.Class2 = class2;
                        }
                    }
                    if (packrun["class3"] != null && packrun["class3"] as JObject != null)
                    {
                        ClassData class3 = ClassData.FromJSON(packrun["class3"] as JObject);
                        if (class3 != null)
                        {
                            ret.Class3 = class3;
                        }
                    }
                    if (packrun["undersize"] != null && packrun["undersize"] as JObject != null)
                    {
                        ClassData undersize = ClassData.FromJSON(packrun["undersize"] as JObject);
                        if (undersize != null)
                        {
                            ret.Undersize = undersize;
                        }
                    }
                    if (packrun["waste"] != null && packrun["waste"] as JObject != null)
                    {
                        ClassData waste = ClassData.FromJSON(packrun["waste"] as JObject);
                        if (waste != null)
                        {
                            ret.Waste = waste;
                        }
                    }
                    // Each property name must parse as a GUID; names that don't are skipped
                    // without error.
                    if (packrun["sizer_batches"] != null && packrun["sizer_batches"] as JObject != null)
                    {
                        JObject sizerBatches = packrun["sizer_batches"] as JObject;
                        List<String> ids = sizerBatches.Properties().Select(p => p.Name).ToList();
                        foreach (String id in ids)
                        {
                            Guid g;
                            // Guid.TryParse accepts several layouts, so braced, upper-case and
                            // hyphen-free spellings of one GUID all give the same key g. The
                            // ContainsKey check below then keeps only the first of them.
                            if (Guid.TryParse(id, out g))
                            {
                                if (sizerBatches[id] != null)
                                {
                                    // The value must be an object holding all six keys. A
                                    // non-object makes sizerBatch null, so the next indexer throws
                                    // NullReferenceException, and a missing key throws at .Value.
                                    JObject sizerBatch = sizerBatches[id] as JObject;
                                    // The batch's own ID comes from "batch_id" and is never
                                    // compared with the dictionary key g, so the two may differ.
                                    SizerBatchData sizer = new SizerBatchData()
                                    {
                                        ID = Guid.Parse(Convert.ToString((sizerBatch["batch_id"] as JValue).Value)),
                                        Name = Convert.ToString((sizerBatch["batch_name"] as JValue).Value),
                                        CreatedTimestamp = Convert.ToDateTime((sizerBatch["created_timestamp"] as JValue).Value),
                                        SizerID = Convert.ToInt32((sizerBatch["sizer_id"] as JValue).Value),
                                        SizerName = Convert.ToString((sizerBatch["sizer_name"] as JValue).Value),
                                        SizerType = Convert.ToString((sizerBatch["sizer_type"] as JValue).Value)
                                    };
                                    if (!ret.SizerBatches.ContainsKey(g))
                                    {
                                        ret.SizerBatches.Add(g, sizer);
                                    }
                                }
                            }
                        }
                    }
                    if (packrun["reject_bins"] != null && packrun["reject_bins"] as JObject != null)
                    {
                        JObject rejectBins = packrun["reject_bins"] as JObject;
                        if (rejectBins["weights"] != null && rejectBins["weights"] as JArray != null)
                        {
                            List<BinScaleWeightData> weights = new List<BinScaleWeightData>();
                            // Children<JObject>() yields only object elements, so numbers, strings
                            // or nulls inside the array are skipped rather than failing the loop.
                            foreach(JObject weightData in (rejectBins["weights"] as JArray).Children<JObject>())
                            {
                                // weight_id, timestamp, weight, scale_id and scale_name are all
                                // required for each reading; a missing one throws and aborts the
                                // whole report.
                                BinScaleWeightData weight = new BinScaleWeightData()
                                {
                                    ID = Guid.Parse(Convert.ToString((weightData["weight_id"] as JValue).Value)),
                                    Timestamp = Convert.ToDateTime((weightData["timestamp"] as JValue).Value),
                                    Weight = Convert.ToDouble((weightData["weight"] as JValue).Value),
                                    ScaleID = Convert.ToInt32((weightData["scale_id"] as JValue).Value),
                                    ScaleName = Convert.ToString((weightData["scale_name"] as JValue).Value)
                                };

                                // Without this key the initializer's Unknown stands. With it,
                                // matching is case-insensitive, as for the packrun state.
                                if (weightData["type"] != null)
                                {
                                    switch (Convert.ToString((weightData["type"] as JValue).Value).ToLower())
                                    {
                                        case "class1":
                                            weight.Type = enClassType.Class1;
                                            break;

                                        case "class2":
                                            weight.Type = enClassType.Class2;
                                            break;

                                        case "class3":
                                            weight.Type = enClassType.Class3;
                                            break;

                                        case "undersize":
                                            weight.Type = enClassType.Undersize;
                                            break;

                                        case "waste":
                                            weight.Type = enClassType.Waste;
                                            break;

                                        default:
                                            weight.Type = enClassType.Unknown;
                                            break;
                                    }
                                }
                                weights.Add(weight);
                            }
                            // Replaces the list as a whole. An empty array gives an empty list,
                            // the same result as no array at all.
                            ret.BinScaleWeights = weights;
                        }
                        if (rejectBins["total_bins_weighed"] != null)
                        {
                            ret.BinScaleTotalBinsWeighed = Convert.ToInt32((rejectBins["total_bins_weighed"] as JValue).Value);
                        }
                        if (rejectBins["average_net_weight"] != null)
                        {
                            ret.BinScaleAverageNetWeight = Convert.ToDouble((rejectBins["average_net_weight"] as JValue).Value);
                        }
                        if (rejectBins["bins_weighed_per_hour"] != null)
                        {
                            ret.BinScaleBinsWeighedPerHour = Convert.ToDouble((rejectBins["bins_weighed_per_hour"] as JValue).Value);
                        }
                    }
                    if (packrun["bin_tip"] != null && packrun["bin_tip"] as JObject != null)
                    {
                        JObject binTip = packrun["bin_tip"] as JObject;
                        if (binTip["weights"] != null && binTip["weights"] as JArray != null)
                        {
                            List<BinTipWeightData> weights = new List<BinTipWeightData>();
                            // As with reject bins, only object elements of the array are read.
                            foreach (JObject weightData in (binTip["weights"] as JArray).Children<JObject>())
                            {
                                // bin_number is the only required key for each bin; if it is
                                // missing, the parse throws and aborts.
                                BinTipWeightData weight = new BinTipWeightData()
                                {
                                    BinNumber = Convert.ToInt32((weightData["bin_number"] as JValue).Value)
                                };
                                if (weightData["full_weight"] != null)
                                {
                                    weight.FullWeight = Convert.ToDouble((weightData["full_weight"] as JValue).Value);
                                }
                                if (weightData["full_timestamp"] != null)
                                {
                                    weight.FullTimestamp = Convert.ToDateTime((weightData["full_timestamp"] as JValue).Value);
                                }
                                if (weightData["empty_weight"] != null)
                                {
                                    weight.EmptyWeight = Convert.ToDouble((weightData["empty_weight"] as JValue).Value);
                                }
                                if (weightData["empty_timestamp"] != null)
                                {
                                    weight.EmptyTimestamp = Convert.ToDateTime((weightData["empty_timestamp"] as JValue).Value);
                                }
                                if (weightData["net_weight"] != null)
                                {
                                    // Taken as given; nothing checks that it equals full_weight
                                    // minus empty_weight. For example, full 420 and empty 40 with
                                    // net 375 is kept as 375.
                                    weight.NetWeight = Convert.ToDouble((weightData["net_weight"] as JValue).Value);
                                }
                                weights.Add(weight);
                            }
                            ret.BinTipWeights = weights;
                        }
                        if (binTip["total_bins_tipped"] != null)
                        {
                            ret.BinTipTotalBinsTipped = Convert.ToInt32((binTip["total_bins_tipped"] as JValue).Value);
                        }
                        if (binTip["total_full_bins_weighed"] != null)
                        {
                            ret.BinTipTotalFullBinsWeighed = Convert.ToInt32((binTip["total_full_bins_weighed"] as JValue).Value);
                        }
                        if (binTip["total_empty_bins_weighed"] != null)
                        {
                            ret.BinTipTotalEmptyBinsWeighed = Convert.ToInt32((binTip["total_empty_bins_weighed"] as JValue).Value);
                        }
                        if (binTip["total_full_weight"] != null)
                        {
                            ret.BinTipTotalFullWeight = Convert.ToDouble((binTip["total_full_weight"] as JValue).Value);
                        }
                        if (binTip["total_empty_weight"] != null)
                        {
                            ret.BinTipTotalEmptyWeight = Convert.ToDouble((binTip["total_empty_weight"] as JValue).Value);
                        }
                        if (binTip["total_net_weight"] != null)
                        {
                            ret.BinTipTotalNetWeight = Convert.ToDouble((binTip["total_net_weight"] as JValue).Value);
                        }
                        if (binTip["average_full_weight"] != null)
                        {
                            ret.BinTipAverageFullWeight = Convert.ToDouble((binTip["average_full_weight"] as JValue).Value);
                        }
                        if (binTip["average_empty_weight"] != null)
                        {
                            ret.BinTipAverageEmptyWeight = Convert.ToDouble((binTip["average_empty_weight"] as JValue).Value);
                        }
                        if (binTip["average_net_weight"] != null)
                        {
                            ret.BinTipAverageNetWeight = Convert.ToDouble((binTip["average_net_weight"] as JValue).Value);
                        }
                        if (binTip["bins_tipped_per_hour"] != null)
                        {
                            ret.BinTipBinsTippedPerHour = Convert.ToDouble((binTip["bins_tipped_per_hour"] as JValue).Value);
                        }
                    }
                    // Top-level totals follow the same rule as the section fields: an absent key
                    // stays null, while an explicit null reads as 0.
                    if (packrun["total_weight"] != null)
                    {
                        ret.TotalWeight = Convert.ToDouble((packrun["total_weight"] as JValue).Value);
                    }
                    if (packrun["total_weight_distribution"] != null)
                    {
                        ret.TotalWeightDistribution = Convert.ToDouble((packrun["total_weight_distribution"] as JValue).Value);
                    }
                    if (packrun["total_reject_weight"] != null)
                    {
                        ret.TotalRejectWeight = Convert.ToDouble((packrun["total_reject_weight"] as JValue).Value);
                    }
                    if (packrun["total_fruit_count"] != null)
                    {
                        ret.TotalFruitCount = Convert.ToInt32((packrun["total_fruit_count"] as JValue).Value);
                    }
                    if (packrun["total_trays"] != null)
                    {
                        ret.TotalTrays = Convert.ToDouble((packrun["total_trays"] as JValue).Value);
                    }
                    if (packrun["packed_trays_per_hour"] != null)
                    {
                        ret.PackedTraysPerHour = Convert.ToDouble((packrun["packed_trays_per_hour"] as JValue).Value);
                    }
                    if (packrun["packed_trays_per_bin"] != null)
                    {
                        ret.PackedTraysPerBin = Convert.ToDouble((packrun["packed_trays_per_bin"] as JValue).Value);
                    }
                    if (packrun["recovery_rate"] != null)
                    {
                        ret.RecoveryRate = Convert.ToDouble((packrun["recovery_rate"] as JValue).Value);
                    }
                    if (packrun["reject_rate"] != null)
                    {
                        ret.RejectRate = Convert.ToDouble((packrun["reject_rate"] as JValue).Value);
                    }
                    if (packrun["total_run_seconds"] != null)
                    {
                        // Fractional seconds are rounded to the nearest even number before
                        // conversion, so 90.5 gives 90 seconds (1:30) and 91.5 gives 92. Values
                        // beyond Int32 range, about 68 years, throw OverflowException.
                        ret.TotalRunTime = TimeSpan.FromSeconds(Convert.ToInt32((packrun["total_run_seconds"] as JValue).Value));
                    }
                    // The returned report never has null collections, but any of the five class
                    // sections and any optional numeric field may be null.
                    return ret;
                }
            }
            return null;
        }
    }
}
