using System;
using System.Collections.Generic;
using System.Net.Http;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Asks the maker's licence server to confirm a licence.
    /// </summary>
    internal static class LicenseServer
    {
        #region Fields

        private static readonly HttpClient m_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        #endregion

        #region Methods

        /// <summary>
        /// Posts the licence's fields as a form to the server. The server confirms the licence
        /// with a success status; any other status is a refusal. A refusal, no server address or
        /// no answer throws.
        /// </summary>
        internal static void Confirm(string serverUrl, string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, serverUrl))
            {
                request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "FirstName", firstName },
                    { "LastName", lastName },
                    { "EMail", eMail },
                    { "HardwareId", hardwareId },
                    { "Key", key }
                });

                using (HttpResponseMessage response = m_Client.Send(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(LngTextProvider.GetText("MessageLicenseInvalid"));
                    }
                }
            }
        }

        #endregion
    }
}
