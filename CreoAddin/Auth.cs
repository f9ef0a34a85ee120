/*
 * Adapts AuthBase to this add-in: login data is held only in this object's field, so it lasts as
 * long as the instance, and URLs are opened through Utils.OpenUrl.
 */
using AddinBase;
using AddinBase.Api;
using AddinBase.Model;
using pfcls;
using System;

namespace CreoAddin
{
    public class Auth : AuthBase
    {
        IpfcSession session;

        /// <summary>
        /// Stays null until PutLoginData runs, so GetLoginData returns null on a fresh instance.
        /// </summary>
        String LoginData = null;

        public Auth(IpfcSession session)
        {
            this.session = session;
        }

        protected override string GetLoginData()
        {
            return LoginData;
        }

        protected override void OpenUrl(string url)
        {
            Utils.OpenUrl(url);
        }

        protected override void PutLoginData(string data)
        {
            LoginData = data;
        }
    }
}
