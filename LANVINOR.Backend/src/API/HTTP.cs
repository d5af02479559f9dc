/*
 * Sends blocking GET, POST and DELETE requests and turns each response into a body string plus an
 * enResult code. Every request builds its own HttpClient through createHttpClient, waits on the
 * task's Result, and disposes the client before returning. If sending throws, the result is
 * ConnectivityError and the return is null. Otherwise getResultFromStatusCode sets the result, and
 * the body is returned only for 2xx or 401 responses. Initialize returns false if building or
 * using any of the HTTP or JSON objects it tries throws, and Dispose clears the shared Random
 * under the same lock that Initialize uses.
 */
using System;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;

namespace LANVINOR.Backend.API
{
    public static class HTTP
    {
        /// <summary>
        /// Random instance shared by the class; it is written only while holding m_randomLock.
        /// </summary>
        private static Random m_random;
        private static object m_randomLock = new object();

        public static bool Initialize()
        {
            lock (m_randomLock)
            {
                m_random = new Random();
            }

            bool success = false;

            // Any exception in the steps below makes Initialize return false, including an
            // AggregateException from the blocked ReadAsStringAsync.
            try
            {
                // 1 - Create Http Client

                HttpClient httpClient = createHttpClient();

                if (httpClient != null)
                {
                    // 2 - Check String Content Object works 

                    StringContent strContent = new StringContent("parameters");

                    string retval = strContent.ReadAsStringAsync().Result;


                    // 3 - MediaTypeHeaderValue

                    System.Net.Http.Headers.MediaTypeHeaderValue mth = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                    // 4 - HttpResponseMessage

                    HttpResponseMessage rmsg = new HttpResponseMessage(System.Net.HttpStatusCode.OK);

                    bool val = rmsg.IsSuccessStatusCode;


                    // 5 - DataContractJsonSerializer

                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string));

                    MemoryStream ms = new MemoryStream(new byte[4]);

                    serializer.WriteObject(ms, null);


                    // success stays false unless every step above completed without throwing.
                    success = true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return success;
        }

        /// <summary>
        /// Clears the Random under the lock; Initialize has to run again to recreate it.
        /// </summary>
        public static void Dispose()
        {
            lock (m_randomLock)
            {
                m_random = null;
            }
        }

        /// <summary>
        /// Returns the response body for a 2xx or 401 status and null otherwise, and result says
        /// which case happened; for example, a 404 gives null with NotFound.
        /// </summary>
        public static string Get(string url, out enResult result)
        {
            // This is the default for the out parameter; each return path below replaces it.
            result = enResult.GeneralFailure;

            using (HttpClient client = createHttpClient())
            {
                HttpResponseMessage response;

                try
                {
                    // Result blocks until the request completes. A failure arrives as an
                    // AggregateException, which the catch turns into ConnectivityError.
                    response = client.GetAsync(url).Result;
                }
                catch (Exception)
                {
                    result = enResult.ConnectivityError;
                    return null;
                }

                // The result is set before the branch, so a 2xx code outside the mapped ones, such
                // as 204, still returns its body but reports Unknown.
                result = getResultFromStatusCode(response.StatusCode);

                if (response.IsSuccessStatusCode)
                {
                    // Reading the body is outside the try, so an exception here reaches the
                    // caller.
                    return response.Content.ReadAsStringAsync().Result;
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Bodies of 401 responses are returned too, so callers can read what the
                    // server sent with the refusal.
                    return response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends postcontent as a JSON body; the return value and result follow the same rules as
        /// Get.
        /// </summary>
        public static string Post(string url, string postcontent, out enResult result)
        {
            result = enResult.GeneralFailure;

            // StringContent throws on a null postcontent before any request is made.
            StringContent content = new StringContent(postcontent);
            // Replaces StringContent's default text/plain content type with application/json.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            using (HttpClient client = createHttpClient())
            {
                HttpResponseMessage response;

                try
                {
                    response = client.PostAsync(url, content).Result;
                }
                catch (Exception)
                {
                    result = enResult.ConnectivityError;
                    return null;
                }

                result = getResultFromStatusCode(response.StatusCode);

                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same flow and return rules as Get, using a DELETE request.
        /// </summary>
        public static string Delete(string url, out enResult result)
        {
            result = enResult.GeneralFailure;

            using (HttpClient client = createHttpClient())
            {
                HttpResponseMessage response;

                try
                {
                    response = client.DeleteAsync(url).Result;
                }
                catch (Exception)
                {
                    result = enResult.ConnectivityError;
                    return null;
                }

                result = getResultFromStatusCode(response.StatusCode);

                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Each call returns a new client that the caller must dispose. It uses the system default
        /// proxy, sends no default credentials and follows redirects, so callers see the status
        /// code of the final response.
        /// </summary>
        private static HttpClient createHttpClient()
        {
            return new HttpClient(new HttpClientHandler
            {
                UseDefaultCredentials = false,
                Proxy = WebRequest.DefaultWebProxy,
                UseProxy = true,
                AllowAutoRedirect = true
            });
        }

        /// <summary>
        /// Both 500 and 501 become ServerError, and both 200 and 201 become Success; any other
        /// code, for example 204 or 409, becomes Unknown.
        /// </summary>
        private static enResult getResultFromStatusCode(HttpStatusCode code)
        {
            switch (code)
            {
                case HttpStatusCode.BadRequest:
                    return enResult.BadRequest;
                case HttpStatusCode.Created:
                    return enResult.Success;
                case HttpStatusCode.Forbidden:
                    return enResult.Forbidden;
                case HttpStatusCode.InternalServerError:
                    return enResult.ServerError;
                case HttpStatusCode.NotFound:
                    return enResult.NotFound;
                case HttpStatusCode.NotImplemented:
                    return enResult.ServerError;
                case HttpStatusCode.OK:
                    return enResult.Success;
                case HttpStatusCode.ServiceUnavailable:
                    return enResult.ServerUnavailable;
                case HttpStatusCode.Unauthorized:
                    return enResult.Unauthorized;
                default:
                    return enResult.Unknown;
            }
        }


    }
}
