/*
 * Shows a site's web pages as a vertical list and keeps an offline item in the options menu in
 * line with the site's connection status. OnCreateView builds the list with an empty adapter and
 * calls LoadSiteItems. LoadSiteItems fetches the status and the page items on a background task,
 * then swaps the items in on the UI thread. A five-second System.Timers.Timer re-checks the status
 * while the fragment is resumed, but its handler skips the check until a successful load sets
 * ShouldUpdate. Tapping a row opens a SiteWidgets fragment for that page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    public class SiteWebPages : Android.Support.V4.App.Fragment
    {
        Android.Views.View m_view;
        AutofitRecyclerView m_recyclerView;
        SiteWebPagesAdapter m_adapter;
        /// <summary>
        /// The timer is created in OnResume and after a successful load, and disposed and set to
        /// null in OnPause and at the start of LoadSiteItems. Its Elapsed event fires on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        System.Timers.Timer m_updateConnectionStatusTimer;

        /// <summary>
        /// Stays false until LoadSiteItems succeeds, and nothing here sets it back to false; until
        /// then each timer tick skips the status query.
        /// </summary>
        public bool ShouldUpdate = false;

        /// <summary>
        /// Kept from OnCreateOptionsMenu so status results can show or hide the offline item; it is
        /// null until the menu is first created.
        /// </summary>
        IMenu menu;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this the framework does not call OnCreateOptionsMenu for this fragment, so
            // menu would stay null.
            this.HasOptionsMenu = true;
        }

        public override void OnPause()
        {
            base.OnPause();
            // The timer is torn down rather than only stopped, so no status query runs while
            // paused and OnResume builds a fresh one.
            if (m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Elapsed -= UpdateConnectionTimer_Elapsed;
                m_updateConnectionStatusTimer.Stop();
                m_updateConnectionStatusTimer.Dispose();
                m_updateConnectionStatusTimer = null;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The field is null here after OnPause; the new timer ticks every 5000 ms, but its
            // handler only queries once ShouldUpdate is true.
            if(m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Start();
            } else
            {
                m_updateConnectionStatusTimer = new System.Timers.Timer();
                m_updateConnectionStatusTimer.Interval = 5000;
                m_updateConnectionStatusTimer.Elapsed += UpdateConnectionTimer_Elapsed;
                m_updateConnectionStatusTimer.Start();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.fragment_collection_recyclerview, container, false);

            m_recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.RecyclerView);
            m_recyclerView.SetBackgroundColor(Color.Rgb(243, 243, 243));
            
            LinearLayoutManager layoutManager = new LinearLayoutManager(this.Activity);
            m_recyclerView.SetLayoutManager(layoutManager);
            // The adapter starts empty; LoadSiteItems later replaces its Items list and notifies
            // it.
            m_adapter = new SiteWebPagesAdapter(this.Activity, new List<SiteWebPageItem>());
            m_adapter.ItemClick += AdapterItemClick;
            m_recyclerView.SetAdapter(m_adapter);
            
            LoadSiteItems();

            // This needs the host activity to be a SiteActivity, as do the SiteID lookups below.
            Activity.Title = (Activity as SiteActivity).SiteName;

            return m_view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Clearing first removes items added by the activity or other fragments, so only the
            // site menu is shown.
            menu.Clear();

            inflater.Inflate(Resource.Menu.site_activity_menu, menu);
            this.menu = menu;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The offline item is only made visible when a status check reports the site as not
            // connected. Tapping it just explains that, and the Ok button only closes the dialog.
            if(item.ItemId == Resource.Id.siteOfflineAction)
            {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this.Activity);

                    alert.SetTitle("Site Offline");
                    alert.SetMessage("The Site is currently Offline. Any changes made will be sent when the site is back Online");
                    alert.SetPositiveButton("Ok", (s, arg) =>
                    {

                    });

                    alert.Create().Show();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void LoadSiteItems()
        {
            // show loading
			HelperMethods.ShowLoading(m_view);

            // The lambdas capture this local, so the list assigned through GetSiteControlsDroid's
            // out parameter on the background task is what the continuation reads.
            var items = new List<SiteWebPageItem>();

            // Tearing the timer down keeps ticks from running during the load; a new one is made
            // in the continuation once the items arrive.
            if (m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Elapsed -= UpdateConnectionTimer_Elapsed;
                m_updateConnectionStatusTimer.Stop();
                m_updateConnectionStatusTimer.Dispose();
                m_updateConnectionStatusTimer = null;
            }

            // Do background work to load data
            Task.Factory.StartNew(() => 
            {
                SiteConnectionStatus siteConnectionStatus = null;
                // siteStatusResult is not checked; only whether the out status came back non-null
                // matters below.
                LANVINOR.Backend.enResult siteStatusResult = LANVINOR.Backend.Controller.GetSiteConnectionStatus((Activity as SiteActivity).SiteID, out siteConnectionStatus);

                // Menu items can only be changed on the UI thread; a null status leaves the
                // offline icon as it was, and a menu not made yet leaves it to the timer's checks.
                Activity.RunOnUiThread(() =>
                {
                    if (siteConnectionStatus != null && menu != null)
                    {
                        if (!siteConnectionStatus.Status)
                            menu.FindItem(Resource.Id.siteOfflineAction).SetVisible(true);
                        else
                            menu.FindItem(Resource.Id.siteOfflineAction).SetVisible(false);
                    }
                });

                return SharedBackend.Instance.GetSiteControlsDroid((Activity as SiteActivity).SiteID, out items);

            }).ContinueWith(task =>
            {
                // Finished
                Activity?.RunOnUiThread(() =>
                {
                    // Success swaps in the new items and restarts polling; any other result
                    // dismisses the spinner and shows an error dialog, with no retry.
                    if (task.Result == enResult.Success)
                    {

                        ((m_recyclerView.GetAdapter() as SiteWebPagesAdapter).Items) = items;

                        m_recyclerView.GetAdapter().NotifyDataSetChanged();

                        LANVINOR.Mobile.Droid.Helpers.HelperMethods.DismissLoading(m_view);

                        // A timer made by OnResume during the load is dropped here, so only the
                        // one created below polls.
                        if (m_updateConnectionStatusTimer != null)
                        {
                            m_updateConnectionStatusTimer.Elapsed -= UpdateConnectionTimer_Elapsed;
                            m_updateConnectionStatusTimer.Stop();
                            m_updateConnectionStatusTimer.Dispose();
                            m_updateConnectionStatusTimer = null;
                        }

                        // A fragment paused meanwhile gets its timer from OnResume instead.
                        if (IsResumed)
                        {
                            m_updateConnectionStatusTimer = new System.Timers.Timer();
                            m_updateConnectionStatusTimer.Interval = 5000;
                            m_updateConnectionStatusTimer.Elapsed += UpdateConnectionTimer_Elapsed;
                        }

                        // Set before the timer starts so its first tick, five seconds later,
                        // already queries the status.
                        ShouldUpdate = true;

                        m_updateConnectionStatusTimer?.Start();

                    }
                    else
                    {
                        // Remove Loading View
                        LANVINOR.Mobile.Droid.Helpers.HelperMethods.DismissLoading(m_view);
                        AlertDialog dialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                        // A null dialog is skipped, so nothing is shown for that result.
                        if (dialog != null)
                            dialog.Show();
                    }
                });

            });
        }

        private void AdapterItemClick(object sender, int e)
        {
            SiteWidgets fragment = new SiteWidgets();
            // e is the tapped row's position in the adapter's current Items list.
            fragment.Page = ((m_recyclerView.GetAdapter() as SiteWebPagesAdapter).Items[e].WebPage);
            
            ((Activity as SiteActivity).fragment) = fragment;

            // Adding to the back stack lets Back return to this list; the view is then recreated
            // and OnCreateView reloads the items.
            Activity.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, fragment, "fragment").AddToBackStack(null).Commit();
        }

        private void UpdateConnectionTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first keeps ticks from overlapping while the backend call runs; the finally
            // block restarts it, so checks are at least five seconds apart.
            if (m_updateConnectionStatusTimer != null)
                m_updateConnectionStatusTimer.Stop();

            try
            {
                if (ShouldUpdate)
                {
                    System.Console.WriteLine("Updating Site Connection Status");
                    SiteConnectionStatus siteConnectionStatus = null;
                    // This blocking backend call runs on the timer's thread, not the UI thread.
                    LANVINOR.Backend.enResult siteStatusResult = LANVINOR.Backend.Controller.GetSiteConnectionStatus((Activity as SiteActivity).SiteID, out siteConnectionStatus);
                    Activity.RunOnUiThread(() =>
                    {
                        if (siteConnectionStatus != null)
                        {
                            if (!siteConnectionStatus.Status)
                                menu.FindItem(Resource.Id.siteOfflineAction).SetVisible(true);
                            else
                                menu.FindItem(Resource.Id.siteOfflineAction).SetVisible(false);
                        }
                    });
                }
            } catch(Exception exeption)
            {
                // Exceptions are only logged, and the finally block still restarts polling.
                System.Console.WriteLine(exeption.Message);
            } finally {
                // The check and restart run on the UI thread, where OnPause and LoadSiteItems
                // dispose and null the timer.
                Activity?.RunOnUiThread(() =>
                {
                    if (m_updateConnectionStatusTimer != null)
                        m_updateConnectionStatusTimer.Start();
                });
            }

           
        }

    }
}
