/*
 * Supplies the sync access token, either parsed from settings or obtained through a two-step
 * sign-in. GetAccessToken holds a lock for the whole call, so concurrent callers cannot run the
 * sign-in twice at once. On success the new token is saved in settings and the background worker
 * is restarted. On a failure the cookie provider decides whether to retry; if it declines, login
 * is reset, sync is disabled and the exception propagates.
 */
using System;
using Snippets.Sync;
using Snippets.Sync.HttpRequests;

internal sealed class SessionTokenProvider : RequestFactory
{
	/// <summary>
	/// Name under which the request token is formatted into the parameter passed to
	/// RequestKeyGeneration.
	/// </summary>
	private const string TokenParameterName = "token";

	private readonly ISyncApi _api;
	private readonly ServiceBase _cookieProvider;
	private readonly object _authCookieValueLockObject;

	public SessionTokenProvider(ISyncApi api, ServiceBase cookieProvider)
	{
		_api = api;
		_cookieProvider = cookieProvider;
		_authCookieValueLockObject = new object();
	}

	#region Overrides

	public OAuthToken GetAccessToken()
	{
		lock (_authCookieValueLockObject)
		{
			// A token already saved in settings is reused without contacting the server.
			if (!string.IsNullOrEmpty(ServiceLocator.Resolve<SettingsStore>().SyncAccessToken))
			{
				return OAuthToken.Parse(ServiceLocator.Resolve<SettingsStore>().SyncAccessToken);
			}
			// The setting exists but is empty and the cookie check fails, so the stored login is
			// dropped instead of starting a new sign-in.
			if (ServiceLocator.Resolve<SettingsStore>().IsExists(SettingKey.Sync_AccessToken) && !_cookieProvider.HasCorrectCookie())
			{
				_cookieProvider.ResetLogin();
				ServiceLocator.Resolve<SettingsStore>().SyncIsEnabled = false;
				throw new UserAuthenticationException("Cookie cannot be check on server");
			}
			// Leaves only by returning a token or throwing; ResetWithException returning true
			// means try the sign-in again.
			while (true)
			{
				try
				{
					var cookie = GenerateCookieFromInner();
					if (cookie != null)
					{
						ServiceLocator.Resolve<SettingsStore>().SyncAccessToken = cookie.ToString();
						ServiceLocator.Resolve<BackgroundWorkerBase>().Restart();
						return cookie;
					}
				}
				catch (UserAuthenticationException ex)
				{
					// An API version error is rethrown at once, without resetting the login or
					// disabling sync.
					var apiException = ex as ApiException;
					if (apiException != null && apiException.GetApiError() == ApiErrorEnum.ApiVersionError)
					{
						throw;
					}

					Logger.Write("{0}", new object[] {ex.Message});
					// The exception message is handed to the cookie provider; a false result ends
					// the retries.
					if (!_cookieProvider.ResetWithException(ex.Message))
					{
						_cookieProvider.ResetLogin();
						ServiceLocator.Resolve<SettingsStore>().SyncIsEnabled = false;
						throw;
					}
				}
				catch (Exception ex)
				{
					Logger.Write("{0}", new object[] {ex});
					// Other failures report a fixed reason instead of the message.
					if (!_cookieProvider.ResetWithException("cookieGeneration"))
					{
						_cookieProvider.ResetLogin();
						ServiceLocator.Resolve<SettingsStore>().SyncIsEnabled = false;
						throw;
					}
				}
			}
		}
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Requests a token, has the cookie provider turn it into a request key, then exchanges both
	/// for an access token. Each missing or refused result throws UserAuthenticationException,
	/// which the retry loop in GetAccessToken handles.
	/// </summary>
	private OAuthToken GenerateCookieFromInner()
	{
		Debug("MAKE MAIN REQUEST");
		var marketplaceAccessUri = new Uri("https://library.example/Authenticate");
		OAuthToken marketplaceContract = _api.GetRequestToken(marketplaceAccessUri);
		// Only a fixed mask is logged in place of the contract, key and auth values.
		Debug("MARKETPLACE CONTRACT: {0}", "***");
		if (marketplaceContract == null)
		{
			Debug("MARKETPLACE CONTRACT == NULL");
			throw new UserAuthenticationException("MARKETPLACE CONTRACT == NULL");
		}

		var tokenParameter = OAuthSigner.FormatTokenParameter(TokenParameterName, marketplaceContract);
		string requestKey = _cookieProvider.RequestKeyGeneration(tokenParameter);
		if (string.IsNullOrEmpty(requestKey))
		{
			Debug("REQUEST KEY CANNOT BE GENERATED");
			throw new UserAuthenticationException("REQUEST KEY CANNOT BE GENERATED");
		}

		Debug("REQUEST KEY IS {0}", "***");

		var authRequestUri = new Uri(@"https://sync.example/Authentication");
		OAuthToken authContract = _api.GetAccessToken(authRequestUri, marketplaceContract, requestKey);

		Debug("AUTH REQUEST CREATED: {0}", "***");
		if (authContract == null || !authContract.IsAccessGranted())
		{
			Debug("AUTH REQUEST WAS SENT BUT FAILED");
			throw new UserAuthenticationException("AUTH REQUEST WAS SENT BUT FAILED");
		}
		return authContract;
	}

	/// <summary>
	/// Formats the text first, then passes it to Logger as the only {0} argument.
	/// </summary>
	private static void Debug(string format, params object[] param)
	{
		Logger.Write("{0}", new object[] {String.Format(format, param)});
	}

	#endregion
}
