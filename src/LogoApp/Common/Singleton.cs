/*
 * Gives each type argument one shared instance, built by the static field initializer and returned
 * by Instance.
 */
namespace AlvoDex.LogoApp.Common
{
    public abstract class Singleton<instanceType> where instanceType : new()
    {
        static readonly instanceType fInstance = new instanceType();
        public static instanceType Instance()
        {
            return fInstance;
        }
    }
}
