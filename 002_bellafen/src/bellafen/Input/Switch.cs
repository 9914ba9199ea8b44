using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Linq = System.Linq.Enumerable;
using StringComparer = System.StringComparer;

namespace bellafen.Input {

/// <summary>
/// Handles input processing and contains all inputs to read from.
/// </summary>
public class Switch : MonoBehaviour, IEnumerable, IEnumerable<IOutput>, IOutputDefaults {
    
    /// <summary>
    /// The name of the hidden root group that holds all other groups.
    /// </summary>
    public const string RootGroup = "__Root";
    
    /// <summary>
    /// Dummy input that's returned for some error cases.
    /// 
    /// This can be safely passed around insted of null.
    /// </summary>
    public static readonly SwitchInput NullInput = new SwitchInput("Switch", "Null", false);
    
    /// <summary>The default input sources registered on all new boards.</summary>
    public static Type[] DefaultSources = new Type[] { 
        typeof(UnityInputSource),
    };
    
    /// <summary>Default store used when none is specified.</summary>
    public static Store.ISwitchStore DefaultStore = new Store.PlayerPrefsStore();
    
    /// <summary>Reference to the main switch board.</summary>
    public static Switch Board { get; protected set; }
    
    #region Events & Properties
    
    /// <summary>
    /// Triggered when remapping is started.
    /// </summary>
    public event Remapping.StatusFunction OnInputRemappingBegin;
    
    /// <summary>
    /// Triggered when input remapping ended for an input index.
    /// </summary>
    public event Remapping.StatusFunction OnInputRemappingEnd;
    
    /// <summary>
    /// Triggered when input remapping is completed.
    /// </summary>
    public event Remapping.CompleteFunction OnRemappingComplete;
    
    /// <summary>Store used to save and load user changes.</summary>
    public Store.ISwitchStore Store { get; set; }
    
    /// <summary>Version of the board used when persisting changes.</summary>
    public int BoardVersion { get; set; }
    
    /// <summary>
    /// Default binary cutoff value.
    /// </summary>
    /// <value>The binary cutoff.</value>
    public float BinaryCutoff { get; set; }
    
    /// <summary>
    /// Default dead zone value.
    /// </summary>
    /// <value>The dead zone.</value>
    public float DeadZone { get; set; }
    
    /// <summary>
    /// Default sensitivity value.
    /// </summary>
    /// <value>The sensitivity.</value>
    public float Sensitivity { get; set; }
    
    /// <summary>
    /// Default gravity value.
    /// </summary>
    /// <value>The gravity.</value>
    public float Gravity { get; set; }
    
    #endregion
    
    #region IEnumerator implementations
    
    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
    
    #endregion
    
    /// <summary>
    /// Name of the board.
    /// 
    /// If the board name is "Main", it will be moved in the Persistent
    /// container on Awake and become the main board.
    /// </summary>
    public string boardName = "Main";
    
    /// <summary>
    /// Constructor.
    /// </summary>
    public Switch() {
        // Board-wide defaults used by every output that leaves its own value unset.
        BinaryCutoff = 0.5f;
        DeadZone     = 0.001f;
        Sensitivity  = 3f;
        Gravity      = 3f;
        Store        = DefaultStore;
    }
    
    #region Input Sources
    
    /// <summary>
    /// Register an input source with the switch.
    /// 
    /// All sources from <see cref="DefaultSources"/> are automatically added.
    /// </summary>
    public void RegisterSource(IInputSource source) {
        // Source names are matched ignoring case, so "Unity" and "unity" count as the same source.
        if (!sources.ContainsKey(source.SourceName)) {
            sources[source.SourceName] = source;
        } else {
            throw new Exception(string.Format(
                "A source named {0} is already registered.", source.SourceName));
        }
    }
    
    /// <summary>
    /// Dictionary of all registered input sources.
    /// </summary>
    /// <value>The sources.</value>
    protected Dictionary<string, IInputSource> sources = new Dictionary<string, IInputSource>(StringComparer.OrdinalIgnoreCase);
    
    #endregion
    
    #region Output Management

