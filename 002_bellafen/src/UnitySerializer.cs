/*
 * Converts GameObject hierarchies, components and plain objects to XML and back using reflection.
 * Serialize walks each target and writes nested GameObject, Component and member elements.
 * References to scene objects are written as hierarchy paths and gathered into a path-to-object
 * map that is returned alongside the XML. Deserialize rebuilds objects in three passes over the
 * root (GameObjects, then Components, then Objects) and holds back every value flagged as a
 * reference. Only after all objects exist does it resolve those paths, first from the supplied map
 * and then by scene lookup. UnitySerializationInstructions chooses which members are written, and
 * per-type processors keyed by element name can take over reading.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

public class UnitySerializer
{
    /// <summary>
    /// Per-type writers for types that need custom output; each one writes into context.writer for
    /// the given target.
    /// </summary>
    protected Dictionary<Type, SerializationProcessor> serializationProcessors;
    /// <summary>
    /// Read hooks keyed first by target type and then by child element name; DeserializeObject
    /// calls a matching hook instead of setting a member of that name.
    /// </summary>
    protected Dictionary<Type, Dictionary<string, DeserializationProcessor>> deserializationProcessors;

    private static UnitySerializer _sharedInstance;

    public UnitySerializer()
    {
        // The Animation writer emits a clips element holding one child per animation state, named
        // after its clip, whose content is that clip as written by SerializeValue.
        serializationProcessors = new Dictionary<Type, SerializationProcessor>() {
            { typeof(Animation), delegate(object target, SerializationContext context) {
                context.writer.WriteStartElement("clips");
                Animation anim = target as Animation;
                foreach(AnimationState animState in anim) {
                    context.writer.WriteStartElement(animState.clip.name);
                    context.serializer.SerializeValue(animState.clip, typeof(AnimationClip), context);
                    context.writer.WriteEndElement();
                }
                context.writer.WriteEndElement();
            }}
        };
        // The Animation reader walks the children of the node it is given and adds each clip,
        // resolved from the child's text as a scene path, under the child's local name.
        deserializationProcessors = new Dictionary<Type, Dictionary<string, DeserializationProcessor>>() {
            { typeof(Animation), 
              new Dictionary<string, DeserializationProcessor>() {
                { "clips", delegate(XmlNode node, object target, DeserializationContext context) {		
                    Animation animTarget = target as Animation;
                    foreach(XmlNode animNode in node.ChildNodes) {
                        animTarget.AddClip(context.serializer.ResolveAssetReference<AnimationClip>(animNode.InnerText), animNode.LocalName);
                    }
                }}
        }}};
    }
#region static & serialization
    /// <summary>
    /// Created on first access and reused afterwards; the constructor only fills the two processor
    /// tables.
    /// </summary>
    public static UnitySerializer SharedInstance
    {
        get
        {
            if (_sharedInstance == null)
            {
                _sharedInstance = new UnitySerializer();
            }
            return _sharedInstance;
        }
    }
    /// <summary>
    /// Carries the XML together with its references map, stored as two parallel arrays with the key
    /// and object for one entry at the same index.
    /// </summary>
    [Serializable]
    public class SerializedValue
    {
        public string valueXML;
        public string[] referencesKeys;
        public UnityEngine.Object[] referencesValues;

        public SerializedValue()
        {
        }

        /// <summary>
        /// A Dictionary's Keys and Values enumerate in matching order, so index i of both arrays
        /// forms one pair.
        /// </summary>
        public SerializedValue(string xml, Dictionary<string, UnityEngine.Object> refs)
        {
            valueXML = xml;
            referencesKeys = refs.Keys.ToArray();
            referencesValues = refs.Values.ToArray();
        }

        public string XML
        {
            get { return valueXML; }
        }

        /// <summary>
        /// Rebuilds the map on every read by pairing the arrays by index. referencesKeys must be
        /// non-null and referencesValues at least as long, or the loop throws. A repeated key keeps
        /// its last object.
        /// </summary>
        public Dictionary<string, UnityEngine.Object> References
        {
            get
            {
                Dictionary<string, UnityEngine.Object> refs = new Dictionary<string, UnityEngine.Object>();
                for(int i = 0; i < referencesKeys.Length; i++)
                {
                    refs[referencesKeys[i]] = referencesValues[i];
                }
                return refs;
            }
        }
    }
#endregion

    #region Serialization

    public SerializedValue Serialize(object target)
    {
        return Serialize(new object[] { target });
    }
    /// <summary>
    /// Writes into an in-memory builder. The builder's text is complete only because the overload
    /// taking a writer closes it before returning.
    /// </summary>
    public SerializedValue Serialize(object[] targets)
    {
        StringBuilder strBld = new StringBuilder();
        XmlWriter writer = XmlWriter.Create(strBld);
        Dictionary<string, UnityEngine.Object> references = Serialize(targets, writer);
        
        return new SerializedValue(strBld.ToString(), references);
    }

    public Dictionary<string, UnityEngine.Object> Serialize(object target, XmlWriter writer)
    {
        return Serialize(new object[] { target }, writer);
    }

    /// <summary>
    /// Each target gets its own root for relative reference paths: context.targets is reset per
    /// target, and rootPaths is cleared with it so it is rebuilt from that target when needed.
    /// </summary>
    public Dictionary<string, UnityEngine.Object> Serialize(object[] targets, XmlWriter writer)
    {
        // The output is one UnitySerializer root holding a GameObject, Component or Object element
        // for each target, in target order. The writer is closed at the end, and one references
        // map is shared by all targets.
        writer.WriteStartDocument();
        writer.WriteStartElement("UnitySerializer");
        SerializationContext context = new SerializationContext() { 
            serializer = this, 
            writer = writer
        };

        foreach(object target in targets) {
            context.rootPaths = null;
            if(target is GameObject) {
                context.targets = new GameObject[]{ target as GameObject };
                SerializeGameObject(target as GameObject, context);
            }
            else if(target is Component) {
                context.targets = new GameObject[]{ (target as Component).gameObject };
                SerializeComponent(target as Component, context);
            }
            else {
                // Plain objects have no scene root, so rootPaths stays null and any references
                // inside them keep full paths that start with a slash.
                context.targets = null;
                // SerializeValue receives null as the declared type here, so the Object element
                // gets a type attribute, and DeserializeObject reads that attribute to pick the
                // class.
                writer.WriteStartElement("Object");
                SerializeValue(target, null, context);
                writer.WriteEndElement();
            }
        }

        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();

        return context.references;
    }

    public Dictionary<string, UnityEngine.Object> Serialize(GameObject target, string path)
    {
        return Serialize(new GameObject[] { target }, path);
    }

    /// <summary>
    /// Every target shares one targets array, and rootPaths is never reset, so a reference below
    /// any of them becomes relative to that target. The file is written indented in UTF-8.
    /// </summary>
    public Dictionary<string, UnityEngine.Object> Serialize(GameObject[] targets, string path)
    {
        XmlTextWriter writer = new XmlTextWriter(path, new System.Text.UTF8Encoding());
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteStartElement("UnitySerializer");
        SerializationContext context = new SerializationContext() { 
            serializer = this, 
            targets = targets,
            writer = writer
        };

        foreach(GameObject target in targets) {
            SerializeGameObject(target, context);
        }

        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();

        return context.references;
    }

    /// <summary>
    /// Component elements come before child GameObject elements, and each child nests inside its
    /// parent's element; DeserializeGameObject reads them back in the same order and nesting.
    /// </summary>
    protected void SerializeGameObject(GameObject target, SerializationContext context)
    {
        context.writer.WriteStartElement("GameObject");
        context.writer.WriteAttributeString("name", target.name);
        // activeSelf is the object's own flag, not whether a parent has deactivated it.
        context.writer.WriteAttributeString("active", target.activeSelf.ToString());

        Component[] components = target.GetComponents<Component>();
        foreach (Component comp in components)
        {
            SerializeComponent(comp, context);
        }

        foreach (Transform child in target.transform)
        {
            SerializeGameObject(child.gameObject, context);
        }

        context.writer.WriteEndElement();
    }

    protected void SerializeComponent(Component target, SerializationContext context)
    {
        context.writer.WriteStartElement("Component");
        // FullName carries no assembly, so on read FindType searches every loaded assembly for it.
        context.writer.WriteAttributeString("type", target.GetType().FullName);

        // enabled is looked up among all public instance members, so it is found even when the
        // member set chosen in SerializeObject would leave it out. On read it is set back like any
        // other member.
        MemberInfo[] possibleEnableFields = target.GetType().GetMember("enabled", BindingFlags.Instance | BindingFlags.Public);
        if (possibleEnableFields.Length > 0 && ReflectionHelper.CanGetSetValue(possibleEnableFields[0]))
        {
            context.writer.WriteStartElement("enabled");
            context.writer.WriteString(ReflectionHelper.GetValue(possibleEnableFields[0], target).ToString());
            context.writer.WriteEndElement();
        }

        // Passing Component as the limit drops members declared on Component or its base types,
        // keeping only those of the more derived component classes.
        SerializeObject(target, typeof(Component), context);

        context.writer.WriteEndElement();
    }

    /// <summary>
    /// Writes one child element per selected member, named after that member and filled by
    /// SerializeValue; a null target writes nothing.
    /// </summary>
    protected void SerializeObject(object target, Type limitToParent, SerializationContext context)
    {
        if (target == null)
        {
            return;
        }
        Type type = target.GetType();

        MemberInfo[] members;

        if (UnitySerializationInstructions.instructions.ContainsKey(type))
        {
            UnitySerializationInstructions.SerializationInstruction instruction = UnitySerializationInstructions.instructions[type];
            // Instructions choose the member set: AllPublicFields means public instance fields only,
            // AllPublicProperties means public instance properties, and anything else means an
            // explicit name list.
            if (instruction.serialization == UnitySerializationInstructions.SerializationStrategy.AllPublicFields)
            {
                members = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            }
            else if (instruction.serialization == UnitySerializationInstructions.SerializationStrategy.AllPublicProperties)
            {
                members = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            }
            else
            {
                List<MemberInfo> memberList = new List<MemberInfo>();
                foreach (string memberName in instruction.memberList)
                {
                    memberList.AddRange(
                        type.GetMember(memberName, BindingFlags.Instance | BindingFlags.Public));
                }
                members = memberList.ToArray();
            }
        }
        else
        {
            // Without an instruction, only public instance fields are used and properties are
            // ignored.
            members = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }
        foreach (MemberInfo info in members)
        {
            // A member is skipped if it is neither a field nor a property, is a property without a
            // setter, carries [NonSerialized] or [Obsolete], or, when limitToParent is set, was
            // declared on that type or one of its bases.
            if ((info.MemberType != MemberTypes.Field && info.MemberType != MemberTypes.Property) || 
                (info.MemberType == MemberTypes.Property && !(info as PropertyInfo).CanWrite) ||
                info.GetCustomAttributes(typeof(NonSerializedAttribute), true).Length > 0 ||
                info.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length > 0 || 
                (limitToParent != null && info.DeclaringType.IsAssignableFrom(limitToParent)))
            {
                continue;
            }
			
            // infoType is the declared type; SerializeValue compares it with the runtime type to
            // decide whether to write a type attribute.
            Type infoType = ReflectionHelper.MemberType(info);
            object value = ReflectionHelper.GetValue(info, target);
            // The filter uses the runtime type, so a null value always passes and is still
            // written, while a non-null value whose type ShouldSerialze rejects produces no
            // element at all.
            if (value != null && !ShouldSerialze(value.GetType()))
            {
                continue;
            }
            context.writer.WriteStartElement(info.Name);
            SerializeValue(value, infoType, context);
            context.writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes val into the element the caller has already opened. Attributes must come before any
    /// text or child element, which is why the type attribute is written first.
    /// </summary>
    protected void SerializeValue(object val, Type memberType, SerializationContext context)
    {
        Type type = val != null ? val.GetType() : memberType;
        // Example: for a member declared as object that holds a float, type is float, so the
        // element gets that type's assembly-qualified name, which Type.GetType resolves on read.
        if (type != memberType)
        {
            context.writer.WriteAttributeString("type", type.AssemblyQualifiedName);
        }

        // Strings, primitives and enums are written with ToString, and null is written as the text
        // Null; DeserializeValue parses them back using the declared or attributed type.
        if (type == typeof(string) ||
            type == typeof(float) ||
            type == typeof(double) ||
            type == typeof(int) ||
            type == typeof(byte) ||
            type == typeof(bool) ||
            type.IsEnum)
        {
            string nullStr = "Null";
            if (val != null)
            {
                nullStr = val.ToString();
            }
            context.writer.WriteString(nullStr);
        }
        else if (IsReference(type))
        {
            // Only GameObject and Component references can be stored as paths; any other Unity
            // object gets a warning and an empty element.
            if(!CanSerializeReference(type))
            {
                Debug.LogWarning("Cannot serialize reference to type " + type + ", skipping.");
                return;
            }
            UnityEngine.Object refVal = val as UnityEngine.Object;
            // AssetReference returns null when the object belongs to no GameObject. Both null
            // cases are written as Null but still flagged as references, and on read the Null
            // check comes first, so they return null without a lookup.
            string path = AssetReference(refVal, context);

            context.writer.WriteAttributeString("reference", "True");
            if (refVal == null || path == null)
            {
                context.writer.WriteString("Null");
            }
            else
            {
                // The map is keyed by path, so two objects with the same path keep only the later
                // one.
                context.references[path] = refVal;
                context.writer.WriteString(path);
            }
        }
        else if (UnitySerializationInstructions.instructions.ContainsKey(type))
        {
            SerializeObject(val, null, context);
        }
        else if (type.IsArray && type.GetArrayRank() == 1 && !type.GetElementType().IsArray)
        {
            if (val == null)
            {
                context.writer.WriteString("Null");
            }
            else
            {
                Array theArray = (Array)val;
                Type elementType = type.GetElementType();
                // Each item becomes an element child, and it carries its own type attribute when
                // its runtime type differs from the array's element type.
                foreach (object element in theArray)
                {
                    context.writer.WriteStartElement("element");
                    SerializeValue(element, elementType, context);
                    context.writer.WriteEndElement();
                }
            }
        }
        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type listElementType = type.GetGenericArguments()[0];
            // Like arrays, a null List is written as "Null" text.
            if (val == null)
            {
                context.writer.WriteString("Null");
                return;
            }
            foreach (object element in (IEnumerable)val)
            {
                context.writer.WriteStartElement("element");
                SerializeValue(element, listElementType, context);
                context.writer.WriteEndElement();
            }
        }
        else if (type.GetCustomAttributes(typeof(SerializableAttribute), true).Length > 0)
        {
            SerializeObject(val, null, context);
        }
        else
        {
            Debug.LogWarning("Cannot serialize type " + type);
        }
    }

    /// <summary>
    /// Gates member values by their runtime type in SerializeObject. A [Serializable] type
    /// qualifies only if its namespace does not start with System. MonoBehaviour-derived values
    /// qualify through IsReference rather than through the UnityEngine.Object clause.
    /// </summary>
    protected virtual bool ShouldSerialze(Type type)
    {
        return IsReference(type) ||
            type == typeof(bool) ||
            type == typeof(string) ||
            type == typeof(int) ||
            type == typeof(float) ||
            type == typeof(Vector2) ||
            type == typeof(Vector3) ||
            type == typeof(Vector4) ||
            type == typeof(Quaternion) ||
            type == typeof(Color) ||
            type.IsEnum ||
            type.IsArray ||
            (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) ||
            (typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type)) ||
            (type.GetCustomAttributes(typeof(SerializableAttribute), true).Length > 0 &&
            (type.Namespace == null || !type.Namespace.StartsWith("System")));
    }

    /// <summary>
    /// By default only GameObject and Component types can be stored as paths; subclasses can widen
    /// this.
    /// </summary>
    protected virtual bool CanSerializeReference(Type type)
    {
        return typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type);
    }

    /// <summary>
    /// True for non-array reference types that come from the assembly defining UnityEngine.Object
    /// or that derive from MonoBehaviour; SerializeValue writes values of such types as paths
    /// rather than member by member.
    /// </summary>
    protected bool IsReference(Type type)
    {
        return !type.IsArray && !type.IsValueType &&
            (type.Assembly == typeof(UnityEngine.Object).Assembly || typeof(MonoBehaviour).IsAssignableFrom(type));
    }

    /// <summary>
    /// Turns a scene object into a hierarchy path, made relative to a serialized root when the
    /// object lies under one. Root paths are computed once per target and cached in
    /// context.rootPaths.
    /// </summary>
    protected virtual string AssetReference(UnityEngine.Object val, SerializationContext context)
    {
        if (val == null)
        {
            return null;
        }

        GameObject go = val is Component ? (val as Component).gameObject : val as GameObject;
        if (go == null)
        {
            Debug.LogWarning("Cannot save reference to " + val + ", skipping.");
            return null;
        }

        // When there are no targets, rootPaths stays null and the path stays absolute.
        if (context.rootPaths == null && context.targets != null)
        {
            context.rootPaths = new string[context.targets.Length];
            for(int i = 0; i < context.targets.Length; i++)
            {
                context.rootPaths[i] = GameObjectPath(context.targets[i]);
            }
        }

        string path = GameObjectPath(go);
        if (context.rootPaths != null)
        {
            for (int i = 0; i < context.rootPaths.Length; i++)
            {
                if (path.StartsWith(context.rootPaths[i]))
                {
                    // This keeps the root's own name in the path. Example: the root /World/Player
                    // is 13 characters long and the name Player is 6, so for /World/Player/Hand,
                    // Substring(7) gives Player/Hand. The first root that matches wins.
                    path = path.Substring(context.rootPaths[i].Length - context.targets[i].name.Length);
                    break;
                }
            }
        }
        return path;
    }

    /// <summary>
    /// Builds /A/B/C by collecting names from the object up to its topmost parent and then
    /// reversing them.
    /// </summary>
    protected string GameObjectPath(GameObject go)
    {
        List<string> pathParts = new List<string>();
        Transform trans = go.transform;
        do
        {
            pathParts.Add(trans.name);
            trans = trans.parent;
        } while (trans != null);
        return "/" + string.Join("/", pathParts.AsEnumerable().Reverse().ToArray());
    }
    #endregion

    #region Deserialization

    /// <summary>
    /// Null or empty XML returns null; otherwise the stored references become the pool that is
    /// checked before any scene lookup.
    /// </summary>
    public object[] Deserialize(SerializedValue serializedValue)
    {
        if (serializedValue == null || 
            string.IsNullOrEmpty(serializedValue.XML))
        {
            return null;
        }
        return Deserialize(serializedValue.XML, serializedValue.References, null);
    }

    protected delegate void SerializationProcessor(object target, SerializationContext context);
    protected delegate void DeserializationProcessor(XmlNode node, object target, DeserializationContext context);

    /// <summary>
    /// State for one Serialize call: targets and rootPaths decide relative paths, and references
    /// collects the path-to-object pairs returned to the caller.
    /// </summary>
    protected class SerializationContext
    {
        public UnitySerializer serializer;
        public GameObject[] targets;
        public string[] rootPaths;
        public Dictionary<string, UnityEngine.Object> references = new Dictionary<string, UnityEngine.Object>();
        public XmlWriter writer;
    }

    /// <summary>
    /// State for one Deserialize call: referencePool holds objects supplied by the caller, keyed by
    /// path, and references lists values flagged as references that wait to be resolved once all
    /// objects are built.
    /// </summary>
    public class DeserializationContext
    {
        public UnitySerializer serializer;
        public XmlDocument document;
        public Dictionary<string, UnityEngine.Object> referencePool;
        public List<ValueDesInfo> references = new List<ValueDesInfo>();
    }

    /// <summary>
    /// Describes where a deferred value goes. target is the owning object, array or list;
    /// elementIndex applies to arrays and lists and memberInfo otherwise; type is the declared or
    /// attributed type used to read node.
    /// </summary>
    public class ValueDesInfo
    {
        public Type type;
        public object target;
        public MemberInfo memberInfo;
        public int elementIndex;
        public XmlNode node;
    }

    public object[] Deserialize(string xmlString)
    {
        return Deserialize(xmlString, null);
    }

    /// <summary>
    /// A null string returns null, and LoadXml throws on malformed text.
    /// </summary>
    public object[] Deserialize(string xmlString, Dictionary<string, UnityEngine.Object> references, GameObject componentTarget = null)
    {
        if (xmlString == null)
        {
            return null;
        }
        XmlDocument doc = new XmlDocument();
        // A null XmlResolver keeps the document from fetching external entities or DTDs named in
        // the text.
        doc.XmlResolver = null;
        doc.LoadXml(xmlString);
        return Deserialize(doc, references, componentTarget);
    }

    public object[] Deserialize(XmlDocument xml)
    {
        return Deserialize(xml, null);
    }

    /// <summary>
    /// Builds objects in three passes over the root's direct children and then resolves deferred
    /// references, so a path may point at any object created in this call. Results come back in
    /// pass order, not document order.
    /// </summary>
    public object[] Deserialize(XmlDocument xml, Dictionary<string, UnityEngine.Object> references, GameObject componentTarget = null)
    {
        DeserializationContext context = new DeserializationContext() { serializer = this, document = xml, referencePool = references };
        List<object> objs = new List<object>();
        // XmlNodeList returns null for an index past its end, so text without a UnitySerializer
        // root is read from the document node itself.
        XmlNode rootNode = xml.SelectNodes("UnitySerializer")[0];
        if(rootNode == null)  {
            rootNode = xml;
        }

        foreach (XmlNode goNode in rootNode.SelectNodes("GameObject"))
        {
            objs.Add(DeserializeGameObject(goNode, null, context));
        }

        foreach (XmlNode compNode in rootNode.SelectNodes("Component"))
        {
            // Each top-level Component is added to componentTarget when one is given, and
            // otherwise to its own new empty GameObject.
            objs.Add(DeserializeComponent(compNode, componentTarget ?? new GameObject(), context));
        }
        
        foreach (XmlNode objNode in rootNode.SelectNodes("Object"))
        {
            objs.Add(DeserializeObject(objNode, null, context));
        }
        
        // Each deferred value was first stored as null. Here its text is looked up in the pool and
        // then by scene path, and the result replaces that null in the array slot, list index or
        // member.
        foreach (ValueDesInfo info in context.references)
        {
            UnityEngine.Object referenced;
          
            if(context.referencePool != null && context.referencePool.ContainsKey(info.node.InnerText))
            {
                referenced = context.referencePool[info.node.InnerText];
            }
            else
            {
                referenced = ResolveAssetReference<UnityEngine.Object>(info.node.InnerText);
            }

            if (info.target is Array)
            {
                (info.target as Array).SetValue(referenced, info.elementIndex);
            }
            else if (info.target is IList)
            {
                (info.target as IList)[info.elementIndex] = referenced;
            }
            else
            {
                ReflectionHelper.SetValue(info.memberInfo, info.target, referenced);
            }
        }

        return objs.ToArray();
    }

    /// <summary>
    /// Searches loaded assemblies in order for a full type name and returns the first match.
    /// Dynamic assemblies are skipped, and a miss logs a warning and returns null.
    /// </summary>
    protected Type FindType(string name)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly is System.Reflection.Emit.AssemblyBuilder)
            {
                continue;
            }
            Type t = assembly.GetType(name);
            if (t != null)
            {
                return t;
            }
        }
        Debug.LogWarning("Could not find type " + name + ".");
        return null;
    }

    /// <summary>
    /// The name and active attributes must be present, and an active value that fails to parse
    /// gives false. Components and child GameObjects are read from direct children only, matching
    /// SerializeGameObject.
    /// </summary>
    protected GameObject DeserializeGameObject(XmlNode goNode, GameObject parent, DeserializationContext context)
    {
        GameObject go = new GameObject(goNode.Attributes["name"].Value);
        bool boolVal;
        bool.TryParse(goNode.Attributes["active"].Value, out boolVal);
        go.SetActive(boolVal);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        foreach (XmlNode componentNode in goNode.SelectNodes("Component"))
        {
            DeserializeComponent(componentNode, go, context);
        }

        foreach (XmlNode childNode in goNode.SelectNodes("GameObject"))
        {
            DeserializeGameObject(childNode, go, context);
        }

        return go;
    }

    /// <summary>
    /// Returns null for a type that cannot be found or that an instruction marks IgnoreType, and
    /// that element is skipped without affecting its siblings.
    /// </summary>
    protected Component DeserializeComponent(XmlNode node, GameObject parent, DeserializationContext context)
    {
        Type compType = FindType(node.Attributes["type"].Value);
        if (compType == null)
        {
            return null;
        }
        if (UnitySerializationInstructions.instructions.ContainsKey(compType) &&
            UnitySerializationInstructions.instructions[compType].deserialization == UnitySerializationInstructions.DeserializationStrategy.IgnoreType)
        {
            Debug.LogWarning("Ignoring type " + compType.FullName + " based on serialization instruction.");
            return null;
        }

        Component objectComponent;
        // Every GameObject already has a Transform, so it is reused rather than added.
        if (compType == typeof(Transform))
        {
            objectComponent = parent.GetComponent<Transform>();
        }
        else
        {
            objectComponent = parent.AddComponent(compType);
            // A null result from AddComponent is treated as failure, and the component is skipped.
            if (objectComponent == null)
            {
                Debug.LogWarning("Could not find component of type '" + node.Attributes["type"].Value + "', skipping component.");
                return null;
            }
        }

        DeserializeObject(node, objectComponent, context);

        return objectComponent;
    }

    /// <summary>
    /// Fills target, or a new instance of the type named in the node's type attribute, from its
    /// child elements. Arrays and lists go to DeserializeValue whole because their children are
    /// element items, not members.
    /// </summary>
    protected object DeserializeObject(XmlNode node, object target, DeserializationContext context)
    {
        Type targetType;
        if (target != null)
        {
            targetType = target.GetType();
        }
        else
        {
            targetType = Type.GetType(node.Attributes["type"].Value);
        }
        if (targetType == null)
        {
            return null;
        }

        if (UnitySerializationInstructions.instructions.ContainsKey(targetType) &&
            UnitySerializationInstructions.instructions[targetType].deserialization == UnitySerializationInstructions.DeserializationStrategy.IgnoreType)
        {
            Debug.LogWarning("Ignoring type " + targetType.FullName + " based on serialization instruction.");
            return null;
        }

        if (targetType.IsArray || (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(List<>)))
        {
            ValueDesInfo info = new ValueDesInfo() { node = node, type = targetType };
            return DeserializeValue(info, context);
        }
        if (target == null)
        {
            // Activator.CreateInstance needs a public parameterless constructor or a value type
            // here.
            target = Activator.CreateInstance(targetType);
        }

        foreach (XmlNode childNode in node.ChildNodes)
        {
            // A processor registered for this type and element name takes precedence over member
            // lookup.
            if (deserializationProcessors.ContainsKey(targetType) &&
                deserializationProcessors[targetType].ContainsKey(childNode.LocalName))
            {
                deserializationProcessors[targetType][childNode.LocalName](node, target, context);
            }
            else
            {
                // Only the first public instance member with that name is used, and it must be
                // settable; an unknown name logs a warning.
                MemberInfo[] members = targetType.GetMember(childNode.LocalName, BindingFlags.Public | BindingFlags.Instance);
                if (members.Length > 0 && ReflectionHelper.CanSetValue(members[0]))
                {
                    ValueDesInfo info = new ValueDesInfo() { target = target, memberInfo = members[0], node = childNode };
                    // A type attribute, written when the runtime type differed from the declared
                    // one, overrides the member's declared type.
                    if (childNode.Attributes["type"] != null)
                    {
                        info.type = Type.GetType(childNode.Attributes["type"].Value);
                    }
                    else
                    {
                        info.type = ReflectionHelper.MemberType(members[0]);
                    }
                    // A reference returns null here and is queued in context.references with this
                    // target and member, so Deserialize sets it later.
                    ReflectionHelper.SetValue(members[0], target, DeserializeValue(info, context));
                }
                else
                {
                    Debug.LogWarning("Member " + childNode.LocalName + " not found on " + target + ", skipping.");
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Dispatches on info.type and returns the parsed value. Text that is exactly Null with no
    /// child elements means null for every type, string included, and this check runs before the
    /// reference flag is read.
    /// </summary>
    protected object DeserializeValue(ValueDesInfo info, DeserializationContext context)
    {
        if (info.node.InnerText == "Null" && info.node.SelectSingleNode("*") == null)
        {
            return null;
        }
        if (info.node.Attributes["reference"] != null &&
            info.node.Attributes["reference"].Value == "True")
        {
            // The info is queued unchanged; Deserialize later uses its target and either
            // memberInfo or elementIndex to store the resolved object.
            context.references.Add(info);
            return null;
        }
        else if (info.type == typeof(string))
        {
            return info.node.InnerText;
        }
        else if (info.type == typeof(float))
        {
            float f;
            // When TryParse fails, the value is left at its default (0, or false for bool), so bad
            // text gives a default instead of an error; the same holds for the parses below.
            float.TryParse(info.node.InnerText, out f);
            return f;
        }
        else if (info.type == typeof(double))
        {
            double d;
            double.TryParse(info.node.InnerText, out d);
            return d;
        }
        else if (info.type == typeof(int))
        {
            int i;
            int.TryParse(info.node.InnerText, out i);
            return i;
        }
        else if (info.type == typeof(byte))
        {
            byte b;
            byte.TryParse(info.node.InnerText, out b);
            return b;
        }
        else if (info.type == typeof(bool))
        {
            bool bl;
            bool.TryParse(info.node.InnerText, out bl);
            return bl;
        }
        else if (info.type.IsEnum)
        {
            // Enum.Parse accepts the names that ToString wrote and throws on unknown text.
            return Enum.Parse(info.type, info.node.InnerText);
        }
        else if (info.type.IsArray)
        {
            Type elementType = info.type.GetElementType();
            // The array is sized by its element children and filled in document order; a deferred
            // reference leaves null at its index until it is resolved.
            Array array = Array.CreateInstance(elementType, info.node.SelectNodes("element").Count);
            int i = 0;
            foreach (XmlNode element in info.node.SelectNodes("element"))
            {
                Type expectedType = elementType;
                if (element.Attributes["type"] != null)
                {
                    expectedType = Type.GetType(element.Attributes["type"].Value);
                }
                ValueDesInfo valInfo = new ValueDesInfo() { type = expectedType, target = array, elementIndex = i , node = element };
                
                array.SetValue(DeserializeValue(valInfo, context), i);
                i++;
            }
            return array;
        }
        else if (info.type.IsGenericType && info.type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type listElementType = info.type.GetGenericArguments()[0];
            // The count goes to List's capacity constructor, so the list starts empty and Add
            // appends to it; a deferred reference adds null, which is later replaced at index i.
            IList theList = (IList)Activator.CreateInstance(info.type, new object[] { info.node.SelectNodes("element").Count });
            int i = 0;
            foreach (XmlNode element in info.node.SelectNodes("element"))
            {
                Type expectedType = listElementType;
                if (element.Attributes["type"] != null)
                {
                    expectedType = Type.GetType(element.Attributes["type"].Value);
                }
                ValueDesInfo valInfo = new ValueDesInfo() { type = expectedType, target = theList, elementIndex = i, node = element };
                
                theList.Add(DeserializeValue(valInfo, context));
                i++;
            }
            return theList;
        }
        else
        {
            // Any other type is created with its default constructor and filled member by member.
            object val = Activator.CreateInstance(info.type);
            
            DeserializeObject(info.node, val, context);
            
            return val;
        }
    }

    /// <summary>
    /// Looks up the path with GameObject.Find; relative paths from AssetReference begin with the
    /// root's name. For component types, the first component of that type on the found object is
    /// returned, or null.
    /// </summary>
    protected virtual RefType ResolveAssetReference<RefType>(string reference) where RefType: UnityEngine.Object
    {
        GameObject go = GameObject.Find(reference);
        if (go == null)
        {
            Debug.LogWarning("Could not find reference at path '" + reference + "', skipping reference.");
            return null as RefType;
        }

        if (typeof(GameObject).IsAssignableFrom(typeof(RefType)))
        {
            return go as RefType;
        }

        return go.GetComponent(typeof(RefType)) as RefType;
    }

    #endregion
    #region Cloning
    /// <summary>
    /// Value types, strings and Unity references are returned unchanged. Anything else is sent
    /// through XML and back, with the references map passed as the pool so referenced scene objects
    /// stay the same instances.
    /// </summary>
    public object Clone(object target)
    {
        if (target == null)
        {
            return null;
        }
        Type type = target.GetType();
        if (type.IsValueType || type == typeof(string) || IsReference(type))
        {
            return target;
        }
        StringBuilder strBld = new StringBuilder();
        XmlWriter writer = XmlWriter.Create(strBld);
        Dictionary<string, UnityEngine.Object> references = Serialize(target, writer);
        return Deserialize(strBld.ToString(), references)[0];
    }
    #endregion
}
