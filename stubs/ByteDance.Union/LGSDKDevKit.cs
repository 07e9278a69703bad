// Stand-in for the LightGame SDK dev kit (ByteDance.Union.LGSDKDevKit): its base service opens
// the user-protocol and privacy-policy pages. Here opening a page only logs it (Debug.Log).
using UnityEngine;

namespace ByteDance.Union
{
    public static class LGSDKDevKit
    {
        public static LGDevKitBaseService DevKitBaseService { get; } = new LGDevKitBaseService();
    }

    public class LGDevKitBaseService
    {
        public void OpenUserProtocol()
        {
            Debug.Log("[LGSDK] user protocol page opened");
        }

        public void OpenPrivacyProtocol()
        {
            Debug.Log("[LGSDK] privacy protocol page opened");
        }
    }
}
