// Stand-in for the LightGame SDK core (ByteDance.Union.LGSDKCore), the sign-in / anti-addiction
// service; it is not rebuilt. Init answers at once (synchronously, on the caller's thread):
//  - success with device ids: DeviceID and SsID are this machine's id (SystemInfo), InstallID a Guid
//    kept for the process, UserUniqueID is empty (no account is signed in);
//  - or the failure the environment variable LGSDK_INIT_FAIL asks for, as "CODE:MESSAGE" (e.g.
//    "-1:no network"; "CODE" alone uses "init failed").
//    Code -1 is what makes SDKManager open its network dialog.
using System;
using System.Globalization;
using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>What a successful Init reports.</summary>
    public class LGInitSuccessInfo
    {
        public string DeviceID { get; set; }
        public string InstallID { get; set; }
        public string SsID { get; set; }
        public string UserUniqueID { get; set; }
    }

    public static class LGSDKCore
    {
        /// <summary>Name of the environment variable that makes Init fail.</summary>
        public const string InitFailVariable = "LGSDK_INIT_FAIL";

        private static readonly Guid ProcessInstall = Guid.NewGuid();

        public static void Init(Action<LGInitSuccessInfo> success, Action<int, string> fail)
        {
            string setting = Environment.GetEnvironmentVariable(InitFailVariable);
            int code;
            string message;
            if (TryParseFailure(setting, out code, out message))
            {
                Debug.Log("[LGSDK] Init fails as set: " + code + " " + message);
                if (fail != null)
                {
                    fail(code, message);
                }
                return;
            }

            LGInitSuccessInfo info = new LGInitSuccessInfo();
            info.DeviceID = SystemInfo.deviceUniqueIdentifier;
            info.InstallID = ProcessInstall.ToString("N");
            info.SsID = SystemInfo.deviceUniqueIdentifier;
            info.UserUniqueID = "";
            if (success != null)
            {
                success(info);
            }
        }

        private static bool TryParseFailure(string setting, out int code, out string message)
        {
            code = 0;
            message = null;
            if (string.IsNullOrWhiteSpace(setting))
            {
                return false;
            }
            int colon = setting.IndexOf(':');
            string codeText = colon >= 0 ? setting.Substring(0, colon) : setting;
            if (!int.TryParse(codeText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
            {
                Debug.LogWarning("[LGSDK] ignoring " + InitFailVariable + " '" + setting + "': expected CODE:MESSAGE");
                return false;
            }
            message = colon >= 0 ? setting.Substring(colon + 1).Trim() : "init failed";
            return true;
        }
    }
}
