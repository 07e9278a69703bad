/*
 * Client for WeChat login and bonus endpoints. It is exposed as a lazily created singleton that
 * also caches the logged-in user's profile. SetMono must be given a NetMono before any request,
 * because every call is sent through that component's coroutines; without it, the call only logs.
 * Each public method forwards to a private worker. The worker builds the URL or the signed JSON
 * body, sends the request, and passes the reply string to a handler. The handler parses it into
 * WeChatStruct before the caller's callback runs. Login replies with code 0 also refresh the
 * cached profile.
 */
using LitJson;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Network
{
    public class WeChatSingleton
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static WeChatSingleton instance;

        /// <summary>
        /// Set by SetMono; each request method checks it and only logs when it is null.
        /// </summary>
        private NetMono mono = null;
        /// <summary>
        /// Profile of the logged-in user, written only when a login reply has code 0.
        /// </summary>
        private int user_Id;
        private string nick_name;
        private string head_image;
        private string share_code;
        private string download_url;
        private int max_amount;
        private int total_amount;
        

        private string m_info = "Nothing";
        /// <summary>
        /// Base address that every endpoint path is appended to.
        /// </summary>
        private string m_Path = "https://game-api.example";
        /// <summary>
        /// Appended after the amount and the user ID before hashing, to form the take_bonus sign.
        /// </summary>
        private string m_key = "YOUR_SIGN_KEY";

        private WeChatSingleton()
        {

        }
        /// <summary>
        /// 单例静态属性
        /// </summary>
        public static WeChatSingleton Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WeChatSingleton();
                }
                return instance;
            }
        }

        /// <summary>
        /// 注册一个Mono脚本
        /// </summary>
        /// <param name="mono"></param>
        public void SetMono(NetMono mono)
        {
            __SetMono(mono);
        }

        /// <summary>
        /// 某个用户的微信登录接口
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="callback"></param>
        public void WeChatLogin(string user_id, Action<WeChatStruct> callback)
        {
            __WeChatLogin(user_id, callback);
        }

        /// <summary>
        /// 微信领取红包
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="amount"></param>
        /// <param name="is_open"></param>
        /// <param name="callback"></param>
        public void WeChatTakeBonus(int user_id,int amount, bool is_open, Action<WeChatStruct> callback)
        {
            __WeChatTakeBonus(user_id, amount, is_open, callback);
        }

        /// <summary>
        /// 清空微信领取记录
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="callback"></param>
        public void WeChatTakeBonusDelete(int user_id, Action<WeChatStruct> callback)
        {
            __WeChatTakeBonusDelete(user_id, callback);
        }

        private void __SetMono(NetMono _mono)
        {
            this.mono = _mono;
        }

        /// <summary>
        /// Builds a hex string of the MD5 hash of str's UTF-8 bytes. X2 gives two uppercase hex
        /// digits per byte, so the 16-byte hash always becomes 32 characters.
        /// </summary>
        private string UserMd5(string str)
        {
            StringBuilder hex = new StringBuilder("");
            MD5 md5 = MD5.Create();//实例化一个md5对像
            // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            for (int i = 0; i < hash.Length; i++)
            {
                hex.Append(hash[i].ToString("X2"));
            }

            return hex.ToString();
        }

        /// <summary>
        /// Sends a GET for the user's login data. The parsed reply updates the cached profile
        /// before the caller's callback runs.
        /// </summary>
        private void __WeChatLogin(string user_id,Action<WeChatStruct> callback)
        {
            if (mono != null)
            {
                string url = m_Path + "/login/get_wx_login_user_msg?user_id=" + user_id;
                mono.IGetDataCoroutine(url, (Json) => 
                {
                    var _t = __WeChatLoginCallBackHandle(Json);
                    callback?.Invoke(_t);
                });
            }
            else
            {
                IXRALIX.LogMag.Log($"WeChatSingleton __WeChatLogin mono is null");
            }
        }

        /// <summary>
        /// Sends a JSON POST with user_id, amount, is_open and a sign built from amount and user
        /// ID. The callback gets the parsed reply, or null unless its code is 0.
        /// </summary>
        private void __WeChatTakeBonus(int user_id,int amount,bool is_open,Action<WeChatStruct> callback)
        {
            if (mono != null)
            {
                string url = m_Path + "/api/wechat/take_bonus";

                // Fields are set on a fresh instance, and JsonMapper.ToJson turns that instance
                // into the request body.
                TakeBonusStruct _takeBonus = new TakeBonusStruct();
                _takeBonus.user_id = user_id;
                _takeBonus.amount = amount;
                _takeBonus.sign = __SignHandle(user_id, amount);
                _takeBonus.is_open = is_open;
                string body = JsonMapper.ToJson(_takeBonus);
                mono.PostDataCoroutine(url, body, (Json) =>
                {
                    var _t = __WeChatTakeBonusCallBackHandle(Json);
                    callback?.Invoke(_t);
                });
            }
            else
            {
                IXRALIX.LogMag.Log($"WeChatSingleton __WeChatTakeBonus mono is null");
            }
        }

        /// <summary>
        /// Sends a GET with the user ID in the query string and passes the reply on without
        /// checking its code.
        /// </summary>
        private void __WeChatTakeBonusDelete(int user_id, Action<WeChatStruct> callback)
        {
            if (mono != null)
            {
                string url = m_Path+ "/api/wechat/take_bonus/delete?userId=" + user_id;
                mono.IGetDataCoroutine(url, (Json) =>
                {
                    var _t = __WeChatCallBackHandle(Json);
                    callback?.Invoke(_t);
                });
            }
            else
            {
                IXRALIX.LogMag.Log($"WeChatSingleton __WeChatTakeBonusDelete mono is null");
            }
        }

        /// <summary>
        /// Joins amount, then user ID, then m_key as text and hashes the result with MD5. For
        /// example, amount 5 and user 42 hash "542" followed by the key.
        /// </summary>
        private string __SignHandle(int user_id,int amount)
        {
            string sign = amount.ToString() + user_id.ToString() + this.m_key;
            // Lowercased because UserMd5 produces uppercase hex.
            sign = UserMd5(sign).ToLower();
            return sign;
        }

        /// <summary>
        /// Null input gives null; otherwise the text is parsed with no code check, and a parse
        /// exception is not caught here.
        /// </summary>
        private WeChatStruct __WeChatCallBackHandle(string str)
        {
            return str == null ? null : JsonMapper.ToObject<WeChatStruct>(str);
        }

        /// <summary>
        /// Returns the parsed reply whatever its code, so callers must check code themselves. Only
        /// code 0 updates the cached profile fields.
        /// </summary>
        private WeChatStruct __WeChatLoginCallBackHandle(string str)
        {
            WeChatStruct _w = str == null ? null : JsonMapper.ToObject<WeChatStruct>(str);
            if (_w != null)
            {
                if (_w.code == 0)
                {
                    // If user_id does not parse, int.TryParse leaves id at 0, and that 0 is
                    // stored.
                    int.TryParse(_w.data.user_id, out int id);
                    this.user_Id = id;
                    nick_name = _w.data.nick_name;
                    head_image = _w.data.head_image;
                    share_code = _w.data.share_code;
                    download_url = _w.data.download_url;
                    max_amount = _w.data.max_amount;
                    total_amount = _w.data.total_amount;
                }
                else
                {
                    Debug.LogError($"Code:{_w.code}Msg:{_w.msg}");
                }
            }
            else
            {
                Debug.LogError("数据无法解析");
            }

            return _w;
        }

        /// <summary>
        /// Unlike the login handler, this returns null for any nonzero code. The callback therefore
        /// sees null both for a failed request and for a rejected one.
        /// </summary>
        private WeChatStruct __WeChatTakeBonusCallBackHandle(string str)
        {
            WeChatStruct _w = str == null ? null : JsonMapper.ToObject<WeChatStruct>(str);
            if (_w != null)
            {
                if (_w.code == 0)
                {
                    return _w;
                }
                else
                {
                    Debug.LogError($"Code:{_w.code}Msg:{_w.msg}");
                }
            }
            else
            {
                Debug.LogError("数据无法解析");
            }
            return null;
            
        }
    }

    /// <summary>
    /// Request body for take_bonus; JsonMapper writes its public fields as the JSON keys.
    /// </summary>
    public class TakeBonusStruct: Singleton<TakeBonusStruct>
    {
        public int user_id;
        public int amount;
        public string sign;
        public bool is_open;
        protected override void Init()
        {
        }

        protected override void UnInit()
        {
        }
    }

    /// <summary>
    /// Shape of every reply parsed here. Only the login handler reads data.
    /// </summary>
    public class WeChatStruct
    {
        public int code;
        public string msg;
        public WeChatLoginData data;
    }

    /// <summary>
    /// user_id arrives as a string, and the login handler parses it to int.
    /// </summary>
    public class WeChatLoginData
    {
        public string user_id;
        public string nick_name;
        public string head_image;
        public string share_code;
        public string download_url;
        public int max_amount;
        public int total_amount;
    }


    /// <summary>
    /// Reply shape that NetMono.CallPost parses.
    /// </summary>
    public class UserInfo
    {
        public int code;
        public Data data;
    }

    public class Data
    {
        public int user_id;
        public bool is_new;
        public string user_name;
        public int user_sex;
        public string user_phone;
        public string user_image;
        public int user_level;
        public int user_gate_all;
        public int user_upgrade_exp;
        public int user_now_exp;
        public int user_gold;
        public int user_diamonds;
        public string user_props;
        public string user_skins;
        public int max_score;
        public int week_max_score;
        public int daily_share_time;
        public int day_max_score;
    }
}
