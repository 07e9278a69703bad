/*
 * Unity component that runs HTTP requests as coroutines and hands each result to a string
 * callback. Callers without a MonoBehaviour, such as WeChatSingleton, send requests through a
 * registered instance. IGetDataCoroutine starts a GET and PostDataCoroutine starts a raw JSON
 * POST. The callback receives the response text, or null on failure. The coroutines run on this
 * component, so it must be active while requests are pending.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Network
{
    public class NetMono : MonoBehaviour
    {
        private string m_info = "Nothing";

        private int m_amount;

        private int user_Id = 100680960;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Returns at once; the callback runs later, when the coroutine resumes after the request
        /// completes.
        /// </summary>
        public void IGetDataCoroutine(string url, System.Action<string> callback)
        {
            StartCoroutine(IGetData(url, callback));
        }


        public void PostDataCoroutine(string url, string jsondata,System.Action<string> callback)
        {
            StartCoroutine(__PostData(url, jsondata, callback));
        }

        /// <summary>
        /// Passes null when error is set or the network failed, and passes the body on a 200. A
        /// status other than 200 with no error set logs the code and still passes the body, so the
        /// argument alone does not show success.
        /// </summary>
        IEnumerator IGetData(string url, System.Action<string> callback)
        {
            using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(url))
            {
                yield return www.SendWebRequest();
                if (www.error != null || www.isNetworkError )
                {
                    Debug.Log(www.error);
                    callback?.Invoke(null);
                }
                else if (www.responseCode == 200)
                {
                    // Keeps the last successful body in m_info before handing it on.
                    m_info = www.downloadHandler.text;
                    callback?.Invoke(m_info);
                }
                else
                {
                    Debug.LogError("状态编号:" + www.responseCode + "返回内容:" + www.downloadHandler.text);
                    callback?.Invoke(www.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Form-POST variant: HTTP and network errors both give null, and any other reply passes
        /// its body text.
        /// </summary>
        IEnumerator IPostUrl(string url, WWWForm form, System.Action<string> callback)
        {
            using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(url, form))
            {
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    callback?.Invoke(null);
                    yield return www.error;
                }
                else if (www.responseCode == 200)
                {
                    Debug.Log(www.downloadHandler.text);
                    callback?.Invoke(www.downloadHandler.text);
                }
                else
                {
                    callback?.Invoke(www.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// unity post请求json
        /// </summary>
        public IEnumerator __PostData(string url, string jsondata,System.Action<string> callback)
        {
            // Sends the JSON as raw UTF-8 bytes with a JSON content type. The buffer download
            // handler is what lets downloadHandler.text be read afterwards.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(jsondata);
            UnityWebRequest _request = new UnityWebRequest(url, "POST");
            _request.uploadHandler = new UploadHandlerRaw(bytes);
            _request.downloadHandler = new DownloadHandlerBuffer();
            _request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            yield return _request.SendWebRequest();
            // Passes null on an HTTP or network error; any other result passes the body text.
            if (_request.isHttpError || _request.isNetworkError)
            {
                Debug.LogError(_request.error);
                callback?.Invoke(null);
            }
            else
            {
                callback?.Invoke(_request.downloadHandler.text);
            }
            // Disposed by hand because this request is not in a using block; the callback has
            // already run by this point.
            _request.Dispose();
        }

        /// <summary>
        /// Sends LoginInfo as JSON through the older WWW class and parses a successful reply into
        /// UserInfo.
        /// </summary>
        IEnumerator CallPost()
        {
            string url = "https://game-api.example/users/login_by_source_id_0";

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            //基本数据格式
            JsonData itemData = LoginInfo();
            byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(itemData.ToJson());
            IXRALIX.LogMag.Log("JSON数据：" + postBytes);
            WWW www = new WWW(url, postBytes, headers);
            yield return www;
            if (www.error != null)
            {
                IXRALIX.LogMag.Log(www.error);
                yield return null;
            }
            else
            {
                UserInfo userinfo = JsonMapper.ToObject<UserInfo>(www.text);
            }
        }

        //创建用户信息结构，用于传递json数据
        public JsonData LoginInfo()
        {
            // source_id is taken from SystemInfo.deviceUniqueIdentifier.
            JsonData Login = new JsonData();
            Login["source"] = "android";
            Login["game"] = "sgyxl";
            Login["source_id"] = SystemInfo.deviceUniqueIdentifier;
            return Login;
        }

    }
}
