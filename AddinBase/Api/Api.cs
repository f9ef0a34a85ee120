using Newtonsoft.Json;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace AddinBase.Api
{
    /// <summary>
    /// Calls of the upload service at the ApiUrl setting: the device-code sign-in of OAuth 2.0
    /// (RFC 8628) and the upload. Each returns null when the service can't be reached.
    /// </summary>
    public class Api
    {
        public static Api instance = new Api();

        private const int ChunkSize = 64 * 1024;

        private readonly string apiUrl = ConfigurationManager.AppSettings["ApiUrl"];

        internal DeviceCodeResponse BeginLogin()
        {
            return PostForm<DeviceCodeResponse>("oauth/device_authorization", "");
        }

        /// <summary>
        /// An error answer such as authorization_pending comes back without access_token.
        /// </summary>
        internal TokenResponse GetToken(string deviceCode)
        {
            return PostForm<TokenResponse>("oauth/token",
                "grant_type=" + Uri.EscapeDataString("urn:ietf:params:oauth:grant-type:device_code") +
                "&device_code=" + Uri.EscapeDataString(deviceCode));
        }

        /// <summary>
        /// Sends the file as multipart/form-data under fileName, reporting 0 to 100 as it goes.
        /// </summary>
        public AssembliesResponse PostAssemblyFile(string token, string filePath, Action<int> progress, string fileName)
        {
            string boundary = Guid.NewGuid().ToString("N");
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\n" +
                "Content-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\n" +
                "Content-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            byte[] file = File.ReadAllBytes(filePath);

            return Post<AssembliesResponse>("assemblies", "multipart/form-data; boundary=" + boundary, token,
                head.Length + file.Length + tail.Length, stream =>
                {
                    stream.Write(head, 0, head.Length);
                    for (int sent = 0; sent < file.Length; sent += ChunkSize)
                    {
                        progress((int)(100L * sent / file.Length));
                        stream.Write(file, sent, Math.Min(ChunkSize, file.Length - sent));
                    }
                    stream.Write(tail, 0, tail.Length);
                    progress(100);
                });
        }

        private T PostForm<T>(string path, string form) where T : class
        {
            byte[] body = Encoding.ASCII.GetBytes(form);
            return Post<T>(path, "application/x-www-form-urlencoded", null, body.Length,
                stream => stream.Write(body, 0, body.Length));
        }

        /// <summary>
        /// Reads the answer's body whatever its status, so the service's error reaches the caller.
        /// </summary>
        private T Post<T>(string path, string contentType, string token, long length, Action<Stream> writeBody) where T : class
        {
            WebResponse response;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(apiUrl + path);
                request.Method = "POST";
                request.ContentType = contentType;
                request.ContentLength = length;
                // Sends the body as it is written, so progress follows the upload.
                request.AllowWriteStreamBuffering = false;
                if (token != null)
                {
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                }
                using (Stream stream = request.GetRequestStream())
                {
                    writeBody(stream);
                }
                response = request.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    return null;
                }
                response = ex.Response;
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
