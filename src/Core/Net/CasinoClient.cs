/*
 * Sends the game's server calls as HTTP POST requests and reports each outcome through a callback
 * the caller passes in. Most Api methods follow one path: CreateCommand joins the arguments with
 * ';', SecurityHelper.Encrypt turns the result into Base64, CreateMethodUri puts it into a cmd
 * query parameter, and an asynchronous request starts. A CasinoClientState carries the request,
 * the callback and the method name to a Process*Response handler. Every handler turns a body that
 * parses as an integer into ErrorCode and any exception into -1. The login, random and timestamp
 * handlers parse other bodies into named values, while the default handler treats them as -1. The
 * bool return only reports whether the request was started, and the callback is invoked from the
 * request's completion, so it may run on another thread.
 */
using System;
using System.IO;
using Vellalia.Core.Serialization;
using System.Net;
using System.Text;

namespace Vellalia.Core.Net
{
	/// <summary>
	/// The object each callback receives. ErrorCode 0 means success. Any other integer is the code
	/// the server body contained, and -1 is also set on a transport or parse failure. Named values
	/// are stored through the inherited PersistentContainer accessors.
	/// </summary>
	public class CasinoClientResponse : PersistentContainer
	{
		/// <summary>
		/// internal, so the handlers in this assembly can set these fields while callers outside it
		/// can only read them through the properties.
		/// </summary>
		internal int errorCode = 0;
		internal string methodName;
		
		public int ErrorCode {get{return errorCode;}}
		
		public string MethodName {get{return methodName;}}
		
		public bool Succeeded {get{return (errorCode == 0);}}
		
	}
	
	public class CasinoClient : ICasinoClient
	{
		#region Fields
		
		/// <summary>
		/// Created on the first access of Client and reused afterwards.
		/// </summary>
		static CasinoClient instance;

		/// <summary>
		/// Address of the casino's gaming API; the start sets it from its command line or environment.
		/// </summary>
		public static string ServerAddress = "http://www.gaming-api.example/";

		/// <summary>
		/// Address of the random number service that QueryRandom asks.
		/// </summary>
		public static string RandomAddress = "http://www.random.org/";
		
		#endregion Fields
		#region Protected methods
	
		/// <summary>
		/// Joins the array with ';' and no escaping. Example: {"42", "player", "de"} gives
		/// "42;player;de". An empty array gives an empty string, and a value that itself contains
		/// ';' adds a field to what the server receives.
		/// </summary>
		protected string CreateCommand(string[] values)
		{
			string result = "";
			
			for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
			{
				result += values[i];
				if(i < values.GetUpperBound(0))
				{
					result += ';';
				}
			}
			
			return result;
		}
			
		protected Uri CreateMethodUri(string method, string[] names, string[] values)
		{
				// The two arrays must have the same bounds. Otherwise null is returned, and every
				// caller then starts no request.
				if ((names.GetLowerBound(0) != values.GetLowerBound(0)) || (names.GetUpperBound(0) != values.GetUpperBound(0)))
				{
					return null;
				}
				
				string uri = ServerAddress + "gamingapi.php?function=" + method;
			
				for (int i = names.GetLowerBound(0); i <= names.GetUpperBound(0); i++)
				{
					// Each value is percent-escaped and a null value becomes empty; names go in as
					// given. Escaping matters for Base64 text. Example: method apiLogin with cmd
					// "a+b=" yields ServerAddress +
					// "gamingapi.php?function=apiLogin&cmd=a%2Bb%3D".
					uri += "&" + names[i] + "=" + Uri.EscapeDataString(values[i] ?? "");
				}
				
				return new Uri(uri);
		}
		
		/// <summary>
		/// Starts a request with the caller's handler and state. Errors while building or starting
		/// it are swallowed, so the caller receives neither a return value nor a callback.
		/// </summary>
		protected void ExecuteMethod(string method, string[] names, string[] values, AsyncCallback callback, object state)
		{
			try
			{
				Uri uri = CreateMethodUri(method, names, values);
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";
					request.BeginGetResponse(callback, state);
				}
			}
			catch
			{
			}
		}

        #endregion
        #region Properties

        /// <summary>
        /// Returns the shared instance typed as ICasinoClient, creating it on first access.
        /// </summary>
        public static ICasinoClient Client
        {
            get
            {
                if (instance == null)
                {
                    instance = new CasinoClient();
                }
                return instance;
            }
        }

        #endregion
        #region Process default responses

