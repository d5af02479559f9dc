/*
 * Shared Android helpers: extension methods that show or hide a loading overlay inside a view, a
 * writer for login state in shared preferences, and a builder that maps each backend enResult to a
 * blocking dialog. Results meaning the session is gone send the user to SplashActivity, either at
 * once or when the dialog's Ok is pressed, and several Ok buttons call Logout. Logout runs the
 * backend logout off the UI thread. It clears the stored login on success or on an unauthorized
 * result, and otherwise shows the dialog for the failure, so the dialog builder and Logout call
 * each other.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using LANVINOR.Backend;
using Android.Support.V7.App;
using Android.Preferences;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace LANVINOR.Mobile.Droid.Helpers
{
	public static class HelperMethods
	{
		/// <summary>
		/// Does nothing if the view lacks either the progress bar or its layout, so it can be
		/// called on any view. Bringing the layout to the front keeps the overlay above its
		/// siblings.
		/// </summary>
		public static void ShowLoading(this View theView)
		{
			var progressBar = theView.FindViewById<ProgressBar>(Resource.Id.loading_progress_bar);
			var layout = theView.FindViewById<LinearLayout>(Resource.Id.progress_layout);
			if(progressBar != null && layout != null)
			{
				layout.BringToFront();
				layout.Visibility = ViewStates.Visible;
				progressBar.Indeterminate = true;
			}
		}

		public static void DismissLoading(this View theView)
		{
			var progressBar = theView.FindViewById<ProgressBar>(Resource.Id.loading_progress_bar);
			var layout = theView.FindViewById<LinearLayout>(Resource.Id.progress_layout);
			if (progressBar != null && layout != null)
			{
				progressBar.Indeterminate = false;
				// Invisible rather than Gone, so the overlay keeps its space in the layout.
				layout.Visibility = ViewStates.Invisible;
			}
		}

		public static void SetLoginStatusInPreferences(Activity context, string loginPrefsName, bool loginStatus, string sessionID, string userID)
		{
			// Private mode limits the file to this app, and Commit writes synchronously, so the
			// values are saved before the caller continues. Logout calls this with false and empty
			// IDs to clear the login.
			var prefs = context.GetSharedPreferences(loginPrefsName, FileCreationMode.Private);
			var prefsEditor = prefs.Edit();
			prefsEditor.PutBoolean("isLoggedIn", loginStatus);
			prefsEditor.PutString("sessionID", sessionID);
			prefsEditor.PutString("userID", userID);
			prefsEditor.Commit();
		}

		/// <summary>
		/// Builds a non-cancelable dialog for a backend result. Returns null for
		/// SessionNotReadyOrActive, so callers must check before Show.
		/// </summary>
		public static AlertDialog CreateEnResultErrorDialog(Activity context, LANVINOR.Backend.enResult error)
		{
			AlertDialog.Builder dialog = new AlertDialog.Builder(context);
			// Being non-cancelable forces the user to press Ok, so any follow-up action attached
			// to that button always runs.
			dialog.SetCancelable(false);

			switch (error)
            {
				case enResult.BadRequest:
					dialog.SetMessage("Error 400 Bad Request. Unable to process your request.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.ClientError:
					dialog.SetMessage("Error 4xx Client Error.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.ConnectivityError:
					dialog.SetMessage("Unable to Connect to the LANVINOR servers. Please check your Internet Connection and Try Again.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.Forbidden:
					dialog.SetMessage("Forbidden. You do not have permission to send this request.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.GeneralFailure:
					dialog.SetMessage("General Failure. Please try again.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.NotFound:
					dialog.SetMessage("Error 404 Not Found. The requested resource was not found.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.ServerError:
					dialog.SetMessage("Server Error. The LANVINOR server was unable to process your request");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.ServerUnavailable:
					dialog.SetMessage("Server Unavailable. The LANVINOR server is currently unavailable");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.SessionNotReadyOrActive:
					{
						// Navigates at once without showing anything: ClearTop with NewTask
						// restarts at SplashActivity, and this activity then finishes.
						Intent intent = new Intent(context, typeof(SplashActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						context.StartActivity(intent);
						context.Finish();
						return null;
					}
				case enResult.Success:
					dialog.SetMessage("Success. The request completed successfully.");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				case enResult.Unauthorized:
					dialog.SetMessage("You are not authorized to view this page. You will now be taken back to the Login screen.");
					// Logout runs only when Ok is pressed, after the message has been read.
					dialog.SetPositiveButton("Ok", (s, arg) => { Logout(context); });
					break;
				case enResult.UnauthorizedSessionLocked:
					dialog.SetMessage("For security reasons your session has been timed out. Please unlock the application again.");
					dialog.SetPositiveButton("Ok", (s, arg) => { Intent intent = new Intent(context, typeof(SplashActivity));
						intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						context.StartActivity(intent);
						context.Finish();
					});
					break;
				case enResult.UnauthorizedInvalidSession:
					dialog.SetMessage("Your Login has expired. You will now be taken back to the Login screen.");
					dialog.SetPositiveButton("Ok", (s, arg) => { Logout(context); });
					break;
				case enResult.Unknown:
					dialog.SetMessage("An unknown error has occured");
					dialog.SetPositiveButton("Ok", (s, arg) => { });
					break;
				default:
					// Reached by results that have no case of their own; it shows the enum name,
					// and Ok logs out.
					dialog.SetMessage(error.ToString() + "\n" + "Please Login again.\nIf the error persists please contact Support.");
					dialog.SetPositiveButton("Ok", (s, arg) => { Logout(context); });
					break;
			}

			return dialog.Create();
		}

		private static void Logout(Activity context)
		{
			// A non-cancelable, indeterminate progress dialog covers the whole backend logout
			// call.
			var dialog = ProgressDialog.Show(context, "", "Taking you to Login screen...", true, false);
			dialog.Show();
			System.Threading.Tasks.Task.Factory.StartNew(() => { return SharedBackend.Instance.Logout(); })
			.ContinueWith(task =>
			{
				// This continuation is not bound to the UI thread, which is why the failure dialog
				// below is posted through RunOnUiThread.
				dialog.Dismiss();
				// A session the server no longer knows counts as logged out; the local one is
				// cleared whatever the result.
				if (task.Result == enResult.Success || task.Result == enResult.Unauthorized || task.Result == enResult.UnauthorizedInvalidSession)
				{
					// Uses the same preferences name the login state is written under, overwriting
					// the stored flag and IDs.
					HelperMethods.SetLoginStatusInPreferences(context, "login_prefs", false, "", "");
					Intent intent = new Intent(context, typeof(SplashActivity));
					intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
					context.StartActivity(intent);
					context.Finish();
				}
				else
				{
					context.RunOnUiThread(() =>
					{
						// Other failures show their dialog; the two results above no longer reach
						// here, so their dialogs cannot call Logout again.
						var alert = CreateEnResultErrorDialog(context, task.Result);
						if (alert != null)
							alert.Show();
					});
				}
			});
		}
	}
}
