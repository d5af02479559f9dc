using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Inner adapter of the alarms list widget: one row per alarm with its name, its status and,
    /// when the alarm has one, the time it last tripped. When the widget has a reset button it
    /// comes last, after the alarms.
    /// </summary>
    class SiteWidgetAlarmItemsAdapter : SiteWidgetItemsAdapter
    {
        public List<GeneralAlarmsListWidget.AlarmSettings> Items;

        /// <summary>
        /// May be null; the widget then has no reset row.
        /// </summary>
        public WidgetElement ResetButton;

        /// <summary>
        /// Raised when the reset button is tapped, with the button row's position.
        /// </summary>
        public event EventHandler<int> ResetButtonClick;

        const int VIEW_ALARM = 0;
        const int VIEW_RESET = 1;

        private void OnResetButtonClick(int position)
        {
            ResetButtonClick?.Invoke(this, position);
        }

        /// <summary>
        /// Removes every subscriber, so a recycled adapter does not also reset the alarms of the
        /// widget it showed before.
        /// </summary>
        public void ClearDelegates()
        {
            ResetButtonClick = null;
        }

        public SiteWidgetAlarmItemsAdapter(SiteWidgetAdapter adapter, Activity context, List<GeneralAlarmsListWidget.AlarmSettings> items, SiteWidgets siteWidgets) : base(context, adapter, siteWidgets)
        {
            Items = items;
        }

        public override int ItemCount
        {
            get
            {
                return Items.Count + (ResetButton != null ? 1 : 0);
            }
        }

        public override int GetItemViewType(int position)
        {
            return position < Items.Count ? VIEW_ALARM : VIEW_RESET;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_ALARM)
            {
                return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_alarm_item, parent, false));
            }
            else
            {
                return new ResetButtonViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_alarm_reset_button, parent, false), OnResetButtonClick);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ViewHolder)
            {
                ViewHolder alarmHolder = holder as ViewHolder;
                GeneralAlarmsListWidget.AlarmSettings alarm = Items[position];

                alarmHolder.Name.Text = alarm.Name;
                ShowValue(alarmHolder.Status, alarm.Status, "");

                // The last trip time is optional; a recycled row must hide it again when the alarm
                // has none.
                if (alarm.LastTripTime != null)
                {
                    alarmHolder.LastTripTime.Visibility = ViewStates.Visible;
                    ShowValue(alarmHolder.LastTripTime, alarm.LastTripTime, "Last tripped: ");
                }
                else
                {
                    alarmHolder.LastTripTime.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                ResetButtonViewHolder resetHolder = holder as ResetButtonViewHolder;

                // A reset point that cannot be written is shown but disabled.
                resetHolder.ButtonReset.Enabled = ShowValue(resetHolder.ButtonReset, ResetButton, "");
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Name;
            public TextView Status;
            public TextView LastTripTime;

            public ViewHolder(View view) : base(view)
            {
                Name = view.FindViewById<TextView>(Resource.Id.alarm_name);
                Status = view.FindViewById<TextView>(Resource.Id.alarm_status);
                LastTripTime = view.FindViewById<TextView>(Resource.Id.alarm_last_trip_time);
            }
        }

        class ResetButtonViewHolder : RecyclerView.ViewHolder
        {
            public Button ButtonReset;

            public ResetButtonViewHolder(View view, Action<int> listener) : base(view)
            {
                ButtonReset = view.FindViewById<Button>(Resource.Id.alarm_reset_button);
                ButtonReset.Click += (s, e) => listener(AdapterPosition);
            }
        }
    }
}
