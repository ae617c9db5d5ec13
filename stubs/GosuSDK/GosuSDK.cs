// Stand-in for the publisher SDK's static entry point (com.gosu.gosuSDK.GosuSDK): sign-in calls go
// over HTTP to the sign-in routes of the stand-in game server; payment answers that nothing was paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.gosu.gosuSDK
{
    /// <summary>The SDK's settings, read from the config text given to Init.</summary>
    public class SdkConfig
    {
        public string providerid = string.Empty;
    }

    public static class GosuSDK
    {
        public static string accecstoken;
        public static SdkConfig _config = new SdkConfig();

        /// <summary>For tests only: the answer of the payment calls (TopUpCard, handle_Order, the
        /// payment web view). Null, as the program leaves it, means nothing was paid.</summary>
        public static CODE_ERROS TestPaymentAnswer;

        /// <summary>For tests only: the balance that requesGosu reports. The program leaves it 0.</summary>
        public static int TestBalance;

        static readonly HttpClient http = new HttpClient();

        static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:5080";
                return url.TrimEnd('/');
            }
        }

        public static void Init(MonoBehaviour host, string configText)
        {
            _config = string.IsNullOrWhiteSpace(configText)
                ? new SdkConfig()
                : JObject.Parse(configText).ToObject<SdkConfig>();
        }

        #region Sign-in
        public static void login(string username, string password, Action<bool, PROFILE> result)
        {
            Call(BaseUrl + "/auth/login", answer => DeliverProfile(answer, result), "username", username, "password", password);
        }

        public static void regAcount(string username, string password, Action<bool, PROFILE> result)
        {
            Call(BaseUrl + "/auth/register", answer => DeliverProfile(answer, result), "username", username, "password", password);
        }

        public static void reg_fast_account(Action<bool, PROFILE> result)
        {
            Call(BaseUrl + "/auth/guest", answer => DeliverProfile(answer, result));
        }

        public static IEnumerator requestProfile(string token, Action<bool, PROFILE> result)
        {
            MainThread.BeginPending();
            Task<JObject> task = PostForm(BaseUrl + "/auth/profile", "access_token", token);
            task.ContinueWith(t => MainThread.EndPending());
            while (!task.IsCompleted) yield return null;
            DeliverProfile(task.Result, result);
        }

        /// <summary>Asks the server to send a one-time code to the phone number.</summary>
        public static void reg_codeactive(string username, string phone, Action<bool> result)
        {
            Call(BaseUrl + "/auth/otp/send", answer => result(IsOk(answer)), "username", username, "phone", phone);
        }

        public static void VerifyOTP(string otp, string username, string phone, Action<bool> result)
        {
            Call(BaseUrl + "/auth/otp/verify", answer => result(IsOk(answer)), "username", username, "phone", phone, "otp", otp);
        }

        /// <summary>The sign-in page of each provider, which WebviewControls.OauthLogin opens.</summary>
        public static string oauFacebook() { return BaseUrl + "/auth/oauth/facebook"; }
        public static string oauGoogle() { return BaseUrl + "/auth/oauth/google"; }
        public static string oauthDuo() { return BaseUrl + "/auth/oauth/duo"; }

        /// <summary>Reports the install's provider id to the publisher; the stand-in server has no
        /// route for it, so it is only logged.</summary>
        public static void send_provide_id()
        {
            Debug.Log("GosuSDK: provider id " + _config.providerid);
        }
        #endregion

        #region Payment
        public static IEnumerator requesGosu(string username, Action<CODE_PAYMENT> result)
        {
            yield return null;
            result(new CODE_PAYMENT { Balance = TestBalance });
        }

        public static IEnumerator TopUpCard(string orderId, string serverCode, string serial, string code, string vendor, Action<CODE_ERROS> result)
        {
            yield return null;
            result(PaymentAnswer());
        }

        public static IEnumerator handle_Order(string orderId, string orderInfo, int amount, Action<CODE_ERROS> result)
        {
            yield return null;
            result(PaymentAnswer());
        }

        internal static CODE_ERROS PaymentAnswer()
        {
            if (TestPaymentAnswer != null)
                return new CODE_ERROS { code = TestPaymentAnswer.code, message = TestPaymentAnswer.message };
            return new CODE_ERROS { code = -1, message = "Giao dịch không thành công: chưa thanh toán." };
        }
        #endregion

        #region HTTP
        /// <summary>POSTs the form off the frame loop and hands the answer (null if the server could
        /// not be reached) to deliver on the frame loop.</summary>
        internal static void Call(string url, Action<JObject> deliver, params string[] fields)
        {
            MainThread.BeginPending();
            Task.Run(async () =>
            {
                JObject answer = await PostForm(url, fields);
                MainThread.Post(() => deliver(answer));
                MainThread.EndPending();
            });
        }

        static async Task<JObject> PostForm(string url, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1] ?? string.Empty));
            try
            {
                using (HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(form)).ConfigureAwait(false))
                    return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GosuSDK: " + url + ": " + e.Message);
                return null;
            }
        }

        static bool IsOk(JObject answer)
        {
            return answer != null && (int?)answer["code"] == 1;
        }

        /// <summary>A successful answer sets the access token and gives its profile; a refusal gives
        /// false and no profile.</summary>
        internal static void DeliverProfile(JObject answer, Action<bool, PROFILE> result)
        {
            if (!IsOk(answer))
            {
                result(false, null);
                return;
            }
            string token = (string)answer["access_token"];
            if (!string.IsNullOrEmpty(token)) accecstoken = token;
            result(true, new PROFILE
            {
                UserName = (string)answer["UserName"],
                UserID = (string)answer["UserID"],
                EnablePayment = (int?)answer["EnablePayment"] ?? 0,
                SmsStatus = (int?)answer["SmsStatus"] ?? 0,
                Status = (int?)answer["Status"] ?? 0
            });
        }
        #endregion
    }
}
