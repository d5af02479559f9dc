/*
 * Lists the widget kinds with fixed numeric values from 0 to 39, with Unknown as the zero default.
 * The names fall into general, camera, dairy farm and kiwifruit groups, but the numbers run in
 * list order rather than by group. Because every value is explicit, a new member needs an unused
 * number, and existing numbers keep their meaning.
 */
namespace LANVINOR.Backend
{
    public enum enWidgetType
    {
        Unknown = 0,

        GeneralAJAXTable = 1,

        GeneralAlarmsList = 2,

        GeneralConfigurationList = 3,

        GeneralControlList = 4,

        GeneralCustomList = 5,

        GeneralHistoricalGraph = 6,

        GeneralLargeSummary = 7,

        GeneralQuickGraph = 8,

        GeneralRealView = 9,

        GeneralReport = 10,

        GeneralReportGenerator = 11,

        GeneralReportManager = 12,

        GeneralRTUConnectionStatus = 13,

        GeneralSettingsList = 14,

        GeneralSolenoidSelector = 15,

        GeneralStatusList = 16,

        GeneralValuesList = 17,

        CamerasDahuaFixedCamera = 18,

        CamerasDahuaHTML5Camera = 19,

        CamerasDahuaIFrameCamera = 20,

        CamerasDahuaPTZCamera = 21,

        DairyFarmCenterPivotProgramManager = 22,

        DairyFarmUbiquitiCamera = 23,

        KiwifruitCoolstoreRealView = 24,

        KiwifruitCoolstoreTemperatureAlarmSettings = 25,

        KiwifruitCoolstoreTemperatureCalibrations = 26,

        KiwifruitCoolstoreTemperatureStatus = 27,

        KiwifruitOrchardFrostSolenoidSelector = 28,

        KiwifruitOrchardIrrigationMasterGroup = 29,

        KiwifruitOrchardIrrigationSolenoidSelector = 30,

        KiwifruitOrchardRealView = 31,

        KiwifruitOrchardSoilMoistureStatus = 32,

        KiwifruitOrchardSolenoidsStatus = 33,

        KiwifruitOrchardTemperatureCalibrations = 34,

        KiwifruitOrchardTemperatureStatistics = 35,

        KiwifruitOrchardTemperaturesStatus = 36,

        KiwifruitOrchardWeatherStatus = 37,

        KiwifruitPackhousePackrunManager = 38,

        /// <summary>
        /// This is numbered 39, after the kiwifruit entries and outside the General block of 1 to
        /// 17.
        /// </summary>
        GeneralTemperatureSummary = 39
    }
}
