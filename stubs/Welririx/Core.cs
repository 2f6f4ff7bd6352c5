// Stand-in of the Welririx framework (the maker's host program, not to be had):
// only the members that the Custom Viewer applet, its page and the example call.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Retry, Error }

    public class Result
    {
        public ResultSeverity Severity { get; }
        public string Message { get; }

        public static Result Success { get { return new Result(0, ResultSeverity.Success, ""); } }
        public bool IsSuccess { get { return Severity == ResultSeverity.Success; } }

        public Result(int code, ResultSeverity severity, string message)
        {
            Severity = severity;
            Message = message;
        }

        public Result(int code, ResultSeverity severity, Exception e) : this(code, severity, e.Message)
        {
        }
    }

    public interface IComponent
    {
        Result Load(Data.DBOperativeCollection where);
    }

    public class ComponentList
    {
        private readonly Dictionary<string, IComponent> m_Components = new Dictionary<string, IComponent>();

        public void Add(string id, IComponent component) { m_Components[id] = component; }

        public IComponent GetByID(string id)
        {
            IComponent component;
            m_Components.TryGetValue(id, out component);
            return component;
        }
    }

    public static class ServerApplication
    {
        public static class Strings
        {
            // The localized strings of every loaded Welririx assembly's resources.
            public static string LoadLocalString(string key)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic) continue;
                    foreach (string name in assembly.GetManifestResourceNames())
                    {
                        if (!name.StartsWith("Welririx.") || !name.EndsWith(".resources")) continue;
                        string value = new ResourceManager(name.Substring(0, name.Length - 10), assembly).GetString(key);
                        if (value != null) return value;
                    }
                }
                return null;
            }
        }
    }

    public abstract class ChildVisualApplet
    {
        #region Members

        private static readonly Dictionary<string, ChildVisualApplet> m_OpenWindows = new Dictionary<string, ChildVisualApplet>();
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();

        public ComponentList CompList { get; } = new ComponentList();
        public UI.Web.Controls.Page Page { get; internal set; }
        public string WindowUrl { get; private set; }
        public int WindowWidth { get; private set; }
        public int WindowHeight { get; private set; }
        protected object CurrentUser { get; }
        protected string PagePath { get { return "~"; } }
        protected abstract string PageUrl { get; }

        #endregion

        #region State

        public object GetStateValue(string key)
        {
            object value;
            m_State.TryGetValue(key, out value);
            return value;
        }

        protected void SaveStateValue(string key, object value) { m_State[key] = value; }

        protected void ClearStateValue(string key) { m_State.Remove(key); }

        #endregion

        #region Implementation

        protected internal virtual Result SetDefaultValues() { return Result.Success; }

        protected internal virtual Result InitialLoad() { return Result.Success; }

        protected virtual void CleanUpStateSettings() { }

        protected System.Web.UI.Control FindControl(string id) { return Page.FindControl(id); }

        protected string LoadLocalString(string key) { return ServerApplication.Strings.LoadLocalString(key); }

        // Creates the component class that the name names, from the loaded assemblies.
        protected IComponent NewComponent(string name, object user)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null) return (IComponent)Activator.CreateInstance(type);
            }
            return null;
        }

        protected Result OpenWindow(string url, int width, int height)
        {
            WindowUrl = url;
            WindowWidth = width;
            WindowHeight = height;
            m_OpenWindows[url] = this;
            return Result.Success;
        }

        // The applet whose window the page at this URL is.
        internal static ChildVisualApplet FindOpener(string url)
        {
            ChildVisualApplet applet;
            m_OpenWindows.TryGetValue(url, out applet);
            return applet;
        }

        public Result Close()
        {
            CleanUpStateSettings();
            if (WindowUrl != null && FindOpener(WindowUrl) == this) m_OpenWindows.Remove(WindowUrl);
            return Result.Success;
        }

        #endregion
    }
}

namespace Welririx.Core.Data
{
    public enum DataType { Text, List }

    public class IDOpFreeForm
    {
        public string Where { get; }

        public IDOpFreeForm(string where) { Where = where; }
    }

    public class DBOperativeCollection : List<IDOpFreeForm>
    {
    }
}
