// Stand-in for the Unity engine (UnityEngine.CoreModule): the rest of Debug the scripts
// call. The log goes to standard error, as the core Debug writes it.
namespace UnityEngine
{
    public static partial class Debug
    {
        /// <summary>Logs an error; the context object (clickable in the editor) is named after it.</summary>
        public static void LogError(object message, Object context) =>
            LogError(context ? $"{message} (in {context.name})" : message);
    }
}
