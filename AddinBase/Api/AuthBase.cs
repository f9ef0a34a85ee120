/*
 * Runs a device-code sign-in. Login asks the server for a device code, stores the pending state
 * and opens the verification page. A five-second timer then polls for a token and marks the
 * session as logged in or expired. All state lives in one LoginData record, serialized to JSON and
 * kept in the derived class's storage, so each method reads it fresh and writes the whole record
 * back. Every public method and the timer tick lock on the AuthBase type, so these
 * read-modify-write cycles never interleave across threads or instances.
 */
using AddinBase.Interface;
using Newtonsoft.Json;
using System;
using System.Threading;

namespace AddinBase.Api
{
    public abstract class AuthBase : IAuth
    {
        /// <summary>
        /// The timer's first delay and its repeat period, in seconds; the constructor multiplies it
        /// by 1000 for milliseconds.
        /// </summary>
        private const int TimerPeriodSec = 5;
        private const int timeoutLoginningSec = 180;

        protected abstract void OpenUrl(string url);
        protected abstract void PutLoginData(string data);
        protected abstract string GetLoginData();

        public void TimerTick(object state)
        {
            // The timer fires on a thread-pool thread, so it shares the lock with Login, Logout,
            // IsLogin and GetToken.
            lock (typeof(AuthBase))
            {
                LoginData loginData = ReadLoginData();
                DateTime dateTimeNow = DateTime.Now;
                // With nothing stored yet, Login has never run and there is nothing to poll or
                // expire.
                if (loginData == null)
                {
                    return;
                }

                // ユーザーがログイン済みならば
                if (loginData.IsLoggined)
                {
                    // ログイン済みだが、有効期限切れならば
                    if (dateTimeNow > loginData.Expiration)
                    {
                        // ログアウト状態にする
                        loginData.IsLoggined = false;
                        WriteLoginData(loginData);
                    }
                }
                // ログイン処理中ならば
                else if (dateTimeNow > loginData.EndLoginning)
                {
                    // ログイン完了待ちだが、認証のタイムアウトしてしまったならば
                    // ログイン再開させる
                    loginData.DeviceCode = null;
                    loginData.CheckUrl = null;

                }
                // ログイン完了チェックをサーバーに問い合わせる
                else if (loginData.DeviceCode != null && loginData.CheckUrl != null)
                {
                    // A null response or empty access token leaves the record untouched, so the
                    // next tick five seconds later asks again.
                    TokenResponse tokenResponse = Api.instance.GetToken(loginData.DeviceCode);

                    if (tokenResponse != null && !String.IsNullOrEmpty(tokenResponse.access_token))
                    {
                        // サーバーからログイン済み情報が返ってきたらIsLogginedをTRUEにする
                        loginData.IsLoggined = true;
                        loginData.Token = tokenResponse.access_token;
                        // This replaces the 48-hour placeholder set by Login; an expires_in of
                        // 3600 gives a session ending one hour after this tick.
                        loginData.Expiration = DateTime.Now.AddSeconds(tokenResponse.expires_in);
                        WriteLoginData(loginData);
                    }

                }
            }
        }

        // ユーザー用のデータ保管場所に保存されているログイン情報を読む
        private LoginData ReadLoginData()
        {
            string data = GetLoginData();
            LoginData loginData = null;
            // A null from storage means no record and returns null rather than an empty LoginData.
            if (data != null)
            {
                loginData = JsonConvert.DeserializeObject<LoginData>(data);
            }
            return loginData;
        }

        /// <summary>
        /// The whole record is serialized and handed to the derived class, replacing whatever it
        /// held before.
        /// </summary>
        private void WriteLoginData(LoginData loginData)
        {
            string data = JsonConvert.SerializeObject(loginData);
            PutLoginData(data);
        }

        // タイマーイベントを送出するタイマー
        private System.Threading.Timer timer = null;

        /// <summary>
        /// The first tick comes 5000 ms after construction and then every 5000 ms.
        /// </summary>
        protected AuthBase()
        {
            timer = new System.Threading.Timer(
                    new TimerCallback(TimerTick),
                    null,
                    TimerPeriodSec * 1000,
                    TimerPeriodSec * 1000);
        }