    /// <summary>
    /// Add outputs to the input board.
    /// </summary>
    public void Add(params IOutput[] outputs) {
        foreach (var output in outputs) {
            // Ids must be unique across the whole board, not just within a group, because saved
            // bindings are keyed by id.
            if (outputsById.ContainsKey(output.Id)) {
                throw new Exception(string.Format(
                    "An output with id '{0}' is alredy registered, assign a unique id manually.", output.Id));
            }
            // Outputs are stored under the group for their name and then a sub-group for their
            // category, which is created when missing.
            GetGroup(output.Name, output.Category, true).AddOutput(output);
            outputsById[output.Id] = output;
            // Outputs without their own defaults fall back to this board's BinaryCutoff, DeadZone,
            // Sensitivity and Gravity.
            if (output.Defaults == null) {
                output.Defaults = this;
            }
        }
    }

    /// <summary>
    /// Remove an output from the input board.
    /// </summary>
    public void Remove(IOutput output) {
        var group = GetGroup(output.Name, output.Category, false);
        // An output whose group does not exist was never added, so there is nothing to remove.
        if (group == null) return;
        group.RemoveOutput(output);
        outputsById.Remove(output.Id);
    }
    
    /// <summary>
    /// Iterate over all outputs of the given name over all categories.
    /// </summary>
    public IEnumerable<IOutput> GetOutputs(string name) {
        var rootGroup = GetGroup(name, false);
        if (rootGroup == null) yield break;
        foreach (OutputGroup categoryGroup in rootGroup) {
            foreach (IOutput output in categoryGroup) {
                yield return output;
            }
        }
    }
    
    /// <summary>
    /// Iterate over all outputs of the given name and category.
    /// </summary>
    public IEnumerable<IOutput> GetOutputs(string name, string category) {
        var categoryGroup = GetGroup(name, category, false);
        if (categoryGroup == null) yield break;
        foreach (IOutput output in categoryGroup) {
            yield return output;
        }
    }
    
