using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance = default(T);
    private static string _name = null;
    // 定义一个只能在单线程情况下使用的唯一对象。。 
    private static readonly object _sysLock = new object();
    // 继承抽象类时必须实现的基本函数，普通对象应该在这里实例化。 
    protected abstract void Init();
    // 继承抽象类时必须实现的基本函数，需要释放数据的对象应该在这里被释放。 
    protected abstract void UnInit();

    public static T Instance
    {
        get
        {
            if (_instance == null) // 不存在单例 
            {
                lock (_sysLock)
                {
                    // If no instance exists yet, the first access creates a GameObject carrying T,
                    // names it "[T]"; its Awake runs Init once.
                    _instance = new GameObject(_name, typeof(T)).GetComponent<T>(); // 建立游戏对象并且添加脚本 
                    _instance.name = string.Format("[{0}]", typeof(T));// 对象初始化 
                }
            }
            return _instance; // 返回全局唯一实例 
        }
    }

    // 多线程标记，保持访问实例时可以互斥。 

    void Awake()
    {
        if (_instance == null) // 可以认为是第一次生成。 
        {
            lock (_sysLock) // 基于多线程，暂时把所有东西锁住，保证全局唯一性。 
            {
                _instance = this as T;
                _instance.Init(); // 自动调用被重载的虚函数，初始化变量。
                                  // 防止被意外创建新的实例。 
            }
        }
        else // 移除其他实例。 
        {
            // This removes only the duplicate component. Its GameObject stays in the scene.
            Destroy(this);
        }
    }

    // 销毁实例。 
    void OnDestroy()
    {
        if (_instance == this)
        {
            UnInit();
            _instance = null;
        }
    }

    /// <summary>
    /// On quit the instance is released, so UnInit runs and the static reference is cleared.
    /// </summary>
    void OnApplicationQuit()
    {
        UnInit();
        _instance = null;
    }
}
