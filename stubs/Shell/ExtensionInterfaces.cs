// Stand-in for the DALSAFEN IDE shell's extension contracts: code generators for element types that a
// platform does not know itself, served by the extension assemblies of a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UxDto;

namespace ExtensionInterfaces
{
    /// <summary>
    /// The native code of one element: what it needs, declares and calls.
    /// </summary>
    public interface INativeCode
    {
        List<uxDtoElement> Dependencies { get; }
        string Declaration { get; }
        string Prototype { get; }
        string Code { get; }
        string Call { get; }
    }

    /// <summary>
    /// The extensions found in a folder: each public class of its assemblies serves the element type of its name.
    /// </summary>
    public class Extension
    {
        private static Extension _instance;
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static Extension Instance(string folder)
        {
            if (_instance == null)
            {
                _instance = new Extension();
                _instance.Load(folder);
            }
            return _instance;
        }

        public void Load(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
                foreach (var type in Assembly.LoadFrom(file).GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract))
                    _types[type.Name] = type;
        }

        public bool Contains(string name)
        {
            return name != null && _types.ContainsKey(name);
        }

        public T Get<T>(string name)
        {
            Type type;
            if (name == null || !_types.TryGetValue(name, out type) || !typeof(T).IsAssignableFrom(type)) return default(T);
            return (T)Activator.CreateInstance(type);
        }
    }
}
