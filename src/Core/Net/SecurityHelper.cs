/*
 * Provides the plumbing CasinoClient relies on: the Base64 form of a command, and the objects that
 * carry a request's context from the call that starts it into the asynchronous handlers.
 * CreateResponse copies the method name into each result.
 */
using System;
using System.Text;

namespace Vellalia.Core.Net
{
    class SecurityHelper
    {
        static private string PadToMultipleOf(string src, int pad)
        {
            string res = "";

            // Rounds the length up to the next multiple of pad: length 10 with pad 8 gives 16, so
            // six spaces are appended.
            int len = ((src.Length + pad - 1) / pad) * pad;

            if (len != src.Length)
            {
                res = src;
                while (res.Length != len)
                    res += ' ';
            }
            else
            {
                res = src;
            }

            return res;
        }

        static public string Encrypt(string dataToEncrypt)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(dataToEncrypt));
        }

    }

    class PostRequestObject
    {
        public PostRequestObject(System.Net.HttpWebRequest request, CasinoClientState state, string data)
        {
            this.Request = request;
            this.State = state;
            this.Data = data;
        }

        public System.Net.HttpWebRequest Request;
        public CasinoClientState State;
        public string Data;
    }

    class CasinoClientState
    {

        /// <summary>
        /// -1 marks a call with no user tag. QueryRandom is the only caller that sets it.
        /// </summary>
        public int dwUser = -1;

        public string methodName;
        public System.Net.HttpWebRequest request;
        public Action<CasinoClientResponse> callback;

        public CasinoClientResponse CreateResponse()
        {
            return new CasinoClientResponse() { methodName = methodName };
        }
    }
}
