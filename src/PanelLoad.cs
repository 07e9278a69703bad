/*
 * Loads "GameScene" in the background while showing a percentage that climbs by one step per
 * frame. Scene activation is held back until the bar reaches 100. Two buttons show and hide
 * panel_ShiLing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelLoad : MonoBehaviour
{
    //进度条 
    private Image _proSlider;
    //文本
    private Text    txtLoad;
    private AsyncOperation _async;
    //显示的进度值
    private int _currProgress = 0;

    public GameObject panel_ShiLing;

    public Button btnShiLing;
    public Button btnCloseShiLing;
    void Start()
    {
        //获取组件 
        _proSlider = transform.Find("sldBg/sld").GetComponent<Image>();
        txtLoad = transform.Find("txtLoad").GetComponent<Text>();

        //加载下一个场景资源 
        StartCoroutine("LoadSceneAsync");

        btnShiLing.onClick.AddListener(() =>
        {
            panel_ShiLing.SetActive(true);
        });
        btnCloseShiLing.onClick.AddListener(()=> {
            panel_ShiLing.SetActive(false);
        });
    }
    // Update is called once per frame
    void Update()
    {
        if (_proSlider != null)
        {
            // 设置进度条 
            _proSlider.fillAmount = (float)_currProgress / 100f;
            txtLoad.text = "资源加载中...（" + _currProgress + "%）";
        }
    }

    //真实的异步场景加载 
    System.Collections.IEnumerator LoadSceneAsync()
    {
        //新建协程异步加载类 
        _async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameScene");
        //禁止一加载完就跳转 
        _async.allowSceneActivation = false;
        int targetProgress;

        //当加载度没大于0.9的时候进行循环(如果progress没大于0.9需要做处理) 
        while (_async.progress < 0.9f)
        {
            //progress 范围就是0-1可以直接转换 
            targetProgress = (int)(_async.progress * 100);
            //缓慢的增加进度，由于实际加载过快的原因，实际进度条增长过快 
            while (_currProgress < targetProgress)
            {
                // The counter steps one point per frame toward the real value; for example, a
                // progress of 0.5 gives a target of 50.
                _currProgress++;
                //直到_currProgress和targetProgress相等 
                //为了演示需要，所以才采用while循环，正常采用if即可 
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }
        // After loading, the bar climbs to 99, pauses 3 s, then jumps to 100 just before the scene
        // is allowed to activate.
        targetProgress = 99;
        while (_currProgress < targetProgress)
        {
            _currProgress++;
            //直到_currProgress和targetProgress相等 
            //为了演示需要，所以才采用while循环，正常采用if即可 
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(3);
        //手动补满剩余进度
        _currProgress = 100;
        //异步加载结束 
        _async.allowSceneActivation = true;
        //加载完毕时，会自动跳转页面至你所加载场景 
    }
    void OnDestroy()
    {
        // This stops the loading coroutine if the panel is destroyed early.
        StopAllCoroutines();
    }
}