    /// <summary>
    /// Get an output by its full id.
    /// 
    /// See <see cref="IOutput.Id"/> for how to specify a full id.
    /// </summary>
    public IOutput GetOutput(string id) {
        IOutput result;
        if (outputsById.TryGetValue(id, out result)) {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Get an output from a given category by index.
    /// </summary>
    /// 
    /// <param name="name">Name of the output to retrieve.</param>
    /// <param name="category">Category in which to find the output.</param>
    /// <param name="index">Index of the output in the category.</param>
    public IOutput GetOutput(string name, string category, int index) {
        var group = GetGroup(name, category, false);
        if (group == null) return null;
        return group.GetOutput(index);
    }
    
    /// <summary>
    /// Get or create a group by name.
    /// 
    /// If the group is created, its category is set to <see cref="RootGroup"/>.
    /// </summary>
    /// <seealso cref="GetGroup(string,string,bool)"/>
    public OutputGroup GetGroup(string name, bool create = false) {
        OutputGroup group;
        // A missing group is returned as null unless create is true.
        if (!groups.TryGetValue(name, out group) && create) {
            group = new OutputGroup();
            group.Name = name;
            group.Category = RootGroup;
            groups[name] = group;
        }
        return group;
    }
    
    /// <summary>
    /// Get or create a new group.
    /// 
    /// The returned group corresponds to the <see cref="OutputGroup"/>
    /// with the given name and category.
    /// </summary>
    public OutputGroup GetGroup(string name, string category, bool create = false) {
        var rootGroup = GetGroup(name, create);
        if (rootGroup == null) return null;
        // A null or empty category returns the root group holding all categories for that name,
        // which is how the name-only getters read every category at once.
        if (string.IsNullOrEmpty(category)) {
            return rootGroup;
        }
        
        // Category sub-groups are found inside the root group by using the category as the lookup
        // key.
        OutputGroup categoryGroup = (OutputGroup)rootGroup.GetOutput(category);
        if (categoryGroup == null && create) {
            categoryGroup = new OutputGroup();
            categoryGroup.Name = name;
            categoryGroup.Category = category;
            rootGroup.AddOutput(categoryGroup);
        }
        return categoryGroup;
    }

    /// <summary>
    /// Get an enumerator over all outputs in all groups.
    /// </summary>
    public IEnumerator<IOutput> GetEnumerator() {
        foreach (OutputGroup rootGroup in groups.Values) {
            foreach (OutputGroup categoryGroup in rootGroup) {
                foreach (IOutput output in categoryGroup) {
                    yield return output;
                }
            }
        }
    }
    
    /// <summary>
    /// Dictionary of all root output groups by name.
    /// </summary>
    protected Dictionary<string, OutputGroup> groups = new Dictionary<string, OutputGroup>(StringComparer.OrdinalIgnoreCase);
    
    /// <summary>
    /// Dictionary of all outputs by ID.
    /// </summary>
    protected Dictionary<string, IOutput> outputsById = new Dictionary<string, IOutput>();
    
    #endregion
    
    #region Value retrieval / access - Binary
    
    /// <summary>
    /// Get binary output by name without category.
    /// 
    /// Usage is set to <see cref="OutputOptions.Default"/>.
    /// </summary>
    public bool GetBinary(string name) {
        return GetBinary(name, null, OutputOptions.Default);
    }

    /// <summary>
    /// Get binary output by name in all categories.
    /// </summary>
    public bool GetBinary(string name, OutputOptions options) {
        return GetBinary(name, null, options);
    }
    
    /// <summary>
    /// Get binary output by name and category.
    /// 
    /// Usage is set to <see cref="OutputOptions.Default"/>.
    /// </summary>
    public bool GetBinary(string name, string category) {
        return GetBinary(name, category, OutputOptions.Default);
    }
    
    /// <summary>
    /// Get binary output by name and category.
    /// </summary>
    /// 
    /// <param name="name">Name of the output to retrieve.</param>
    /// <param name="category">Category in which to find the output.</param>
    /// <param name="options">Options how output should be used.</param>
    /// 
    /// <remarks>
    /// Be aware that the same output can have multiple active inputs.
    /// In that case, the button will always be active
    /// when any of the inputs is active.
    /// </remarks>
    public bool GetBinary(string name, string category, OutputOptions options) {
        // Gameplay reads return false during remapping so the key being pressed is not also
        // handled as an action.
        if (IsRemapping) return false;
        
        // The group for name and category is cast to the typed output interface; it is read as a
        // whole, so several inputs bound to the same name act as one button.
        var output = (IOutput<bool>)GetGroup(name, category, false);
        if (output == null) throw new Exception(string.Format(
            "Output '{0}' with category '{1}' not found or not a binary output.", name, category));
        return output.GetValue(options);
    }
    
    /// <summary>
    /// Convenience alias, see <see cref="GetBinary"/>.
    /// </summary>
    public bool GetKey(string name) {
        // IgnoreUsage reads the held state even after the output was marked used.
        return GetBinary(name, null, OutputOptions.IgnoreUsage);
    }
    
    /// <summary>
    /// Convenience alias, see <see cref="GetBinary"/>.
    /// </summary>
    public bool GetKey(string name, string category) {
        return GetBinary(name, category, OutputOptions.IgnoreUsage);
    }
    
    /// <summary>
    /// Convenience alias, see <see cref="GetBinary"/>
    /// </summary>
    public bool GetKeyDown(string name) {
        // UseKeyDown marks the output used when it reads true, so later reads in the same press
        // return false until the key is released.
        return GetBinary(name, null, OutputOptions.UseKeyDown);
    }
    
    /// <summary>
    /// Convenience alias, see <see cref="GetBinary"/>
    /// </summary>
    public bool GetKeyDown(string name, string category) {
        return GetBinary(name, category, OutputOptions.UseKeyDown);
    }
    
    #endregion
    
    #region Value retrieval / access - Linear
    
    /// <summary>
    /// Get linear output by name without category.
    /// 
    /// Usage is set to <see cref="OutputOptions.Default"/>.
    /// </summary>
    public float GetLinear(string name) {
        return GetLinear(name, null, OutputOptions.Default);
    }
    
    /// <summary>
    /// Get linear output by name and category.
    /// 
    /// Usage is set to <see cref="OutputOptions.Default"/>.
    /// </summary>
    public float GetLinear(string name, string category) {
        return GetLinear(name, category, OutputOptions.Default);
    }
    
    /// <summary>
    /// Get linear output by name without category.
    /// </summary>
    /// <param name="name">Name of the output to retrieve.</param>
    /// <param name="options">Options how output should be used.</param>
    public float GetLinear(string name, OutputOptions options) {
        return GetLinear(name, null, options);
    }
    
    
    /// <summary>
    /// Get linear output by name and category.
    /// </summary>
    public float GetLinear(string name, string category, OutputOptions options) {
        // Returns 0 during remapping so axes do not move while a key is chosen.
        if (IsRemapping) return 0;
        
        var output = (IOutput<float>)GetGroup(name, category, false);
        if (output == null) throw new Exception(string.Format(
            "Output '{0}' with category '{1}' not found or not a linear output.", name, category));
        return output.GetValue(options);
    }
    
    /// <summary>
    /// Alias for <see cref="GetLinear"/>
    /// </summary>
    public float GetAxis(string name) {
        return GetLinear(name, null, OutputOptions.Default);
    }
    
    /// <summary>
    /// Alias for <see cref="GetLinear"/>
    /// </summary>
    public float GetAxis(string name, string category) {
        return GetLinear(name, category, OutputOptions.Default);
    }
    
    #endregion
    
    #region Raw Input Getter
    
    /// <summary>
    /// Get the raw value of a switch input from its source.
    /// 
    /// No cutoffs of any kind are applied, so the value can range from 0 to 1 for
    /// most inputs even when <see cref="SwitchInput.isLinear"/> is false, unless
    /// the input can natively provide negative values.
    /// </summary>
    /// <exception cref="Exception">Input source of the input was not registered.</exception>
    public float GetRawInput(SwitchInput input) {
        // Compared by reference to the shared dummy, which has no registered source, so it always
        // reads 0.
        if (input == NullInput) return 0;
        
        if (!sources.ContainsKey(input.source)) throw new Exception(string.Format(
            "Input source {0} not registered with this switch.", input.source));
        return sources[input.source].GetInput(input);
    }

    #endregion
    
    #region Input remapping
    
    /// <summary>
    /// Indicates if remapping is currently in progress.
    /// </summary>
    public bool IsRemapping {
        get { return remappingOutput != null; }
    }
    
    /// <summary>
    /// Set inputs that will abort the remapping.
    /// </summary>
    public void AbortRemappingWith(params SwitchInput[] inputs) {
        remappingAbortingInputs = inputs;
    }
    
    /// <summary>
    /// Output on which remapping is currently taking place.
    /// </summary>
    protected IOutput remappingOutput;
    
    /// <summary>
    /// Coroutine id currently running with the remapping.
    /// </summary>
    protected int remappingCoroutineId;
    
    /// <summary>
    /// Keys that will abort input remapping.
    /// </summary>
    protected SwitchInput[] remappingAbortingInputs = { UnityInput.FromKeyCode(KeyCode.Escape) };
    
    /// <summary>
    /// Reset all modifications (rebinding) to inputs.
    /// </summary>
    public void ResetModifications() {
        foreach (var output in this) {
            output.ResetModifications();
        }
    }
    
    /// <summary>
    /// Start to remap all inputs of an output by pressing inputs.
    /// </summary>
    /// <seealso cref="RemapOutput(IOutput, Remapping.Validator)"/>
    public void RemapOutput(IOutput output) {
        // -1 makes the coroutine walk all input indices starting at 0.
        RemapOutput(output, -1, Remapping.AllowAll());
    }
    
    /// <summary>
    /// Start to remap all inputs of an output by pressing inputs,
    /// with an input validator.
    /// </summary>
    /// <seealso cref="RemapOutput(IOutput, int, Remapping.Validator)"/>
    public void RemapOutput(IOutput output, Remapping.Validator validateInput) {
        RemapOutput(output, -1, validateInput);
    }
    
    /// <summary>
    /// Start to remap an by pressing inputs, with an input validator.
    /// </summary>
    /// <param name="output">Output to remap.</param>
    /// <param name="inputIndex">Input index to remap or -1 for all inputs.</param>
    /// <param name="validateInput">
    /// Validator for each input in case the output requires special constraints.
    /// The remapping will ignore any input for which the validator returns false.
    /// Use <see cref="Remapping.AllowAll"/> to allow any input to be used.
    /// </param>
    public void RemapOutput(IOutput output, int inputIndex, Remapping.Validator validateInput) {
        // Only one remapping at a time; the state is held in remappingOutput and
        // remappingCoroutineId.
        if (IsRemapping) throw new Exception("Remapping already in progress. Call RemapAbort() first.");
        // A group has no inputs of its own, so only a single output can be rebound.
        if (output is OutputGroup) throw new Exception("Cannot remap output group, provide a specific output to remap.");
        if (inputIndex > output.InputCount) throw new Exception("Output input index out of range: " + inputIndex);
        
        StartCoroutine(RemappingCoroutine(output, inputIndex, validateInput));
    }
    
    /// <summary>
    /// Abort the current remapping.
    /// </summary>
    public void RemapAbort() {
        if (IsRemapping) {
            EndRemapping(remappingOutput, false);
            // Increasing the id makes the running coroutine stop at its next frame without calling
            // EndRemapping again.
            remappingCoroutineId++;
        }
    }

    /// <summary>
    /// Coroutine that handles the remapping.
    /// 
    /// Waits for user input, then remaps the output (if it passes validation) and
    /// waits until the input cooled down. If no input index is given, automatically
    /// moves to next input.
    /// </summary>
    /// <seealso cref="RemapOutput(IOutput)"/>
    protected IEnumerator RemappingCoroutine(IOutput output, int inputIndex, Remapping.Validator validator) {
        // Sets remappingOutput before the first yield, so IsRemapping is true at once and
        // GetBinary/GetLinear return false/0 while the player is choosing a key.
        if (validator == null) validator = Remapping.AllowAll();
        remappingOutput = output;
        // Each new remapping run takes a fresh id; the loop below stops once the id moves on, so a
        // run replaced by RemapAbort or by a later remap ends on its next frame.
        var id = ++remappingCoroutineId;
        var currentIndex = Mathf.Max(inputIndex, 0);
        // A multicast validator is split into its single delegates so that an input is accepted
        // when any one of them returns true, not just the last one invoked.
        var validators = Linq.Cast<Remapping.Validator>(validator.GetInvocationList());
        
        if (OnInputRemappingBegin != null) OnInputRemappingBegin(output, currentIndex);
        
        // Inputs already held when remapping starts are recorded, so the key that opened the
        // rebinding menu is not bound straight away; an input counts only after it is released and
        // pressed again.
        var downInputs = new List<SwitchInput>();
        
        foreach (var source in sources.Values) {
            foreach (var input in source.InputList) {
                if (Mathf.Abs(GetRawInput(input)) > BinaryCutoff) {
                    downInputs.Add(input);
                }
            }
        }
        
        while (true) {
            // Abort inputs are checked before the sources each frame, so pressing Escape (the
            // default) ends remapping as a failure instead of being bound.
            foreach (var input in remappingAbortingInputs) {
                if (Mathf.Abs(GetRawInput(input)) > BinaryCutoff) {
                    EndRemapping(output, false);
                    yield break;
                }
            }
            
            foreach (var source in sources.Values) {			
                foreach (var input in source.InputList) {
                    float value = GetRawInput(input);
                    
                    // Releasing an input takes it off the held list, so the same key can be bound
                    // again after it is released.
                    if (Mathf.Abs(value) <= BinaryCutoff) {
                        downInputs.Remove(input);
                    } else if (!downInputs.Contains(input)) {
                        // Adapt raw input from 0...1 to -1...1 if to be used as a linear input
                        var newInput = input;
                        if (newInput.isLinear) {
                            // A linear input keeps the sign of the pressed direction: an axis
                            // pushed to -0.8 is stored with linearSign -1.
                            newInput.linearSign = (int)Mathf.Sign(value);
                        }
                        
                        if (Linq.Any(validators, v => v(newInput))) {
                            output.RemapInput(currentIndex, newInput);
                            
                            if (OnInputRemappingEnd != null) OnInputRemappingEnd(output, currentIndex);
                            
                            // Remap next input if no index was specified.
                            if (inputIndex < 0 && currentIndex < output.InputCount - 1) {
                                // The key just bound is marked as held so it does not also fill
                                // the next index in the same frame.
                                downInputs.Add(input);
                                currentIndex++;
                                if (OnInputRemappingBegin != null) OnInputRemappingBegin(output, currentIndex);
                            } else {
                                EndRemapping(output, true);
                                yield break;
                            }
                        }
                    }
                }
            }
            
            yield return null;
            // Checked after resuming, so an abort issued while this coroutine was suspended stops
            // it before it reads input again.
            if (id != remappingCoroutineId) yield break;
        }
    }
    
    /// <summary>
    /// Cleanup method of remapping coroutine.
    /// </summary>
    protected void EndRemapping(IOutput output, bool success) {
        // Only the output being remapped may end remapping; a call for another output has no
        // effect.
        if (remappingOutput != output) return;
        
        foreach (var _output in this) {
            // Every output is marked used until release, so the key pressed to finish or abort
            // remapping does not also trigger a game action on the next frames.
            _output.Use(OutputOptions.UseUntilRelease | OutputOptions.UseKeyDown);
        }
        
        // Cleared before the completion event, so handlers see IsRemapping as false and may start
        // a new remapping.
        remappingOutput = null;
        
        if (OnRemappingComplete != null) OnRemappingComplete(output, success);
    }
    
    #endregion

    #region Save & Load

    /// <summary>
    /// Store prefix for save & load
    /// </summary>
    public string SavePrefix {
        get {
            // With boardName "Main" and BoardVersion 0 the prefix is "Main:0:"; raising the
            // version makes older saved bindings go unread.
            return string.Format("{0}:{1}:", boardName, BoardVersion);
        }
    }
    
    /// <summary>Returns a key to use for storing an output.</summary>
    protected static string StoreOutputKey(string prefix, IOutput output) {
        // For example "Main:0:Output:" followed by the output id.
        return prefix + "Output:" + output.Id;
    }
    /// <summary>Returns a key to use for storing a group.</summary>
    protected static string StoreGroupKey(string prefix, OutputGroup group) {
        return prefix + "Group:" + group.Id;
    }
    
    /// <summary>Load edited inputs from a store.</summary>
    protected void LoadFromStore() {
        if (Store == null) {
            return;
        }
        
        var prefix = SavePrefix;
        // Entries are read per output first, then per category group, then per root group.
        Store.OnLoadBegin(this);
        string entryValue;
        foreach (OutputGroup rootGroup in groups.Values) {
            foreach (OutputGroup group in rootGroup) {
                foreach (var output in group) {
                    // A missing entry comes back as null and leaves the output on its defaults.
                    entryValue = Store.Load(this, StoreOutputKey(prefix, output));
                    if (entryValue != null) output.Load(entryValue);
                }
                
                entryValue = Store.Load(this, StoreGroupKey(prefix, group));
                if (entryValue != null) group.Load(entryValue);
            }
            entryValue = Store.Load(this, StoreGroupKey(prefix, rootGroup));
            if (entryValue != null) rootGroup.Load(entryValue);
        }
        
        Store.OnLoadComplete(this);
    }

    /// <summary>Store edited inputs with a store.</summary>
    protected void SaveToStore() {
        if (Store == null) {
            return;
        }

        var prefix = SavePrefix;
        Store.OnSaveBegin(this);
        foreach (OutputGroup rootGroup in groups.Values) {
            foreach (OutputGroup group in rootGroup) {
                foreach (var output in group) {
                    // Only modified outputs and groups are written; unchanged ones keep no entry.
                    if (output.IsUserModified) {
                        Store.Save(this, StoreOutputKey(prefix, output), output.Save());
                    }
                }
                
                if (group.IsUserModified) {
                    Store.Save(this, StoreGroupKey(prefix, group), group.Save());
                }
            }
            
            if (rootGroup.IsUserModified) {
                Store.Save(this, StoreGroupKey(prefix, rootGroup), rootGroup.Save());
            }
        }
        Store.OnSaveComplete(this);
    }

    #endregion

    #region Input update

    /// <summary>
    /// Real delta time measured between frames
    /// </summary>
    internal static float RealDeltaTime {
        get { return realDeltaTime; }
    }
    
    /// <summary>
    /// Real delta time between last frames
    /// </summary>
    protected static float realDeltaTime;
    
    /// <summary>
    /// Time at the last input update
    /// </summary>
    protected static float lastRealTime;
    
    /// <summary>
    /// Frame at the last input update
    /// </summary>
    protected static int lastFrameCount;

    /// <summary>
    /// Update the real delta time. Called from Update().
    /// </summary>
    protected static void UpdateRealDeltaTime() {
        if (lastFrameCount != Time.frameCount) {
            // Divided by the number of frames since the last update, so if two frames passed in
            // 0.05 seconds the value is 0.025; the guard on frameCount makes several boards
            // calling this in one frame update it only once.
            realDeltaTime = (Time.realtimeSinceStartup - lastRealTime) / (Time.frameCount - lastFrameCount);
            lastFrameCount = Time.frameCount;
            lastRealTime = Time.realtimeSinceStartup;
        }
    }
    
    /// <summary>
    /// Pauses input updates.
    /// 
    /// No new values will be generated while this is set to true.
    /// </summary>
    public bool IsPaused { get; set; }
    
    /// <summary>
    /// Retrieve values array for an output.
    /// </summary>
    protected void FeedOutput(IOutput output) {
        // values is reused for every output and every frame; index i matches the i-th input of the
        // output.
        int i = 0;
        foreach (var input in output.Inputs) {
            // Raw values are passed in without any cutoff; each output applies its own dead zone
            // or cutoff in Ingest.
            values[i++] = GetRawInput(input);
        }
        output.Ingest(values);
    }
    
    #endregion

    #region Hooks

    /// <summary>
    /// Make sure board is registered.
    /// </summary>
    protected void Awake() {
        // Only a board named "Main" becomes the static Board and is kept across scenes; a second
        // "Main" board destroys this component.
        if (boardName == "Main") {
            if (Board == null) {
                Board = this;
                transform.parent = Containers.Persistent.transform;
            } else {
                Destroy(this);
            }
        }
    }

    /// <summary>
    /// Register input sources.
    /// </summary>
    protected void OnEnable() {
        foreach (var type in DefaultSources) {
            // Each source type must have a public parameterless constructor, and each name may be
            // registered once, or RegisterSource throws.
            RegisterSource((IInputSource)Activator.CreateInstance(type));
        }
    }
    
    /// <summary>
    /// Start hook. Load changes.
    /// </summary>
    protected void Start() {
        // Loaded in Start, after Awake and OnEnable, so outputs added during Awake can receive
        // their saved bindings.
        LoadFromStore();
    }
    
    /// <summary>
    /// Cleanup hook. Save changes.
    /// </summary>
    protected void OnDestroy() {
        // Saved on destroy, which also covers application quit.
        SaveToStore();
    }
    
    /// <summary>
    /// Values array that is being fed to outputs in the current frame.
    /// </summary>
    protected float[] values = new float[3];
    
    /// <summary>
    /// Update hook.
    /// 
    /// Read input from sources and forward it to all outputs.
    /// </summary>
    protected void Update() {
        UpdateRealDeltaTime();
        
        // Outputs keep their last values and usage while paused or remapping, because Ingest is
        // not called.
        if (IsRemapping || IsPaused) return;
        
        foreach (OutputGroup rootGroup in groups.Values) {
            foreach (OutputGroup categoryGroup in rootGroup) {
                foreach (IOutput output in categoryGroup) {
                    FeedOutput(output);
                }
                // Groups are ingested after their children with null, since they hold no raw
                // values and only refresh their usage state.
                categoryGroup.Ingest(null);
            }
            rootGroup.Ingest(null);
        }
    }
    
    #endregion
}

/// <summary>
/// Contains delegate type defintions for remapping.
/// </summary>
public static class Remapping {
    
    /// <summary>
    /// Status notification function that gets triggered when remapping is started or ended
    /// for an input.
    /// </summary>
    /// <param name="output">The output that is being remapped.</param>
    /// <param name="index">The input index of the output that is currently remapped.</param>
    public delegate void StatusFunction(IOutput output, int index);
    
    /// <summary>
    /// Validator function to use when remapping outputs.
    /// </summary>
    /// <param name="input">The input that should be validated.</param>
    /// <returns>True if the input is valid for the output, false otherwise.</returns>
    public delegate bool Validator(SwitchInput input);

    /// <summary>
    /// Function to call on remapping complete
    /// </summary>
    public delegate void CompleteFunction(IOutput output, bool success);
    
    /// <summary>
    /// Static validator that allows any input.
    /// </summary>
    public static Validator AllowAll() {
        // Returns a new delegate each call; pass it where no restriction is wanted.
        return (input) => { return true; };
    }

    /// <summary>
    /// Excludes a set of inputs from another validator.
    /// </summary>
    /// <returns>A combined validator that does not allow the excluded inputs.</returns>
    public static Validator Exclude(Validator validator, params SwitchInput[] excludeKeys) {
        // An input is allowed only when the wrapped validator accepts it and it is not in the
        // excluded list.
        return (input) => { 
            return validator(input) && !Linq.Contains(excludeKeys, input); 
        };
    }
}

}
