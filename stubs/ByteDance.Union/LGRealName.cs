// Stand-in for the LightGame SDK real-name (anti-addiction) classes: LGAbsRealName with the
// global callbacks the game registers, LGAndroidRealName, and LGRealNameRewardInfo. Not rebuilt:
// nothing here fires the global callbacks (there is no real-name dialog or play-time limit), and
// CheckDeviceRealName answers at once that this device has no real-name record, through the fail
// callback with LGAbsRealName.NoRecordCode and NoRecordMessage.
using System;
using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>The reward handed out with a successful real-name sign-up (no members are used).</summary>
    public class LGRealNameRewardInfo
    {
    }

    public abstract class LGAbsRealName
    {
        /// <summary>The code CheckDeviceRealName fails with: no real-name record on this device.</summary>
        public const int NoRecordCode = 1;

        public const string NoRecordMessage = "no real-name record on this device";

        /// <summary>Called by the SDK when anti-addiction rules end play (never in this stand-in).</summary>
        public static Action AntiAddictionCallback;

        /// <summary>Called after a real-name sign-up succeeds: (is adult, reward).</summary>
        public static Action<bool, LGRealNameRewardInfo> GlobalRealNameSuccessCallback;

        /// <summary>Called after a real-name sign-up fails: (code, message).</summary>
        public static Action<int, string> GlobalRealNameFailCallback;

        /// <summary>Asks whether this device has a real-name record.</summary>
        public abstract void CheckDeviceRealName(Action<bool, bool> success, Action<int, string> fail);
    }

    public class LGAndroidRealName : LGAbsRealName
    {
        public override void CheckDeviceRealName(Action<bool, bool> success, Action<int, string> fail)
        {
            Debug.Log("[LGSDK] CheckDeviceRealName: " + NoRecordMessage);
            if (fail != null)
            {
                fail(NoRecordCode, NoRecordMessage);
            }
        }
    }
}
