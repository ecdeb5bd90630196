// Stand-in for Unity's Android bridge: answers the few Java calls the game makes (the device's serial number
// comes from $DYNAMIX_DEVICE, or a fixed id; the SDK level is fixed).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string field)
        {
            object v = null;
            if (className == "android.os.Build" && field == "SERIAL") v = AndroidJavaClass.DeviceSerial;
            else if (className == "android.os.Build$VERSION" && field == "SDK_INT") v = 23;
            else if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity") v = new AndroidJavaObject("android.app.Activity");
            return v is T t ? t : default(T);
        }
        /// <summary>
        /// Method calls only log the class and method name and run no Java; the generic forms
        /// return the default of T, where Unity returns the Java method's result.
        /// </summary>
        public void CallStatic(string method, params object[] args) { Debug.Log(className + "." + method); }
        public T CallStatic<T>(string method, params object[] args) { Debug.Log(className + "." + method); return default(T); }
        public void Call(string method, params object[] args) { Debug.Log(className + "." + method); }
        public T Call<T>(string method, params object[] args) { Debug.Log(className + "." + method); return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        internal static string DeviceSerial
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("DYNAMIX_DEVICE");
                return string.IsNullOrEmpty(id) ? "STANDIN0001" : id;
            }
        }
    }
}
