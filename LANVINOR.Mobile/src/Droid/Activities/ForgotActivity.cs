using Android.App;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// A forgotten password or PIN is reset by support, so this shows the support contact.
    /// </summary>
    [Activity(Label = "Forgot", Theme = "@style/AppTheme")]
    public class ForgotActivity : ContactActivity
    {
    }
}
