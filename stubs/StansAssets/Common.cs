// Stand-in for Stan's Assets IOS Native common types (SA.Common.*): results, errors and the MonoBehaviour singleton.
using UnityEngine;

namespace SA.Common.Models
{
    public class Error
    {
        public Error(int code, string message) { Code = code; Message = message; }
        public int Code { get; private set; }
        public string Message { get; private set; }
    }

    public class Result
    {
        public Result() { }
        public Result(Error error) { Error = error; }
        public Error Error { get; private set; }
        public bool IsSucceeded { get { return Error == null; } }
        public bool IsFailed { get { return Error != null; } }

        // The stand-in's one answer: the Apple services are not available on this platform.
        internal static Error Unavailable(string service) { return new Error(0, service + " is not available on this platform"); }
    }
}

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}

namespace SA.Common.Data
{
    // placeholder: the game only imports this namespace
    internal static class Placeholder { }
}
