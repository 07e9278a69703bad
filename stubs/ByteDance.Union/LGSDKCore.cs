// Stand-in for the LightGame SDK core (ByteDance.Union.LGSDKCore), the sign-in / anti-addiction
// service; it is not rebuilt. Init answers at once (synchronously, on the caller's thread):
//  - success with made-up device ids: DeviceID and SsID are derived from the machine name (the same
//    on every run on this machine), InstallID from a Guid kept for the process, UserUniqueID is
//    empty (no account is signed in);
//  - or the failure a setting asks for: LGSDKCore.InitFail if set, else the environment variable
//    LGSDK_INIT_FAIL, as "CODE:MESSAGE" (e.g. "-1:no network"; "CODE" alone uses "init failed").
//    Code -1 is what makes SDKManager open its network dialog.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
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
        /// <summary>Name of the environment variable read when InitFail is null.</summary>
        public const string InitFailVariable = "LGSDK_INIT_FAIL";

        private static readonly Guid ProcessInstall = Guid.NewGuid();

        /// <summary>
        ///     "CODE:MESSAGE" makes Init fail with that code and message; null defers to the
        ///     LGSDK_INIT_FAIL environment variable; empty means succeed.
        /// </summary>
        public static string InitFail { get; set; }

        public static void Init(Action<LGInitSuccessInfo> success, Action<int, string> fail)
        {
            string setting = InitFail ?? Environment.GetEnvironmentVariable(InitFailVariable);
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
            info.DeviceID = MachineNumber("device");
            info.InstallID = ProcessInstall.ToString("N");
            info.SsID = MachineGuid("ss").ToString();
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

        private static byte[] MachineHash(string salt)
        {
            return MD5.HashData(Encoding.UTF8.GetBytes(salt + "|" + Environment.MachineName + "|" + Environment.UserName));
        }

        /// <summary>A 16-digit decimal id, the same for every run on this machine.</summary>
        private static string MachineNumber(string salt)
        {
            ulong value = BitConverter.ToUInt64(MachineHash(salt), 0);
            return (1000000000000000UL + value % 9000000000000000UL).ToString(CultureInfo.InvariantCulture);
        }

        private static Guid MachineGuid(string salt)
        {
            return new Guid(MachineHash(salt));
        }
    }
}
