// Stand-in of Unity's prefab data: reads the plain-text prefab layouts (design.md "Prefab layouts") into off-scene template GameObjects.
// Line format: two spaces of indent per level, `Name: Component Component field=relative/path ...`.
// A token `[inactive]` makes the object start inactive; a binding value may be quoted ("a b/c") and lists take commas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabLayout
    {
        // An asset bundle file: layouts each after a line `#asset NAME`.
        internal static Dictionary<string, List<string>> SplitBundle(string text)
        {
            var assets = new Dictionary<string, List<string>>();
            List<string> current = null;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.StartsWith("#asset "))
                {
                    current = new List<string>();
                    assets[raw.Substring(7).Trim()] = current;
                }
                else current?.Add(raw);
            }
            return assets;
        }

        internal static GameObject Parse(string text, string source) => Parse(text.Replace("\r", "").Split('\n'), source);

        internal static GameObject Parse(IEnumerable<string> lines, string source)
        {
            // first the objects and their hierarchy, then the components and bindings (so a path may name any object of the layout)
            var stack = new List<GameObject>();
            var rows = new List<(GameObject go, string rest, int lineNo)>();
            GameObject root = null;
            int lineNo = 0;
            foreach (string raw in lines)
            {
                lineNo++;
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                line = line.Trim();
                string name = line, rest = "";
                int colon = line.IndexOf(": ", StringComparison.Ordinal);
                if (colon >= 0) { name = line.Substring(0, colon); rest = line.Substring(colon + 2); }
                else if (line.EndsWith(":")) name = line.Substring(0, line.Length - 1);

                if (depth == 0 && root != null) { Debug.LogWarning($"{source}:{lineNo}: a second root object is ignored"); break; }
                if (depth > stack.Count) { Debug.LogWarning($"{source}:{lineNo}: indent skips a level"); depth = stack.Count; }
                var go = new GameObject(name.Trim(), true, true);
                if (depth == 0) root = go;
                else
                {
                    Transform p = stack[depth - 1].m_Transform;
                    go.m_Transform.m_Parent = p;
                    p.m_Children.Add(go.m_Transform);
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                rows.Add((go, rest, lineNo));
            }

            var bindings = new List<(Component comp, string field, string value)>();
            foreach (var (go, rest, line) in rows)
            {
                Component last = null;
                int lastBinding = -1;
                foreach (string token in Tokens(rest))
                {
                    if (token == "[inactive]") { go.m_ActiveSelf = false; continue; }
                    int eq = token.IndexOf('=');
                    if (eq > 0 && last != null)
                    {
                        bindings.Add((last, token.Substring(0, eq), Unquote(token.Substring(eq + 1))));
                        lastBinding = bindings.Count - 1;
                        continue;
                    }
                    // Components are looked up by class name, whereas a Unity prefab links each
                    // script asset by its GUID. A token that names no type adds nothing but a
                    // warning, where Unity keeps a missing-script entry on the object.
                    Type type = ComponentTypes.Find(token);
                    // an unquoted path holding spaces (`btn=Ok Button`, `plane=CameraPlane (1)`) goes on while the longer path names an object
                    if (lastBinding >= 0 && (type == null || Resolve(bindings[lastBinding].comp.transform, bindings[lastBinding].value + " " + token) != null))
                    {
                        var b = bindings[lastBinding];
                        bindings[lastBinding] = (b.comp, b.field, b.value + " " + token);
                    }
                    else if (type != null)
                    {
                        last = go.AddComponent(type);
                        lastBinding = -1;
                    }
                    else Debug.LogWarning($"{source}:{line}: no component type named '{token}'");
                }
            }
            foreach (var b in bindings) Bind(b.comp, b.field, b.value, source);
            return root;
        }

        static IEnumerable<string> Tokens(string s)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char ch in s)
            {
                if (ch == '"') quoted = !quoted;
                if (ch == ' ' && !quoted)
                {
                    if (sb.Length > 0) { yield return sb.ToString(); sb.Clear(); }
                    continue;
                }
                sb.Append(ch);
            }
            if (sb.Length > 0) yield return sb.ToString();
        }

        static string Unquote(string v) => v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"' ? v.Substring(1, v.Length - 2) : v;

        /// <summary>
        /// Bindings reach private fields and any writable property on the component's class or a
        /// base class. Unity's serializer fills only fields, not properties, and a private field
        /// only when it is marked for serialization, so a layout can set values that a real prefab
        /// could not hold.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static void Bind(Component comp, string field, string value, string source)
        {
            FieldInfo f = null;
            PropertyInfo prop = null;
            for (Type t = comp.GetType(); t != null && f == null && prop == null; t = t.BaseType)
            {
                f = t.GetField(field, Members);
                if (f == null) prop = t.GetProperty(field, Members);
                if (prop != null && !prop.CanWrite) prop = null;
            }
            Type ft = f?.FieldType ?? prop?.PropertyType;
            if (ft == null) { Debug.LogWarning($"{source}: {comp.GetType().Name} has no field '{field}'"); return; }
            object v;
            try { v = Value(comp, ft, value, source); }
            catch (Exception e) { Debug.LogWarning($"{source}: cannot bind {comp.GetType().Name}.{field}={value}: {e.Message}"); return; }
            if (f != null) f.SetValue(comp, v); else prop.SetValue(comp, v);
        }

        static object Value(Component comp, Type ft, string value, string source)
        {
            Type elem = ft.IsArray ? ft.GetElementType()
                : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                var items = value.Length == 0 ? new string[0] : value.Split(',');
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                foreach (string item in items) list.Add(Value(comp, elem, item.Trim(), source));
                if (!ft.IsArray) return list;
                Array arr = Array.CreateInstance(elem, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            // A reference can only name an object of this same layout, or a component on one. A
            // Unity prefab can also point at assets outside itself, such as materials, meshes or
            // other prefabs.
            if (typeof(Object).IsAssignableFrom(ft))
            {
                Transform t = Resolve(comp.transform, value);
                if (t == null) { Debug.LogWarning($"{source}: path '{value}' from '{comp.name}' not found"); return null; }
                if (ft == typeof(GameObject)) return t.gameObject;
                Component c = t.GetComponent(ft);
                if (c == null) Debug.LogWarning($"{source}: '{t.name}' has no {ft.Name}");
                return c;
            }
            if (ft == typeof(string)) return value;
            if (ft.IsEnum) return Enum.Parse(ft, value, true);
            return System.Convert.ChangeType(value, ft, CultureInfo.InvariantCulture);
        }

        // a path relative to the component's object: child names split by '/', ".." for the parent, "." for itself, a leading '/' for the root
        static Transform Resolve(Transform from, string path)
        {
            Transform t = from;
            if (path.StartsWith("/")) t = from.root;
            foreach (string part in path.Split('/'))
            {
                if (t == null) return null;
                if (part.Length == 0 || part == ".") continue;
                t = part == ".." ? t.m_Parent : t.Find(part);
            }
            return t;
        }
    }

    // Component types by name, from every loaded assembly (engine, plugins, the app's Assembly-CSharp).
    internal static class ComponentTypes
    {
        static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        static bool s_TriedApp;

        internal static Type Find(string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(name, out Type cached)) return cached;
                Type found = Search(name);
                if (found == null && !s_TriedApp)
                {
                    s_TriedApp = true;
                    try { Assembly.Load("Assembly-CSharp"); } catch { }
                    found = Search(name);
                }
                if (found != null) s_Cache[name] = found;
                return found;
            }
        }

        static Type Search(string name)
        {
            var matches = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type t in types)
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                        matches.Add(t);
            }
            // as C# resolves a simple name in the app: its own global types first, then UnityEngine's namespaces
            return matches.OrderBy(t => t.FullName == name ? 0 : t.Namespace == null ? 1 : t.Namespace.StartsWith("UnityEngine") ? 2 : 3).FirstOrDefault();
        }
    }
}
