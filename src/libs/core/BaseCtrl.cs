/*
 * Gives each type T one shared instance, created lazily through its parameterless constructor on
 * first access.
 */
namespace libs.core
{
    public class BaseCtrl<T> where T : class
    {
        private static T _instance;
        public BaseCtrl() { }
        public static T instance
        {
            get
            {
                if (_instance == null)
                    _instance = System.Activator.CreateInstance<T>();
                return _instance;
            }
        }
    }
}
