/*
 * Treats fields and properties alike for typing, reading and writing, binds delegates to methods
 * found by name and delegate signature, and looks up types across the loaded assemblies. It also
 * converts between a component member and a slash-separated path: GetPath writes the absolute
 * form, GetRelativePath a form relative to another transform, and ResolvePath reads either back
 * into the component and member.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class ReflectionHelper {
    /// <summary>
    /// Splits a component segment with a copy suffix as GetPath writes it: "Game.Mover (2)" gives
    /// name "Game.Mover", and ResolvePath turns the 2 into index 1.
    /// </summary>
    private static readonly Regex COMP_REGEX = new Regex(@"^(.*) \((\d+)\)$");

    public class ReflectedValue {
        public MemberInfo memberInfo;
        public Component target;
    }

    public static Type MemberType(MemberInfo member) {
        if (member as FieldInfo != null) {
            return (member as FieldInfo).FieldType;
        }
        if (member as PropertyInfo != null) {
            return (member as PropertyInfo).PropertyType;
        }
        throw new Exception("Member neither Field nor Property:" + member);
    }

    /// <summary>
    /// Any field counts as readable, a property only with a getter; CanSetValue and CanGetSetValue
    /// follow the same pattern for setters.
    /// </summary>
    public static bool CanGetValue(MemberInfo member) {
        if (member as FieldInfo != null) {
            return true;
        }
        if (member as PropertyInfo != null && (member as PropertyInfo).CanRead) {
            return true;
        }
        return false;
    }

    public static bool CanSetValue(MemberInfo member) {
        if (member as FieldInfo != null) {
            return true;
        }
        if (member as PropertyInfo != null && (member as PropertyInfo).CanWrite) {
            return true;
        }
        return false;
    }

    public static bool CanGetSetValue(MemberInfo member) {
        if (member as FieldInfo != null) {
            return true;
        }
        if (member as PropertyInfo != null && (member as PropertyInfo).CanRead && (member as PropertyInfo).CanWrite) {
            return true;
        }
        return false;
    }

    public static object GetValue(MemberInfo member, object obj) {
        if (member as FieldInfo != null) {
            return (member as FieldInfo).GetValue(obj);
        }
        if (member as PropertyInfo != null) {
            return (member as PropertyInfo).GetValue(obj, null);
        }
        throw new Exception("Member neither Field nor Property:" + member);
    }

    public static void SetValue(MemberInfo member, object obj, object val) {
        if (member as FieldInfo != null) {
            (member as FieldInfo).SetValue(obj, val);
        }else if (member as PropertyInfo != null) {
            (member as PropertyInfo).SetValue(obj, val, null);
        }else {
            throw new Exception("Member neither Field nor Property: " + member);
        }
    }

    /// <summary>
    /// Takes the parameter types from the delegate type's Invoke method and looks for a static
    /// method, public or not, with exactly those types in the named class of the given assembly.
    /// Any failed step, binding included, yields null instead of throwing; for Action&lt;int&gt; it
    /// looks for a static methodName(int).
    /// </summary>
    public static T CreateDelegate<T>(Assembly assembly, string className, string methodName) where T : class {
        var t = typeof(T);
        var sig = t.GetMethod("Invoke");
        if (sig == null) {
            return null;
        }

        var type = assembly.GetType(className, false);
        if (type == null) {
            return null;
        }

        var ptypes = sig.GetParameters().Select(pi => pi.ParameterType).ToArray();
        var mi = type.GetMethod(methodName,
            BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
            null, ptypes, null);
        if (mi == null) {
            return null;
        }

        return Delegate.CreateDelegate(t, mi, false) as T;
    }

    /// <summary>
    /// Same lookup among instance methods of the target's runtime type, with the delegate bound to
    /// target; a null target gives null.
    /// </summary>
    public static T CreateDelegate<T>(Assembly assembly, object target, string methodName) where T : class {
        if (target == null) {
            return null;
        }

        var t = typeof(T);
        var sig = t.GetMethod("Invoke");
        if (sig == null) {
            return null;
        }

        var ptypes = sig.GetParameters().Select(pi => pi.ParameterType).ToArray();

        var type = target.GetType();
        var mi = type.GetMethod(methodName,
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
            null, ptypes, null);
        if (mi == null) {
            return null;
        }

        return Delegate.CreateDelegate(t, target, mi, false) as T;
    }

    public static Type FindType(string name, bool ignoreCase = false) {
        if (string.IsNullOrEmpty(name)) {
            return null;
        }
        // Dynamic assemblies are skipped, and the first assembly in load order that has the type
        // wins.
        foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
            if (a is System.Reflection.Emit.AssemblyBuilder) {
                continue;
            }
            var t = a.GetType(name, false, ignoreCase);
            if (t != null) {
                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// The last two segments are always component and member, so at least two are required. For
    /// "/World/Player/Game.Mover (2)/speed" the empty first segment is dropped, "World" is found
    /// with GameObject.Find, "Player" is its child, and the second Game.Mover there supplies speed.
    /// </summary>
    public static ReflectedValue ResolvePath(Transform root, string path) {
        var elements = path.Split("/".ToCharArray()).ToList();

        if (elements.Count < 2) {
            throw new Exception("Invalid path, needs at least two elements (" + path + ").");
        }
        
        if (elements[0] == string.Empty) {
            // Absolute path. Ignore root
            elements.RemoveAt(0);
            root = null;
        }

        // A relative path starts at the given root; with no root the first segment is looked up as
        // a scene object and consumed, and if none is found the result is null.
        var current = root;
        if (current == null) {
            var rootGo = GameObject.Find(elements[0]);
            if (rootGo != null) {
                current = rootGo.transform;
                elements.RemoveAt(0);
            }
        }
        
        if (current == null) {
            return null;
        }
        
        // Walks down by child name, or up for ".." as GetRelativePath writes it, until only
        // component and member remain.
        while (elements.Count > 2) {
            if (elements[0] == "..") {
                current = current.parent;
            }else{
                current = current.Find(elements[0]);
            }
            if (current == null) {
                return null;
            }
            elements.RemoveAt(0);
        }
        
        var compName = elements[0];
        var compIndex = 0;
        var compMatch = COMP_REGEX.Match(elements[0]);
        if (compMatch.Success) {
            compName = compMatch.Groups[1].Value;
            compIndex = Convert.ToInt32(compMatch.Groups[2].Value) - 1;
        }
        
        // The name must be a full type name as GetPath writes it, matched case-sensitively, unlike
        // FindType.
        Type type = null;
        foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
            if (a is System.Reflection.Emit.AssemblyBuilder) {
                continue;
            }
            type = a.GetType(compName);
            if (type != null) {
                break;
            }
        }
        if (type == null) {
            return null;
        }

        // GetComponents also returns derived components; a copy index beyond the count found gives
        // null.
        var comps = current.GetComponents(type);
        if (comps.Length <= compIndex) {
            return null;
        }
        
        var compType = comps[compIndex].GetType();
        var members = compType.GetMember(elements[1]);
        if (members.Length == 0) {
            return null;
        }

        return new ReflectedValue { memberInfo = members[0], target = comps[compIndex] };
    }

    /// <summary>
    /// Compares both ancestor arrays from index 0 while they hold the same transform, leaving
    /// pathRoot at the last shared one, or -1 with none shared, which falls back to the absolute
    /// path. It adds one "../" per root entry past the shared one, then cuts the leading slash, the
    /// shared transform's path and the next slash from the absolute path.
    /// </summary>
    public static string GetRelativePath(Transform root, Component comp, MemberInfo member) {
        var rootParent = root.Parents(true);
        var compParents = comp.transform.Parents(true);
        
        var pathRoot = -1;

        while (pathRoot + 1 < rootParent.Length && pathRoot + 1 < compParents.Length && rootParent[pathRoot + 1] == compParents[pathRoot + 1]) {
            pathRoot++;
        }

        if (pathRoot < 0) {
            return GetPath(comp, member);
        }
        
        var str = String.Concat(Enumerable.Repeat("../", rootParent.Length - pathRoot - 1).ToArray());
        var path = GetPath(comp, member);
        var pathRootPath = "/" + rootParent[pathRoot].Path();
        str += path.Remove(0, pathRootPath.Length + 1);
        return str;
    }

    public static string GetPath(Component comp, MemberInfo member) {
        var path = "/" + comp.transform.Path();
        path += "/" + comp.GetType().FullName;
        // Only the second and later components of the same type get a 1-based " (n)" suffix; the
        // first gets none, which ResolvePath reads as index 0.
        var others = comp.gameObject.GetComponents(comp.GetType());
        if (others.Length > 0) {
            var index = Array.IndexOf(others, comp);
            if (index > 0) {
                path += " (" + (index + 1) + ")";
            }
        }
        path += "/" + member.Name;

        return path;
    }
}
