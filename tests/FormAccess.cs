using System.Reflection;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// Reaches Form1's private handlers and fields, so that the tests run the jobs through the
    /// form's own code.
    /// </summary>
    internal static class FormAccess
    {
        internal const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static object Call(Form1 form, string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, Private).Invoke(form, args);
        }

        internal static T Field<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, Private).GetValue(form);
        }
    }
}
