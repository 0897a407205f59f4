// Stand-in for the RenleLix.NORSARIX platform (not served by any registry): core services,
// logging, components and translation, written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenleLix.NORSARIX
{
    public static class SR
    {
        public static string T(string text, params object[] args)
        {
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        public static string Back { get { return T("Назад"); } }
    }

    public static class Contract
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void ArgumentNotNullOrEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException(SR.T("Аргумент {0} пуст", name), name);
        }
    }

    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second) { First = first; Second = second; }
        public TFirst First { get; set; }
        public TSecond Second { get; set; }
    }
}

namespace RenleLix.NORSARIX.Services
{
    public static class Locator
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void AddService<T>(T service) { AddService(typeof(T), service); }

        public static void AddService(Type type, object service) { lock (services) services[type] = service; }

        public static T GetService<T>() where T : class
        {
            lock (services)
            {
                object service;
                return services.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }

        public static T GetServiceNotNull<T>() where T : class
        {
            var service = GetService<T>();
            if (service == null) throw new InvalidOperationException(SR.T("Сервис {0} не зарегистрирован", typeof(T).FullName));
            return service;
        }
    }
}

namespace RenleLix.NORSARIX.ComponentModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class CanBeNullAttribute : Attribute { }

    /// <summary>Finds the [Component] classes of the loaded assemblies that implement a type.</summary>
    public static class ComponentManager
    {
        public static IEnumerable<T> GetExtensions<T>()
        {
            return Types().Where(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.IsDefined(typeof(ComponentAttribute), false))
                .Select(t => (T)Activator.CreateInstance(t, true));
        }

        /// <summary>The types of the application's assemblies: those of its folder and bin, loaded where they are not yet.</summary>
        public static IEnumerable<Type> Types()
        {
            var domain = AppDomain.CurrentDomain;
            foreach (var dir in new[] { domain.BaseDirectory, domain.RelativeSearchPath }.Where(d => d != null).Select(d => System.IO.Path.Combine(domain.BaseDirectory, d)).Where(System.IO.Directory.Exists))
                foreach (var file in System.IO.Directory.GetFiles(dir, "*.dll"))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (Exception) { }
            return domain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } });
        }
    }
}

namespace RenleLix.NORSARIX.ComponentModel.Validation
{
    public class ValidationException : Exception { public ValidationException(string message) : base(message) { } }
}

namespace RenleLix.NORSARIX.Logging
{
    public interface ILogger
    {
        void Debug(string message, Exception ex = null);
        void Info(string message, Exception ex = null);
        void Warn(string message, Exception ex = null);
        void Error(string message, Exception ex = null);
        bool IsDebugEnabled();
    }

    public static class Logger
    {
        public static readonly ILogger Log = new ConsoleLogger("NORSARIX");

        public static ILogger GetLogger(Type type) { return new ConsoleLogger(type.Name); }

        private class ConsoleLogger : ILogger
        {
            private readonly string name;
            public ConsoleLogger(string name) { this.name = name; }
            public void Debug(string message, Exception ex = null) { if (IsDebugEnabled()) Write("DEBUG", message, ex); }
            public void Info(string message, Exception ex = null) { Write("INFO", message, ex); }
            public void Warn(string message, Exception ex = null) { Write("WARN", message, ex); }
            public void Error(string message, Exception ex = null) { Write("ERROR", message, ex); }
            public bool IsDebugEnabled() { return Environment.GetEnvironmentVariable("NORSARIX_DEBUG") == "1"; }
            private void Write(string level, string message, Exception ex)
            {
                Console.Error.WriteLine("{0} {1}: {2}{3}", level, name, message, ex == null ? "" : " " + ex.Message);
            }
        }
    }
}
