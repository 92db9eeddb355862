/// <summary>
/// 普通单例: the one instance of T, made on first use.
/// </summary>
public class Singleton<T> where T : class, new() {
    private static T instance;

    public Singleton() {
    }

    public static T Instance {
        get {
            if (instance == null) {
                instance = new T();
            }
            return instance;
        }
    }
}
