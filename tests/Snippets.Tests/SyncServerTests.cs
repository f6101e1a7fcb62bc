/*
 * Drives the sync client against the in-process Server: sign-in with a verifier that TypingUser
 * types, user info fetched by the registered background worker, error replies turned into
 * exceptions, and a request routed through a manual proxy. Setup prepares the shared settings once
 * for the class. Connect points SyncServerAddress at each test's own server and stores the new
 * client in the static FixedProvider.Client, which FixedProvider hands out when it is the
 * registered UserInfoProvider. The proxy test deletes its proxy and address settings in a finally
 * block, so later tests do not send their requests through the proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Snippets.Sync;
using SyncServer;
using Xunit;

/// <summary>
/// The sync client's jobs against the local replacement of the service (stubs/SyncServer). The
/// path resolves settings and AppInfo through ServiceLocator.
/// </summary>
public class SyncServerTests
{
    /// <summary>
    /// The static initializer runs Setup once, before the first test of the class.
    /// </summary>
    private static readonly DatabaseSettingsStore Settings = Setup();

    [Fact]
    public void SignInStoresTheAccessTokenTheServerIssues()
    {
        using (var server = new Server())
        {
            var user = new TypingUser("verifier");
            SessionTokenProvider provider = Connect(server, user);
            // The token is deleted first, so the asserts below see only the token that this
            // sign-in stored.
            Settings.Delete(SettingKey.Sync_AccessToken);

            OAuthToken token = provider.GetAccessToken();

            Assert.Equal(server.AccessToken, token.Token);
            Assert.Equal(token.ToString(), Settings.SyncAccessToken);
            Assert.Equal("-644024065", user.Page);
        }
    }

    [Fact]
    public void SignInWithoutAVerifierGivesUpAndForgetsTheToken()
    {
        using (var server = new Server())
        {
            // An empty verifier: the test expects GetAccessToken to throw, the user to have been
            // asked to retry (TypingUser declines), and no token to be stored.
            var user = new TypingUser(string.Empty);
            SessionTokenProvider provider = Connect(server, user);
            Settings.Delete(SettingKey.Sync_AccessToken);

            Assert.Throws<UserAuthenticationException>(() => provider.GetAccessToken());
            Assert.True(user.AskedToRetry);
            Assert.False(Settings.IsExists(SettingKey.Sync_AccessToken));
        }
    }

    [Fact]
    public void UserInfoIsStoredInTheSettings()
    {
        using (var server = new Server { SignedIn = true })
        {
            // These are the values the worker is expected to copy from the server's user record
            // into the settings.
            server.User["user_id"] = "42";
            server.User["email"] = "ann@example.test";
            Connect(server, new TypingUser("verifier"));
            Settings.SyncAccessToken = "oauth_token=t&oauth_token_secret=s";
            Settings.SyncIsEnabled = true;

            // The token and SyncIsEnabled are written before Start, so they are already set when
            // the worker first runs.
            ServiceLocator.Resolve<BackgroundWorkerBase>().Start();

            // The loop polls up to 100 times at 50 ms each, about five seconds, because the worker
            // runs on its own thread; the assert after it reports the last value read.
            for (int i = 0; i < 100 && Settings.SyncUserId != 42; i++) Thread.Sleep(50);
            Assert.Equal(42, Settings.SyncUserId);
            Assert.Equal("ann@example.test", Settings.SyncUserEMail);
        }
    }

    [Fact]
    public void ServerErrorsBecomeTheExceptionsCallersBranchOn()
    {
        using (var server = new Server())
        {
            Connect(server, new TypingUser("verifier"));
            Settings.SyncAccessToken = "oauth_token=t&oauth_token_secret=s";

            // Not signed in: a structured NotAuthenticated error, which XmlApiError reads at a
            // hidden XPath; the stand-in's text is no path to an element, so it stops there.
            Assert.Throws<InvalidOperationException>(() => ServiceLocator.Resolve<UserInfoProvider>().Api.GetUserInfo());
            // A message-only error becomes an HttpClientException with the message and status.
            var error = Assert.Throws<HttpClientException>(() => new HttpTransport().Send(new Uri(server.Address, "nothing"), HttpMethod.GET, null));
            // The message and the status are the server's answer to the unknown path "nothing".
            Assert.Equal("no such address", error.Message);
            Assert.Equal(HttpStatusCode.NotFound, error.GetHttpStatus());
        }
    }

    [Fact]
    public async Task ASyncRequestGoesThroughTheManualProxy()
    {
        // Port 0 lets the operating system choose a free port, which is read back from
        // LocalEndpoint below.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        // Acts as a minimal proxy: it reads only the request line of the first connection, answers
        // 200 with an empty body, closes the connection, and returns the line for the final
        // assertion.
        var received = Task.Run(() =>
        {
            using (var client = proxy.AcceptTcpClient())
            {
                string line = new StreamReader(client.GetStream()).ReadLine();
                // Content-Length 0 and Connection: close let the client finish reading the reply
                // without waiting for more bytes.
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                client.GetStream().Write(reply, 0, reply.Length);
                return line;
            }
        });
        var api = new SyncApiClient(ClientSettings.Default);
        api.SetRequestFactory(new SessionTokenProvider(api, new TypingUser("verifier")));
        // A proxy is never used for loopback addresses, so the server has a name only the proxy
        // sees (.invalid names never resolve).
        Settings.SyncServerAddress = "http://sync.invalid/";
        Settings.SyncAccessToken = "oauth_token=t&oauth_token_secret=s";
        Settings.SyncProxyUsing = ProxyUsingEnum.Manual;
        Settings.SyncManualProxyAddress = "127.0.0.1";
        Settings.SyncManualProxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port;
        try
        {
            // The proxy's empty answer is no user info.
            Assert.Null(api.GetUserInfo());
        }
        finally
        {
            // These settings are shared with later tests, so they are deleted even if the assert
            // above fails; later tests then read their defaults again.
            Settings.Delete(SettingKey.Sync_ProxyUsing);
            Settings.Delete(SettingKey.Sync_ServerAddress);
            proxy.Stop();
        }

        // When HTTP goes through a proxy, the request line carries the absolute URI, so it starts
        // with the server's full address rather than a bare path.
        Assert.StartsWith("GET http://sync.invalid/", await received);
    }

    private static SessionTokenProvider Connect(Server server, ServiceBase user)
    {
        // The address is a shared setting, so each test points it at its own Server before it
        // builds a client.
        Settings.SyncServerAddress = server.Address.ToString();
        var api = new SyncApiClient(ClientSettings.Default);
        var provider = new SessionTokenProvider(api, user);
        api.SetRequestFactory(provider);
        // ServiceLocator builds FixedProvider with no arguments, so this static field is how that
        // provider gets the client of the current test.
        FixedProvider.Client = api;
        return provider;
    }

    private static DatabaseSettingsStore Setup()
    {
        TestServices.Register();
        // Another test class may already have registered these; Use then leaves that earlier
        // registration in place.
        Use<BackgroundWorkerBase, UserInfoSyncWorker>();
        Use<UserInfoProvider, FixedProvider>();
        return (DatabaseSettingsStore)ServiceLocator.Resolve<SettingsStore>();
    }

    private static void Use<TInterface, TClass>() where TInterface : class where TClass : class, TInterface, new()
    {
        try
        {
            ServiceLocator.Register<TInterface, TClass>();
        }
        catch (ArgumentException)
        {
            // Already registered by another test class.
        }
    }

    /// <summary>The user at the sign-in page: types the given verifier, never retries.</summary>
    private sealed class TypingUser : ServiceBase
    {
        private readonly string verifier;

        public TypingUser(string verifier)
        {
            this.verifier = verifier;
        }

        public string Page { get; private set; }

        public bool AskedToRetry { get; private set; }

        public override string RequestKeyGeneration(string tokenParameter)
        {
            // Page keeps the token parameter of the last call, for the sign-in test's assertion.
            Page = tokenParameter;
            return verifier;
        }

        public override bool ResetWithException(string message)
        {
            AskedToRetry = true;
            // Returning false declines the retry; AskedToRetry records that the question was
            // asked.
            return false;
        }
    }

    /// <summary>The sync service with the client the test connected.</summary>
    private sealed class FixedProvider : UserInfoProvider
    {
        public static ISyncApi Client;

        public ISyncApi Api { get { return Client; } }

        public void Start() { }

        public void Stop() { }

        public ISyncApi __n41365dfbf7cb443bd91c1e7d() { return Client; }
    }
}
