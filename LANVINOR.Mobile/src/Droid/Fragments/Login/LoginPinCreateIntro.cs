/*
 * Shows the intro step of PIN setup and, when its button is tapped, swaps the PIN entry fragment
 * into the login activity's main frame. The transaction goes on the back stack, so the PIN
 * screen's cancel key, which pops the stack, returns to this intro.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

using LANVINOR.Mobile.DataTypes;

using LANVINOR.Backend;

using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Mobile.Droid.Activities;

namespace LANVINOR.Mobile.Droid.Fragments.Login
{
    /// <summary>
    /// Intro screen shown when a logged-in user has no PIN. Its button leads to PIN creation.
    /// </summary>
    public class LoginPinCreateIntro : Fragment
    {
        View m_view;

        Button m_buttonCreate;

        /// <summary>
        /// Same tag value LoginMain uses when it adds this intro, so the entry fragment replaces it
        /// under an identical tag.
        /// </summary>
        const string TAG_LOGIN_PINCREATE = "login_pinCreate";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.frag_login_pincreateintro, container, false);

            // Button Click Events
            m_buttonCreate = m_view.FindViewById<Button>(Resource.Id.buttonPINSet);
            m_buttonCreate.Click += CreatePinClicked;

            m_view.FindViewById<ImageView>(Resource.Id.loginLogo).SetImageResource(Resource.Drawable.GreyLogo);

            return m_view;
        }

        /// <summary>
        /// After Commit, CurrentFrag is pointed at the new fragment so the host activity tracks
        /// what is on screen. The cast throws if the host is not a LoginActivity.
        /// </summary>
        private void CreatePinClicked(object sender, EventArgs e)
        {
            // Create Next Fragment
            Fragment fragment = new LoginPinCreate();

            // Commit the transaction
            Activity.FragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit).Replace(Resource.Id.frameLayoutMain, fragment, TAG_LOGIN_PINCREATE).AddToBackStack(null).Commit();
            ((LoginActivity)Activity).CurrentFrag = fragment;
        }
    }
}
