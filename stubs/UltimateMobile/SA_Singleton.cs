// Stand-in for Stan's Assets' SA_Singleton<T>: one lazily made instance of T.
public abstract class SA_Singleton<T> where T : class, new()
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null) instance = new T();
            return instance;
        }
    }
}
