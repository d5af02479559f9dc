/*
 * Checks how Widget.FromJSON turns a widget's JSON into an object. The type string picks the
 * enWidgetType and, where one exists, the matching subclass, while title and place_on_new_line
 * fill the shared fields. These tests need no server and carry no collection attribute.
 */
using System;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.Widgets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LANVINOR.Backend.Tests
{
    public class WidgetTests
    {
        /// <summary>
        /// Builds the smallest widget JSON for a type, with an empty settings object, so only the
        /// type decides the class.
        /// </summary>
        private static Widget Parse(string type) =>
            Widget.FromJSON(JObject.Parse("{\"type\":\"" + type + "\",\"title\":\"T\",\"place_on_new_line\":true,\"settings\":{}}"));

        [Theory]
        [InlineData("general_alarms_list", typeof(GeneralAlarmsListWidget))]
        [InlineData("general_configuration_list", typeof(GeneralConfigurationListWidget))]
        [InlineData("general_control_list", typeof(GeneralControlListWidget))]
        [InlineData("general_custom_list", typeof(GeneralCustomListWidget))]
        [InlineData("general_large_summary", typeof(GeneralLargeSummaryWidget))]
        [InlineData("general_quick_graph", typeof(GeneralQuickGraphWidget))]
        [InlineData("general_real_view", typeof(GeneralRealViewWidget))]
        [InlineData("general_settings_list", typeof(GeneralSettingsListWidget))]
        [InlineData("general_status_list", typeof(GeneralStatusListWidget))]
        [InlineData("general_values_list", typeof(GeneralValuesListWidget))]
        [InlineData("general_temperature_summary", typeof(GeneralTemperatureSummaryWidget))]
        [InlineData("cameras_dahua_fixed_camera", typeof(CamerasDahuaFixedCameraWidget))]
        [InlineData("cameras_dahua_ptz_camera", typeof(CamerasDahuaPTZCameraWidget))]
        [InlineData("dairy_farm_ubiquiti_camera", typeof(DairyFarmUbiquitiCameraWidget))]
        public void FromJSON_CreatesTheSubclassOfEachType(string type, Type expected)
        {
            Widget widget = Parse(type);

            Assert.IsType(expected, widget);
            // Each class name is its enWidgetType name plus "Widget": general_alarms_list gives
            // GeneralAlarmsList, and so GeneralAlarmsListWidget.
            Assert.Equal(expected.Name, widget.Type + "Widget");
            Assert.Equal("T", widget.Title);
            Assert.True(widget.PlaceOnNewLine);
        }

        [Fact]
        public void FromJSON_KnownTypeWithoutClass_GivesPlainWidget()
        {
            Widget widget = Parse("general_ajax_table");

            // A type the enum knows but no subclass handles still parses, as a base Widget that
            // keeps its type.
            Assert.Equal(typeof(Widget), widget.GetType());
            Assert.Equal(enWidgetType.GeneralAJAXTable, widget.Type);
        }

        [Fact]
        public void FromJSON_UnknownType_GivesUnknown()
        {
            // An unrecognised type string gives Unknown rather than an exception.
            Assert.Equal(enWidgetType.Unknown, Parse("no_such_widget").Type);
        }
    }
}