        /// <summary>
        /// Does nothing if already logged in; otherwise it starts a fresh record, discarding any
        /// earlier pending codes.
        /// </summary>
        public void Login()
        {
            lock (typeof(AuthBase))
            {

                // 既にログイン済みならこれ以上は何もしない
                LoginData loginData = ReadLoginData();
                if (loginData != null && loginData.IsLoggined)
                {
                    return;
                }

                // ログイン開始する
                DateTime dateTimeNow = DateTime.Now;
                // The request time is taken before this call, so the login window is measured from
                // when the request started.
                DeviceCodeResponse deviceCodeResponse = Api.instance.BeginLogin();
                // ログイン情報の更新
                loginData = new LoginData();
                // If the server gives no device code, nothing is stored and no page is opened.
                if (deviceCodeResponse != null)
                {
                    loginData.DeviceCode = deviceCodeResponse.device_code;
                    loginData.UserCode = deviceCodeResponse.user_code;
                    // An expires_in of 600 lets the timer keep polling for ten minutes after the
                    // request.
                    loginData.EndLoginning = dateTimeNow.AddSeconds(deviceCodeResponse.expires_in);
                    // A placeholder expiry that keeps IsLogin's expiry check from failing while
                    // login is pending; a successful poll overwrites it.
                    loginData.Expiration = dateTimeNow.AddHours(48);
                    loginData.CheckUrl = deviceCodeResponse.verification_uri;
                    loginData.OpenUrl = deviceCodeResponse.verification_uri_complete;
                    WriteLoginData(loginData);

                    // The browser opens only after the record is saved, so the next tick can
                    // already see the device code.
                    OpenUrl(loginData.OpenUrl);
                }
            }
        }

        /// <summary>
        /// A pending login, with its device code set but not yet confirmed, still returns false.
        /// </summary>
        public bool IsLogin()
        {
            lock (typeof(AuthBase))
            {
                LoginData loginData = ReadLoginData();
                // Logout clears DeviceCode, so a logged-out record fails here without reaching
                // IsLoggined.
                if (loginData == null ||
                    DateTime.Now > loginData.Expiration ||
                    loginData.DeviceCode == null)
                {
                    return false;
                }

                return loginData.IsLoggined;
            }
        }

        public void Logout()
        {
            lock (typeof(AuthBase))
            {
                LoginData loginData = ReadLoginData();
                if (loginData == null)
                {
                    return;
                }

                // Only an active session is cleared; a pending login is left as stored.
                if (loginData.IsLoggined == false)
                {
                    return;
                }

                loginData.IsLoggined = false;
                loginData.DeviceCode = null;
                loginData.EndLoginning = DateTime.MinValue;
                loginData.CheckUrl = null;
                loginData.Expiration = DateTime.MinValue;
                loginData.OpenUrl = null;
                loginData.Token = null;
                loginData.UserCode = null;
                WriteLoginData(loginData);
            }
        }

        /// <summary>
        /// Checks expiry itself because the timer may lag by up to five seconds in marking the
        /// session expired.
        /// </summary>
        public string GetToken()
        {
            lock (typeof(AuthBase))
            {
                LoginData loginData = ReadLoginData();
                if (loginData == null)
                {
                    return null;
                }

                if (loginData.IsLoggined == false)
                {
                    return null;
                }

                if (DateTime.Now > loginData.Expiration)
                {
                    return null;
                }

                return loginData.Token;
            }
        }
    }

    /// <summary>
    /// The server's reply to a login request; expires_in is seconds until the device code lapses.
    /// </summary>
    internal class DeviceCodeResponse
    {
        public string device_code = null;
        public string user_code = null;
        public string verification_uri = null;
        public string verification_uri_complete = null;
        public long expires_in = 0;
        public int interval = 0;
    }
    /// <summary>
    /// The server's reply to a poll; expires_in is the token's lifetime in seconds.
    /// </summary>
    internal class TokenResponse
    {
        public string access_token = null;
        public string token_type = null;
        public int expires_in = 0;
    }

    /// <summary>
    /// The single stored record; EndLoginning bounds polling, and Expiration bounds the session
    /// once logged in.
    /// </summary>
    public class LoginData
    {
        public string DeviceCode;
        public string UserCode;
        public string CheckUrl;
        public string OpenUrl;
        public bool IsLoggined;
        public DateTime Expiration;
        public string Token;
        public DateTime EndLoginning = DateTime.MinValue;
    }
}