        /// <summary>
        /// Serves calls whose reply is only a status number. The whole body must parse as an
        /// integer: "0" gives success, while a text body such as "OK" gives -1.
        /// </summary>
        protected void ProcessDefaultResponse(IAsyncResult r)
        {
            CasinoClientState state = (CasinoClientState)r.AsyncState;

            CasinoClientResponse response = state.CreateResponse();
            try
            {
                // EndGetResponse throws for network failures and HTTP error statuses. The catch
                // turns these into ErrorCode -1, so the callback still runs.
                HttpWebResponse httpResponse = (HttpWebResponse)state.request.EndGetResponse(r);

                using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string sResult = reader.ReadToEnd();
                    int errorCode = 0;
                    // TryParse allows surrounding whitespace, so a body of "0" followed by a
                    // newline still counts as success.
                    if (!int.TryParse(sResult, out errorCode))
                    {
                        errorCode = -1;
                    }

                    response.errorCode = errorCode;
                    state.callback(response);
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }

        /// <summary>
        /// Process response for functions that return a timestamp value.
        /// </summary>
        protected void ProcessQueryTimespanResponse(IAsyncResult r)
        {
            CasinoClientState state = (CasinoClientState)r.AsyncState;

            CasinoClientResponse response = state.CreateResponse();
            try
            {
                HttpWebResponse httpResponse = (HttpWebResponse)state.request.EndGetResponse(r);

                using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string sResult = reader.ReadToEnd();
                    int errorCode = 0;
                    if (int.TryParse(sResult, out errorCode))
                    {
                        response.errorCode = errorCode;
                        state.callback(response);
                    }
                    else
                    {
                        using (StringReader sr = new StringReader(sResult))
                        {
                            response.AsDateTime("timestamp", DateTime.Parse(sr.ReadLine()));

                            response.AsInteger("dwUser", state.dwUser);
                            response.errorCode = 0;
                            state.callback(response);
                        }
                    }
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }
        #endregion Proceess default responses
        #region Public methods

        /// <summary>
        /// Sends the user id, name and culture as a single cmd value. The reply goes to
        /// ProcessApiLoginResponse, which unpacks the player record.
        /// </summary>
        public bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response)
		{
			// Construct command string
			string cmdString = CreateCommand(new string[] {
			                                 	userID, userName, culture
			                                 });

			// encrypt the command string
			string cmdEncrypted = Vellalia.Core.Net.SecurityHelper.Encrypt(cmdString);

			try
			{
				// start web request
				Uri uri = CreateMethodUri("apiLogin", new string[] { "cmd" }, new string[] { cmdEncrypted });
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";

					// The state object is the only link between this call and its handler, which
					// casts AsyncState back to CasinoClientState.
					CasinoClientState state = new CasinoClientState();
					state.request = request;
					state.callback = response;
					state.methodName = "apiLogin";

					request.BeginGetResponse(new AsyncCallback(ProcessApiLoginResponse), state);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		
        /// <summary>
        /// A non-integer body must have, on its first line, at least eight '|'-separated fields in
        /// this fixed order. Fewer fields throw IndexOutOfRangeException and end as -1; extra
        /// fields are ignored. Every field is stored as a string, so callers convert it with
        /// AsInteger, AsBoolean or AsDateTime.
        /// </summary>
        protected void ProcessApiLoginResponse(IAsyncResult r)
        {
			CasinoClientState state = (CasinoClientState)r.AsyncState;
			
			CasinoClientResponse response = state.CreateResponse();
			try
			{
				HttpWebResponse httpResponse = (HttpWebResponse)state.request.EndGetResponse(r);
				
				using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
				{
					string sResult = reader.ReadToEnd();
					int errorCode = 0;
					if (int.TryParse(sResult, out errorCode))
					{
						response.errorCode = errorCode;
						state.callback(response);
					}
					else
					{
                        using (StringReader sr = new StringReader(sResult))
                        {
                            string[] values = sr.ReadLine().Split(new char[] { '|' });
                            response.AsString("Username", values[0]);
                            response.AsString("Credits", values[1]);
                            response.AsString("Unlocked", values[2]);
                            response.AsString("NeedWait", values[3]);
                            response.AsString("WaitTime", values[4]);
                            response.AsString("WaitFlag", values[5]);
                            response.AsString("PlayerNo", values[6]);
                            response.AsString("CreationDate", values[7]);

                            response.errorCode = 0;
                            state.callback(response);
                        }
					}
				}
			}
			catch
			{
				response.errorCode = -1;
				state.callback(response);
			}
        }

		/// <summary>
		/// The credit count travels as decimal text after the user id, for example "42;150" before
		/// Base64 encoding. The reply is a plain status code.
		/// </summary>
		public bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response)
		{
			// Construct command string
			string cmdString = CreateCommand(new string[] { 
			                                 	userID, credits.ToString()
			                                 });

			// encrypt the command string
			string cmdEncrypted = Vellalia.Core.Net.SecurityHelper.Encrypt(cmdString);

			try
			{
				// start web request
				Uri uri = CreateMethodUri("apiUpdateCredits" , new string[] { "cmd" }, new string[] { cmdEncrypted });
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";

					CasinoClientState state = new CasinoClientState();
					state.request = request;
					state.callback = response;
					state.methodName = "apiUpdateCredits";

					request.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// The command carries the user, product and app ids, and the reply is a plain status code.
		/// </summary>
		public bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
		{
			// Construct command string
			string cmdString = CreateCommand(new string[] {
			                                 	userID, productID, appID
			                                 });

			// encrypt the command string
			string cmdEncrypted = Core.Net.SecurityHelper.Encrypt(cmdString);

			try
			{
				// start web request
				Uri uri = CreateMethodUri("apiLogPurchase" , new string[] { "cmd" }, new string[] { cmdEncrypted });
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";

					CasinoClientState state = new CasinoClientState();
					state.request = request;
					state.callback = response;
					state.methodName = "apiLogPurchase";

					request.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// Unlike the other Api calls, this one sends the command, receipt included, in the POST
        /// body, and the URL names only the function. BeginGetRequestStream hands a
        /// PostRequestObject to ProcessRequestStream, which writes the Base64 text and then asks
        /// for the reply, handled by ProcessDefaultResponse.
        /// </summary>
        public bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            // Construct command string
            string cmdString = CreateCommand(new string[]{ userID, productID, appID, receipt});

            // encrypt the command string
            string cmdEncryptedBase64 = Core.Net.SecurityHelper.Encrypt(cmdString);

            try
            {
                // start web request
                Uri uri = new Uri(ServerAddress + "gamingapi.php?function=apiLogPurchase2");
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
                    request.Method = "POST";

                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiLogPurchase2";

                    request.BeginGetRequestStream(new AsyncCallback(ProcessRequestStream),
                        new PostRequestObject(request, state, Convert.ToBase64String(Encoding.UTF8.GetBytes(cmdString))));

                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response)
		{
			// Construct command string
			string cmdString = CreateCommand(new string[] { 
			                                 	userID, unlocked
			                                 });

			// encrypt the command string
			string cmdEncrypted = Core.Net.SecurityHelper.Encrypt(cmdString);

			try
			{
				// start web request
				Uri uri = CreateMethodUri("apiUpdateUnlocked" , new string[] { "cmd" }, new string[] { cmdEncrypted });
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";

					CasinoClientState state = new CasinoClientState();
					state.request = request;
					state.callback = response;
					state.methodName = "apiUpdateUnlocked";

					request.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
        /// <summary>
        /// The second step of ApiLogPurchase2. The body has to be written before BeginGetResponse,
        /// because the request is sent with whatever the stream holds by then. The same
        /// CasinoClientState is passed on, so the caller's callback and method name reach
        /// ProcessDefaultResponse.
        /// </summary>
        protected void ProcessRequestStream(IAsyncResult r)
        {
            PostRequestObject obj = (PostRequestObject)r.AsyncState;

            var postStream = obj.Request.EndGetRequestStream(r);

            var byteArray = System.Text.Encoding.UTF8.GetBytes(obj.Data);

            postStream.Write(byteArray, 0, byteArray.Length );

            obj.Request.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), obj.State);
        }
		public bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response)
		{
			// Construct command string
			string cmdString = CreateCommand(new string[] { 
			                                 	userID, waitState.ToString()
			                                 });

			// encrypt the command string
			string cmdEncrypted = Core.Net.SecurityHelper.Encrypt(cmdString);

			try
			{
				// start web request
				Uri uri = CreateMethodUri("apiUpdateWait" , new string[] { "cmd" }, new string[] { cmdEncrypted });
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";

					CasinoClientState state = new CasinoClientState();
					state.request = request;
					state.callback = response;
					state.methodName = "apiUpdateWait";

					request.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Asks the random number service at RandomAddress for num integers between min and max,
		/// one per line in plain decimal. Example: num 3, min 1, max 6 puts
		/// num=3&amp;min=1&amp;max=6 in the query. The user argument is not sent. It is kept in the
		/// state and echoed back as "dwUser".
		/// </summary>
		public bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response)
		{
			try
			{
				// start web request
				Uri uri = new Uri(RandomAddress + "integers/?num=" + num.ToString() + "&min=" + min.ToString() + "&max=" + max.ToString() + "&col=1&base=10&format=plain&rnd=new");
				if (uri != null)
				{
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
					request.Method = "POST";

					CasinoClientState state = new CasinoClientState();
					state.request = request;
					state.callback = response;
					state.methodName = "QueryRandom";
					state.dwUser = user;

					request.BeginGetResponse(new AsyncCallback(ProcessQueryRandomResponse), state);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

        protected void ProcessQueryRandomResponse(IAsyncResult r)
        {
            CasinoClientState state = (CasinoClientState)r.AsyncState;

            CasinoClientResponse response = state.CreateResponse();
            try
            {
                HttpWebResponse httpResponse = (HttpWebResponse)state.request.EndGetResponse(r);

                using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string sResult = reader.ReadToEnd();
                    int errorCode = 0;
                    if (int.TryParse(sResult, out errorCode))
                    {
                        response.errorCode = errorCode;
                        state.callback(response);
                    }
                    else
                    {
                        using (StringReader sr = new StringReader(sResult))
                        {
                            // Each line is stored as "index0", "index1" and so on, and "count"
                            // holds how many lines were read. Example: the body "4\n2\n6\n" gives
                            // index0 "4", index1 "2", index2 "6" and count 3.
                            int index = 0;
                            while (true)
                            {
                                string line = sr.ReadLine();
                                if (line == null)
                                    break;

                                response.AsString("index" + index.ToString(), line);
                                index++;
                            }

                            response.AsInteger("dwUser", state.dwUser);
                            response.AsInteger("count", index);
                            response.errorCode = 0;
                            state.callback(response);
                        }
                    }
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }

        #endregion Public methods
    }
}
