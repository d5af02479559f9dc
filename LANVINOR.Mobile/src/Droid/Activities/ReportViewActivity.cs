using Android.App;
using Android.OS;
using Android.Support.V7.App;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Fragments.Reports;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// One report: rebuilds its ReportContainer from the url, title, id, header and type extras and
    /// hands it to ReportView before the view is made.
    /// </summary>
    [Activity(Label = "Report", Theme = "@style/AppTheme")]
    public class ReportViewActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fullscreen);
            Title = Intent.Extras.GetString("title");

            ReportView view = new ReportView();
            view.ReportContainer = new ReportContainer
            {
                Report = new Report(Intent.Extras.GetString("id"), Intent.Extras.GetString("title"), Intent.Extras.GetString("url")),
                ReportType = new ReportType { Type = Intent.Extras.GetInt("type"), Header = Intent.Extras.GetString("header") }
            };

            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, view, "report")
                .Commit();
        }
    }
}
