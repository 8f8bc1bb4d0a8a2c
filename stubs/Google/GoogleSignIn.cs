// Stand-in for the Google Sign-In Unity plug-in, a sign-in service: SignIn() answers with the account
// the host names in Engine.GoogleAccount, off the main thread as the plug-in does; with none it is cancelled.
using System.Threading.Tasks;
using UnityEngine;

namespace Google
{
	public class GoogleSignInConfiguration
	{
		public string WebClientId;
		public bool RequestEmail;
		public bool RequestIdToken;
		public bool UseGameSignIn;
	}

	public class GoogleSignInUser
	{
		public string Email { get; internal set; }
		public string IdToken { get; internal set; }
	}

	public class GoogleSignIn
	{
		public static GoogleSignInConfiguration Configuration { get; set; }
		public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();

		public Task<GoogleSignInUser> SignIn()
		{
			string account = Engine.GoogleAccount;
			var result = new TaskCompletionSource<GoogleSignInUser>(TaskCreationOptions.RunContinuationsAsynchronously);
			Task.Run(() =>
			{
				if (string.IsNullOrEmpty(account)) result.SetCanceled();
				else result.SetResult(new GoogleSignInUser
				{
					Email = account,
					IdToken = "stand-in-id-token:" + account,
				});
			});
			return result.Task;
		}
	}
}
