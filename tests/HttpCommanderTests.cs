/*
 * Each test gets its own HttpCommander on a loopback port the OS reported free and sends real HTTP
 * requests through HttpClient. POST cases subscribe to a change event and compare what it received
 * with the request body. GET cases fill the query args in a subscriber and compare the reply's
 * Data with the expected JSON. Other tests cover the /test route and bad requests that must fail
 * without stopping the server.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace TouchKeyBoard.Tests
{
    /// <summary>
    /// Drives the HTTP API through HttpCommander and its HttpCommanderController, as MainWindowVM
    /// joins them, on a free loopback port.
    /// </summary>
    public class HttpCommanderTests : IDisposable
    {
        private readonly HttpCommander _commander;
        private readonly HttpCommanderController _controller;
        private readonly HttpClient _client = new HttpClient();

        public HttpCommanderTests()
        {
            // Port 0 asks the OS for a free port; the probe is stopped so that HttpCommander can
            // listen on the same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _commander = new HttpCommander() { Port = port };
            // The cast relies on CommandListener's default being an HttpCommanderController, whose
            // events are how the tests observe each route.
            _controller = (HttpCommanderController)_commander.CommandListener;
            // xUnit builds a new instance for each test case, so every case starts its own
            // listener, and Dispose stops it.
            Assert.True(_commander.Start());
            _client.BaseAddress = new Uri($"http://localhost:{port}");
        }

        public void Dispose()
        {
            // Closing the listener makes GetContext throw, which ends Serve's loop.
            _commander.Stop();
            _client.Dispose();
        }

        public static IEnumerable<object[]> PostRoutes()
        {
            // Each row holds a path, a JSON body and a subscription that passes the raised args to
            // the callback; enums travel as numbers.
            yield return Post("/keyboard/layout", "{\"X\":1,\"Y\":2,\"Width\":3,\"Height\":4}", (c, got) => c.ChangeLayoutEvent += (s, a) => got(a));
            yield return Post("/keyboard/position", "{\"X\":5,\"Y\":6}", (c, got) => c.ChangePositionEvent += (s, a) => got(a));
            yield return Post("/keyboard/display-mode", "{\"DisplayMode\":1}", (c, got) => c.ChangeDisplayModeEvent += (s, a) => got(a));
            yield return Post("/keyboard/visibility", "{\"Visibility\":1}", (c, got) => c.ChangeVisibilityEvent += (s, a) => got(a));
            yield return Post("/keyboard/theme", "{\"Theme\":1}", (c, got) => c.ChangeThemeEvent += (s, a) => got(a));
            yield return Post("/keyboard/language", "{\"Language\":1}", (c, got) => c.ChangeLanguageEvent += (s, a) => got(a));
            yield return Post("/keyboard/ime-lang-editable", "{\"CanChangeIMELanguage\":true}", (c, got) => c.ChangeIMELangEditableEvent += (s, a) => got(a));
            // The nested Config object must round-trip with all five of its fields.
            yield return Post("/keyboard/config", "{\"Config\":{\"DisplayMode\":0,\"Language\":1,\"Theme\":1,\"CanChangeIMELanguage\":true,\"IsClearSpecialKeyWhenHidden\":false}}", (c, got) => c.ChangeConfigEvent += (s, a) => got(a));
            yield return Post("/keyboard/test-mode", "{\"IsTestMode\":true}", (c, got) => c.ChangeTestModeEvent += (s, a) => got(a));
            yield return Post("/keyboard/clear-spkey-hidden", "{\"IsClearSpecialKeyWhenHidden\":false}", (c, got) => c.ChangeClearSpecialKeyWhenHiddenEvent += (s, a) => got(a));
        }

        /// <summary>
        /// Packs one row in the order of the theory's parameters.
        /// </summary>
        private static object[] Post(string path, string body, Action<HttpCommanderController, Action<object>> subscribe)
        {
            return new object[] { path, body, subscribe };
        }

        [Theory]
        [MemberData(nameof(PostRoutes))]
        public async Task PostRaisesTheChangeEventWithTheParsedBody(string path, string body, Action<HttpCommanderController, Action<object>> subscribe)
        {
            object raised = null;
            // The subscription has to be in place before the request, because the event is raised
            // while the request is handled.
            subscribe(_controller, args => raised = args);

            // HttpClient sends "application/json; charset=utf-8".
            JObject reply = await Send(HttpMethod.Post, path, new StringContent(body, Encoding.UTF8, "application/json"));

            Assert.Equal(0, (int)reply["ErrorCode"]);
            // The raised args are turned back into JSON, so they must carry exactly the body's
            // properties with the same values; an extra or renamed property on the args class
            // fails this check.
            Assert.Equal(JObject.Parse(body), JObject.FromObject(raised));
        }

        public static IEnumerable<object[]> GetRoutes()
        {
            // Each subscriber writes the values the reply must carry; in the expected JSON,
            // KeyboardDisplayMode.Auto is 2 and ThemeType.Dark is 1.
            yield return Get("/keyboard/layout", "{\"X\":1,\"Y\":2,\"Width\":3,\"Height\":4}", c => c.GetLayoutEvent += (s, a) => { a.X = 1; a.Y = 2; a.Width = 3; a.Height = 4; });
            yield return Get("/keyboard/display-mode", "{\"DisplayMode\":2}", c => c.GetDisplayModeEvent += (s, a) => a.DisplayMode = KeyboardDisplayMode.Auto);
            yield return Get("/keyboard/visibility", "{\"Visibility\":1}", c => c.GetVisibilityEvent += (s, a) => a.Visibility = KeyboardVisiblity.Visible);
            yield return Get("/keyboard/theme", "{\"Theme\":1}", c => c.GetThemeEvent += (s, a) => a.Theme = ThemeType.Dark);
            yield return Get("/keyboard/language", "{\"Language\":1}", c => c.GetLanguageEvent += (s, a) => a.Language = LanguageType.zh_CN);
            yield return Get("/keyboard/ime-lang-editable", "{\"CanChangeIMELanguage\":true}", c => c.GetIMELangEditableEvent += (s, a) => a.CanChangeIMELanguage = true);
            // IsClearSpecialKeyWhenHidden is not set, so it keeps its default of false, which the
            // expected JSON lists.
            yield return Get("/keyboard/config", "{\"Config\":{\"DisplayMode\":0,\"Language\":1,\"Theme\":1,\"CanChangeIMELanguage\":true,\"IsClearSpecialKeyWhenHidden\":false}}",
                c => c.GetConfigEvent += (s, a) => a.Config = new KeyBoardConfig() { DisplayMode = KeyboardDisplayMode.AlwaysShow, Language = LanguageType.zh_CN, Theme = ThemeType.Dark, CanChangeIMELanguage = true });
            yield return Get("/keyboard/test-mode", "{\"IsTestMode\":true}", c => c.GetTestModeEvent += (s, a) => a.IsTestMode = true);
            yield return Get("/keyboard/clear-spkey-hidden", "{\"IsClearSpecialKeyWhenHidden\":false}", c => c.GetClearSpecialKeyWhenHiddenEvent += (s, a) => a.IsClearSpecialKeyWhenHidden = false);
        }

        private static object[] Get(string path, string data, Action<HttpCommanderController> subscribe)
        {
            return new object[] { path, data, subscribe };
        }

        [Theory]
        [MemberData(nameof(GetRoutes))]
        public async Task GetRepliesWithTheArgsTheSubscriberFilled(string path, string data, Action<HttpCommanderController> subscribe)
        {
            subscribe(_controller);

            JObject reply = await Send(HttpMethod.Get, path, null);

            Assert.Equal(0, (int)reply["ErrorCode"]);
            // Data is compared as JSON, so the whole args object must match, not only the fields
            // the subscriber set.
            Assert.Equal(JObject.Parse(data), reply["Data"]);
        }

        [Fact]
        public async Task TestRouteRepliesWithItsSampleAndMovesTheWindow()
        {
            ChangeLayoutEventArgs raised = null;
            _controller.ChangeLayoutEvent += (s, a) => raised = a;

            // This route answers with its own sample object rather than a CommandReply, so
            // className is read at the top level.
            JObject reply = await Send(HttpMethod.Get, "/test", null);

            Assert.Equal("tt", (string)reply["className"]);
            Assert.Equal(100, raised.X);
            Assert.Equal(100, raised.Y);
        }

        [Fact]
        public async Task BadRequestsGetTheirErrorAndTheServerGoesOn()
        {
            bool isRaised = false;
            _controller.ChangeThemeEvent += (s, a) => isRaised = true;

            // Each failure is expected to come back with HTTP 200 and an ErrorCode in the body: 1
            // for a body that is not application/json, is malformed, or holds an enum name that
            // does not parse, and 2 for a JSON null. The unknown path is the only 404, because
            // FindRoute finds no method for it.
            Assert.Equal(1, (int)(await Send(HttpMethod.Post, "/keyboard/theme", new StringContent("{\"Theme\":1}", Encoding.UTF8, "text/plain")))["ErrorCode"]);
            Assert.Equal(2, (int)(await Send(HttpMethod.Post, "/keyboard/theme", new StringContent("null", Encoding.UTF8, "application/json")))["ErrorCode"]);
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/keyboard/nothing")).StatusCode);
            Assert.Equal(1, (int)(await Send(HttpMethod.Post, "/keyboard/theme", new StringContent("{Theme:", Encoding.UTF8, "application/json")))["ErrorCode"]);
            Assert.Equal(1, (int)(await Send(HttpMethod.Post, "/keyboard/theme", new StringContent("{\"Theme\":\"Blue\"}", Encoding.UTF8, "application/json")))["ErrorCode"]);
            // None of the failed requests may reach the subscriber.
            Assert.False(isRaised);

            // A valid request after all of them shows that the single serving thread is still
            // running, and it raises the event.
            Assert.Equal(0, (int)(await Send(HttpMethod.Post, "/keyboard/theme", new StringContent("{\"Theme\":1}", Encoding.UTF8, "application/json")))["ErrorCode"]);
            Assert.True(isRaised);
        }

        private async Task<JObject> Send(HttpMethod method, string path, HttpContent content)
        {
            HttpResponseMessage response = await _client.SendAsync(new HttpRequestMessage(method, path) { Content = content });
            // Status 200 is required even for the error cases, since failures are reported through
            // ErrorCode.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
