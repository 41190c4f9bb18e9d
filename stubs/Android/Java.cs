// Stand-in for the Java peer base of Android's .NET bindings (Java.Lang.Object) and java.util.Locale.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Every bound Android object is disposable; there is no Java peer to release here.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }
    }
}
