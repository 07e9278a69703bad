using UnityEngine;

public abstract class Singleton<T> where T : Singleton<T>, new()
{
    private static T _instance = default(T);
    private static readonly object _sysLock = new object();

    // 继承抽象类时必须实现的基本函数，普通对象应该在这里实例化。 
    protected abstract void Init();
    // 继承抽象类时必须实现的基本函数，需要释放数据的对象应该在这里被释放。 
    protected abstract void UnInit();
    public static T Instance
    {
        get
        {
            // Every access takes the lock, so only one T at a time is created across threads and
            // Init runs once for it; after Dispose the next access makes a new one.
            lock (_sysLock)
            {
                if (_instance == null)
                {
                    _instance = new T();
                    _instance.Init();
                }
                return _instance;
            }
        }
    }

    // 销毁实例。 
    public virtual void Dispose()
    {
        UnInit();
        if (_instance == this)
        {
            _instance = null;
        }
    }

}
