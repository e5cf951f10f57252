/*
 * Serves keyboard settings over HTTP: each public method carries a Route naming an HTTP verb and
 * path, takes the listener context, and answers with one JSON reply through OutputJson, which
 * closes the output stream. GET methods create an empty Get args object, raise the matching event
 * so subscribers fill it synchronously, and send it back as Data. POST methods first call
 * CheckData, which either parses the body into a Change args object or writes an error reply
 * itself; on success they raise the matching event and reply with ErrorCode 0. Setting values live
 * only in the subscribers; the class holds nothing but the events.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace TouchKeyBoard
{
    /// <summary>
    /// Exposes one Change and one Get event per keyboard setting; subscribers apply the changes and
    /// answer the queries, and this class stores none of the values itself.
    /// </summary>
    public class HttpCommanderController : IExternalCommandEvent
    {
        /// <summary>
        /// Raised by the POST layout route with the parsed body, and also by the test route with a
        /// fixed position.
        /// </summary>
        public event ChangeLayoutEventHandler ChangeLayoutEvent;
        public event ChangePositionEventHandler ChangePositionEvent;
        /// <summary>
        /// Get events receive a fresh args object and whatever the subscribers leave in it is sent
        /// back; with several subscribers they run in turn, so the last one to write a property
        /// wins.
        /// </summary>
        public event GetLayoutEventHandler GetLayoutEvent;
        public event ChangeDisplayModeEventHandler ChangeDisplayModeEvent;
        public event GetDisplayModeEventHandler GetDisplayModeEvent;
        public event ChangeVisibilityEventHandler ChangeVisibilityEvent;
        public event GetVisibilityEventHandler GetVisibilityEvent;
        public event ChangeThemeEventHandler ChangeThemeEvent;
        public event GetThemeEventHandler GetThemeEvent;
        public event ChangeLanguageEventHandler ChangeLanguageEvent;
        public event GetLanguageEventHandler GetLanguageEvent;

        public event ChangeConfigEventHandler ChangeConfigEvent;
        public event GetConfigEventHandler GetConfigEvent;

        public event ChangeIMELangEditableEventHandler ChangeIMELangEditableEvent;
        public event GetIMELangEditableEventHandler GetIMELangEditableEvent;

        public event ChangeTestModeEventHandler ChangeTestModeEvent;
        public event GetTestModeEventHandler GetTestModeEvent;

        public event ChangeClearSpecialKeyWhenHiddenEventHandler ChangeClearSpecialKeyWhenHiddenEvent;
        public event GetClearSpecialKeyWhenHiddenEventHandler GetClearSpecialKeyWhenHiddenEvent;

        /// <summary>
        /// Diagnostic route: logs the caller's endpoint and URL to the console, replies with a
        /// fixed placeholder item, then raises ChangeLayoutEvent with X and Y at 100 and Width and
        /// Height left at 0.
        /// </summary>
        [Route(Method = "get", Path = "/test")]
        public void OnTest(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Console.WriteLine($"Request received from {request.RemoteEndPoint} : {request.Url}");

            TouchKeyBoard.WhiteListItem item = new WhiteListItem();
            item.className = "tt";
            item.id = "33";
            item.name = "ff";
            item.type = "dd";

            OutputJson(item, context);
            // The reply is already written and the stream closed at this point, so nothing the
            // layout subscriber does can change what this caller receives.
            ChangeLayoutEvent?.Invoke(this, new ChangeLayoutEventArgs() { X = 100, Y = 100 });
        }

        /// <summary>
        /// Shares its path with the POST route below; the Route Method value tells them apart.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/layout")]
        public void OnGetLayout(HttpListenerContext context)
        {
            GetLayoutEventArgs args = new GetLayoutEventArgs();
            // Subscribers run synchronously on this thread, so the args are fully populated when
            // the reply is built; an exception from a subscriber leaves this method before any
            // reply is written.
            NotifyGetLayoutEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Example: a POST with Content-Type application/json and body
        /// {"X":10,"Y":20,"Width":800,"Height":300} becomes a ChangeLayoutEventArgs with those four
        /// values, which is passed unchanged to the subscribers.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/layout")]
        public void OnChangedLayout(HttpListenerContext context)
        {
            // On false the error reply has already been sent and the stream closed, so returning
            // here is required; a second reply would be written to a closed output stream.
            if (!CheckData(context, out ChangeLayoutEventArgs args))
                return;
            NotifyChangedLayoutEvent(args);
            // ErrorCode 0 is sent whether or not any subscriber was attached or accepted the
            // value.
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Moves the keyboard without resizing it: the body carries only X and Y.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/position")]
        public void OnChangedPosition(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangePositionEventArgs args))
                return;
            NotifyChangePositionEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// DisplayMode is an enum; Newtonsoft accepts it as a number or a member name, and a name
        /// it does not recognise fails parsing and gets error code 1.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/display-mode")]
        public void OnChangedKeyboardDisplayMode(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeDisplayModeEventArgs args))
                return;
            NotifyChangedKeyboardDisplayModeEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        [Route(Method = "get", Path = "/keyboard/display-mode")]
        public void OnGetDisplayMode(HttpListenerContext context)
        {
            GetDisplayModeEventArgs args = new GetDisplayModeEventArgs();
            NotifyGetKeyboardDisplayModeEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// No check is made that a subscriber answered, so ErrorCode 0 is returned even when
        /// Visibility is still the default.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/visibility")]
        public void OnGetVisibility(HttpListenerContext context)
        {
            GetVisibilityEventArgs args = new GetVisibilityEventArgs();
            NotifyGetVisibilityEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        [Route(Method = "post", Path = "/keyboard/visibility")]
        public void OnChangeVisibility(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeVisibilityEventArgs args))
                return;
            NotifyChangedVisibilityEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        [Route(Method = "get", Path = "/keyboard/theme")]
        public void OnGetTheme(HttpListenerContext context)
        {
            GetThemeEventArgs args = new GetThemeEventArgs();
            NotifyGetThemeEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// A body of {} passes CheckData because the args object is non-null, so it reaches
        /// subscribers as a real change to the enum's zero theme.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/theme")]
        public void OnChangeTheme(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeThemeEventArgs args))
                return;
            NotifyChangeThemeEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Follows the same query pattern: Language is whatever LanguageType the last subscriber
        /// assigned.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/language")]
        public void OnGetLanguage(HttpListenerContext context)
        {
            GetLanguageEventArgs args = new GetLanguageEventArgs();
            NotifyGetLanguageEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Any failure before the event, from the content type or the body, is answered by
        /// CheckData and the event is not raised.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/language")]
        public void OnChangeLanguage(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeLanguageEventArgs args))
                return;
            NotifyChangeLanguageEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// With no subscriber the flag goes out as false, the bool default.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/ime-lang-editable")]
        public void OnGetIMELangEditable(HttpListenerContext context)
        {
            GetIMELangEditableEventArgs args = new GetIMELangEditableEventArgs();
            NotifyGetIMELangEditableEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// A body that leaves out CanChangeIMELanguage still passes CheckData and is raised as
        /// false.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/ime-lang-editable")]
        public void OnChangeIMELangEditable(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeIMELangEditableEventArgs args))
                return;

            NotifyChangeIMELangEditableEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Unless a subscriber assigns a KeyBoardConfig, the reply carries a null Config.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/config")]
        public void OnGetConfig(HttpListenerContext context)
        {
            GetConfigEventArgs args = new GetConfigEventArgs();
            NotifyGetConfigEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Because {} parses to a non-null args object, subscribers must expect Config to be null.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/config")]
        public void OnChangeConfig(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeConfigEventArgs args))
                return;

            NotifyChangeConfigEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Test mode is only read and set through events here; nothing in this class behaves
        /// differently in test mode.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/test-mode")]
        public void OnGetTestMode(HttpListenerContext context)
        {
            GetTestModeEventArgs args = new GetTestModeEventArgs();
            NotifyGetTestModeEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// A body that omits IsTestMode is raised as false.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/test-mode")]
        public void OnChangeTestMode(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeTestModeEventArgs args))
                return;

            NotifyChangeTestModeEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Unlike the other boolean settings, a body that omits IsClearSpecialKeyWhenHidden is
        /// raised as true, the value its args class starts with.
        /// </summary>
        [Route(Method = "post", Path = "/keyboard/clear-spkey-hidden")]
        public void OnChangeClearSpecialKeyWhenHidden(HttpListenerContext context)
        {
            if (!CheckData(context, out ChangeClearSpecialKeyWhenHiddenEventArgs args))
                return;

            NotifyChangeClearSpecialKeyWhenHiddenEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// With no subscriber the reply reports true, not false.
        /// </summary>
        [Route(Method = "get", Path = "/keyboard/clear-spkey-hidden")]
        public void OnGetClearSpecialKeyWhenHidden(HttpListenerContext context)
        {
            GetClearSpecialKeyWhenHiddenEventArgs args = new GetClearSpecialKeyWhenHiddenEventArgs();
            NotifyGetClearSpecialKeyWhenHiddenEvent(args);
            CommandReply reply = new CommandReply()
            {
                ErrorCode = 0,
                Data = args
            };

            OutputJson(reply, context);
        }

        /// <summary>
        /// Parses the request body into T. On failure it writes the error reply itself and returns
        /// false, leaving paramData at default(T). Error codes: 1 means the content type was wrong
        /// or the body did not parse into T, 2 means the body parsed to null.
        /// </summary>
        private bool CheckData<T>(HttpListenerContext context, out T paramData)
        {
            // An out parameter must be set before every return, so it starts at default(T), which
            // is null for the class types passed in here.
            paramData = default(T);
            HttpListenerRequest request = context.Request;
            CommandReply reply = new CommandReply();
            // Only the media type is compared, so "application/json; charset=utf-8" is JSON too.
            string mediaType = request.ContentType?.Split(';')[0].Trim();
            // A request with no Content-Type header leaves mediaType null and gets error code 1;
            // the comparison is exact and case-sensitive, so APPLICATION/JSON is refused as well.
            if (mediaType != "application/json")
            {
                reply.ErrorCode = 1;
                reply.ErrorString = "Data must be json";
                OutputJson(reply, context);
                return false;
            }

            // The body is decoded as UTF-8 whatever charset the Content-Type names.
            Encoding encoding = Encoding.UTF8;
            StreamReader sr = new StreamReader(request.InputStream, encoding);

            // The whole body is read into one string before parsing begins.
            string jsonText = sr.ReadToEnd();
            // An empty or whitespace body, or the literal null, yields null and so error code 2. A
            // body with fields unknown to T still parses, and those fields are ignored. A body that
            // is not JSON, or has a field of the wrong type, gets error code 1.
            try
            {
                paramData = JsonConvert.DeserializeObject<T>(jsonText);
            }
            catch (JsonException)
            {
                reply.ErrorCode = 1;
                reply.ErrorString = "Data must be json";
                OutputJson(reply, context);
                return false;
            }
            if (paramData == null)
            {
                reply.ErrorCode = 2;
                reply.ErrorString = "Data must match the protocol";
                OutputJson(reply, context);
                return false;
            }
            // Only on this path is paramData non-null and no reply written yet, so the caller must
            // write the reply.
            return true;
        }

        /// <summary>
        /// Serializes jsonObj with Newtonsoft's default settings and sends it as the complete
        /// response body.
        /// </summary>
        private void OutputJson<T>(T jsonObj, HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string jsonString = JsonConvert.SerializeObject(jsonObj);
            // The status is 200 for error replies as well; failures show only in the reply's
            // ErrorCode and ErrorString.
            response.StatusCode = (int)HttpStatusCode.OK;
            response.StatusDescription = "OK";
            response.ContentType = "application/json; charset=utf-8";
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(jsonString);
            // The length is the UTF-8 byte count, not the string length: a body containing "é"
            // counts two bytes for that single character.
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            // Closing the output stream ends the response, so this is the last write for the
            // request and no route may call OutputJson twice.
            output.Close();
        }

        /// <summary>
        /// Each Notify method raises its event only when something is subscribed; with no
        /// subscriber it does nothing and the args keep their initial values, which a GET route
        /// then returns.
        /// </summary>
        private void NotifyChangedLayoutEvent(ChangeLayoutEventArgs args)
        {
            if (ChangeLayoutEvent != null)
            {
                ChangeLayoutEvent(this, args);
            }
        }

        private void NotifyChangePositionEvent(ChangePositionEventArgs args)
        {
            if (ChangePositionEvent != null)
            {
                ChangePositionEvent(this, args);
            }
        }

        private void NotifyGetLayoutEvent(GetLayoutEventArgs args)
        {
            if (GetLayoutEvent != null)
            {
                GetLayoutEvent(this, args);
            }
        }

        private void NotifyChangedKeyboardDisplayModeEvent(ChangeDisplayModeEventArgs args)
        {
            if (ChangeDisplayModeEvent != null)
            {
                ChangeDisplayModeEvent(this, args);
            }
        }

        private void NotifyGetKeyboardDisplayModeEvent(GetDisplayModeEventArgs args)
        {
            if (GetDisplayModeEvent != null)
            {
                GetDisplayModeEvent(this, args);
            }
        }

        private void NotifyChangedVisibilityEvent(ChangeVisibilityEventArgs args)
        {
            if (ChangeVisibilityEvent != null)
            {
                ChangeVisibilityEvent(this, args);
            }
        }

        private void NotifyGetVisibilityEvent(GetVisibilityEventArgs args)
        {
            if (GetVisibilityEvent != null)
            {
                GetVisibilityEvent(this, args);
            }
        }

        private void NotifyChangeThemeEvent(ChangeThemeEventArgs args)
        {
            if (ChangeThemeEvent != null)
            {
                ChangeThemeEvent(this, args);
            }
        }

        private void NotifyGetThemeEvent(GetThemeEventArgs args)
        {
            if (GetThemeEvent != null)
            {
                GetThemeEvent(this, args);
            }
        }

        private void NotifyChangeLanguageEvent(ChangeLanguageEventArgs args)
        {
            if (ChangeLanguageEvent != null)
            {
                ChangeLanguageEvent(this, args);
            }
        }

        private void NotifyGetLanguageEvent(GetLanguageEventArgs args)
        {
            if (GetLanguageEvent != null)
            {
                GetLanguageEvent(this, args);
            }
        }

        private void NotifyChangeIMELangEditableEvent(ChangeIMELangEditableEventArgs args)
        {
            if (ChangeIMELangEditableEvent != null)
            {
                ChangeIMELangEditableEvent(this, args);
            }
        }

        private void NotifyGetIMELangEditableEvent(GetIMELangEditableEventArgs args)
        {
            if (GetIMELangEditableEvent != null)
            {
                GetIMELangEditableEvent(this, args);
            }
        }

        private void NotifyChangeConfigEvent(ChangeConfigEventArgs args)
        {
            if (ChangeConfigEvent != null)
            {
                ChangeConfigEvent(this, args);
            }
        }

        private void NotifyGetConfigEvent(GetConfigEventArgs args)
        {
            if (GetConfigEvent != null)
            {
                GetConfigEvent(this, args);
            }
        }

        private void NotifyChangeTestModeEvent(ChangeTestModeEventArgs args)
        {
            if (ChangeTestModeEvent != null)
            {
                ChangeTestModeEvent(this, args);
            }
        }

        private void NotifyGetTestModeEvent(GetTestModeEventArgs args)
        {
            if (GetTestModeEvent != null)
            {
                GetTestModeEvent(this, args);
            }
        }

        private void NotifyChangeClearSpecialKeyWhenHiddenEvent(ChangeClearSpecialKeyWhenHiddenEventArgs args)
        {
            if (ChangeClearSpecialKeyWhenHiddenEvent != null)
            {
                ChangeClearSpecialKeyWhenHiddenEvent(this, args);
            }
        }

        /// <summary>
        /// Last of the Get and Change pairs; each setting uses the same set of pieces: an event
        /// pair, Notify methods, args classes and GET and POST routes.
        /// </summary>
        private void NotifyGetClearSpecialKeyWhenHiddenEvent(GetClearSpecialKeyWhenHiddenEventArgs args)
        {
            if (GetClearSpecialKeyWhenHiddenEvent != null)
            {
                GetClearSpecialKeyWhenHiddenEvent(this, args);
            }
        }
    }
}
