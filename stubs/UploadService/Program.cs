// Stand-in for the upload service, not the service itself: OAuth 2.0 device-code sign-in
// (RFC 8628), whose approval page only approves, the upload of assemblies, and a plain page in
// place of the viewer. Usage: UploadService.exe PREFIX STORE_FOLDER, PREFIX as in ApiUrl.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace UploadService
{
    class Program
    {
        const int DeviceCodeSeconds = 600;
        const int TokenSeconds = 3600;

        class DeviceCode
        {
            public string UserCode;
            public DateTime Expires;
            public bool Approved;
        }

        static readonly Dictionary<string, DeviceCode> deviceCodes = new Dictionary<string, DeviceCode>();
        // Issued access token -> the user code it was signed in with.
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        static readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        // Latin-1 maps each byte to one char, so a multipart body can be searched as text.
        static readonly Encoding latin1 = Encoding.GetEncoding(28591);
        static string prefix;
        static string store;

        static void Main(string[] args)
        {
            prefix = args[0];
            store = args[1];
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening at " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Answer(context, 500, new { message = ex.Message });
                }
            }
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string route = request.HttpMethod + " " + request.Url.AbsolutePath;
            string body = latin1.GetString(ReadAll(request.InputStream));
            if (route == "POST /oauth/device_authorization")
            {
                string code = Guid.NewGuid().ToString("N");
                string userCode = code.Substring(0, 8).ToUpperInvariant();
                deviceCodes[code] = new DeviceCode { UserCode = userCode, Expires = DateTime.Now.AddSeconds(DeviceCodeSeconds) };
                Answer(context, 200, new
                {
                    device_code = code,
                    user_code = userCode,
                    verification_uri = prefix + "device",
                    verification_uri_complete = prefix + "device?user_code=" + userCode,
                    expires_in = DeviceCodeSeconds,
                    interval = 5
                });
            }
            else if (route == "GET /device")
            {
                // Stands for the user signing in and approving the code.
                string userCode = request.QueryString["user_code"];
                foreach (var code in deviceCodes.Values)
                {
                    if (code.UserCode == userCode)
                    {
                        code.Approved = true;
                        Page(context, 200, "Code " + userCode + " is approved; return to Creo.");
                        return;
                    }
                }
                Page(context, 404, "Unknown code " + userCode);
            }
            else if (route == "POST /oauth/token")
            {
                // Only device_code is read here and grant_type is ignored. Under RFC 8628 the
                // request must carry the device-code grant type, and RFC 6749 answers any other
                // grant type with unsupported_grant_type.
                string deviceCode = HttpUtility.ParseQueryString(body)["device_code"] ?? "";
                DeviceCode code;
                if (!deviceCodes.TryGetValue(deviceCode, out code))
                {
                    Answer(context, 400, new { error = "invalid_grant" });
                }
                else if (DateTime.Now > code.Expires)
                {
                    Answer(context, 400, new { error = "expired_token" });
                }
                else if (!code.Approved)
                {
                    Answer(context, 400, new { error = "authorization_pending" });
                }
                else
                {
                    deviceCodes.Remove(deviceCode);
                    string token = Guid.NewGuid().ToString("N");
                    // The token is stored with no expiry and is never checked against
                    // TokenSeconds, so in this stub it stays valid until the process stops, unlike
                    // RFC 6749, where expires_in is the token's lifetime.
                    tokens[token] = code.UserCode;
                    Answer(context, 200, new { access_token = token, token_type = "Bearer", expires_in = TokenSeconds });
                }
            }
            else if (route == "POST /assemblies")
            {
                Upload(context, body);
            }
            else if (route.StartsWith("GET /viewer/") && stored.ContainsKey(route.Substring(12)))
            {
                string id = route.Substring(12);
                Page(context, 200, stored[id] + ": " + new FileInfo(Path.Combine(store, id, stored[id])).Length + " bytes");
            }
            else
            {
                Answer(context, 404, new { message = "Not found: " + route });
            }
        }

        static void Upload(HttpListenerContext context, string body)
        {
            string authorization = context.Request.Headers["Authorization"] ?? "";
            string user;
            if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out user))
            {
                Answer(context, 401, new { message = "Sign in first: the access token is missing or unknown" });
                return;
            }

            string contentType = context.Request.ContentType ?? "";
            string boundary = "\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
            int start = body.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            int end = body.IndexOf(boundary, Math.Max(start, 0), StringComparison.Ordinal);
            string name = Path.GetFileName(Regex.Match(body, "filename=\"([^\"]*)\"").Groups[1].Value);
            if (start < 4 || end < 0 || name == "")
            {
                Answer(context, 400, new { message = "The request holds no file" });
                return;
            }

            string id = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(store, id));
            File.WriteAllBytes(Path.Combine(store, id, name), latin1.GetBytes(body.Substring(start, end - start)));
            stored[id] = name;
            Answer(context, 200, new
            {
                message = "Uploaded " + name,
                assembly = new
                {
                    _id = id,
                    isPublic = false,
                    name = name,
                    path = "/" + id + "/" + name,
                    uploadedAt = DateTime.UtcNow.ToString("o"),
                    uploadedBy = user
                },
                viewerUrl = prefix + "viewer/" + id
            });
        }

        static byte[] ReadAll(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }

        static void Answer(HttpListenerContext context, int status, object body)
        {
            Send(context, status, "application/json", JsonConvert.SerializeObject(body));
        }

        static void Page(HttpListenerContext context, int status, string text)
        {
            Send(context, status, "text/html; charset=utf-8", "<html><body><p>" + WebUtility.HtmlEncode(text) + "</p></body></html>");
        }

        static void Send(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
