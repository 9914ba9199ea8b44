using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool implementation for sound sources.
/// 
/// You should instantiate this component in your scene.
/// </summary>
public class SoundPool : MonoBehaviour
{
    /// <summary>
    /// Default template to use when instantiating sound (optional).
    /// 
    /// If no default template is set, a new <see cref="SoundSourceBasic"/> will be created
    /// on the fly when a new instance is requested.
    /// </summary>
    public SoundSourceBase defaultTemplate;

    /// <summary>
    /// Pool of sound sources for each template.
    /// </summary>
    protected Dictionary<ISoundSource, Queue<ISoundSource>> pool
        = new Dictionary<ISoundSource, Queue<ISoundSource>>();

    /// <summary>
    /// Sound sources waiting to be returned.
    /// 
    /// These are moved into the pool in the <see cref="Update"/> method.
    /// </summary>
    /// 
    /// <value>
    /// Sound sources pending return mapped to the template that created them.
    /// </value>
    protected Dictionary<ISoundSource, ISoundSource> pendingReturn
        = new Dictionary<ISoundSource, ISoundSource>();

    /// <summary>
    /// Gets a new instance of the given <paramref name="template"/>.
    /// </summary>
    /// 
    /// <param name="template">
    /// Template sound source to create instance of.
    /// 
    /// If null, the default template will be instantiated.
    /// </param>
    public ISoundSource Get(ISoundSource template)
    {
        ISoundSource instance = null;

        // Building the default lazily means the first call without a template also fixes
        // defaultTemplate for every later call.
        if (template == null && defaultTemplate == null) {
            // Create a default template on the fly when needed
            var templateHolder = new GameObject("Default Template");
            templateHolder.transform.parent = transform;
            var templateAudio = templateHolder.AddComponent<AudioSource>();
            // The template itself must not sound when it is created.
            templateAudio.playOnAwake = false;

            template = defaultTemplate = templateHolder.AddComponent<SoundSourceBasic>();
        } else if (template == null) {
            template = defaultTemplate;
        }

        // Null entries can sit in the queue when pooled objects were destroyed; skip them, and if
        // only nulls remain fall through to a fresh instance.
        if (pool.ContainsKey(template) && pool[template].Count > 0) {
            do {
                instance = pool[template].Dequeue();
            } while (pool[template].Count > 0 && instance == null);
        }

        if (instance == null) {
            instance = template.Instantiate();
        }

        // Clears any parenting to the pool so the caller decides where the instance lives.
        instance.SetPosition(null);
        instance.SetActive(true);

        return instance;
    }

    /// <summary>
    /// Return an instance of a source to the pool.
    /// 
    /// The return is deferred to the next <see cref="Update"/> so that
    /// the instance is not handed out again during the current frame.
    /// 
    /// To get the <paramref name="template"/>, you can use <see cref="ISoundSource.Source"/>.
    /// </summary>
    /// 
    /// <param name="template">
    /// Template sound source to return instance of.
    /// </param>
    /// 
    /// <param name="source">
    /// Instance to return to the given template's pool.
    /// </param>
    public void Return(ISoundSource template, ISoundSource source)
    {
        // The pool itself may already be destroyed during scene teardown, in which case returns
        // are ignored.
        if (this == null || source == null) {
            return;
        }

        if (template == null) {
            template = defaultTemplate;
        }

        // Keyed by instance, so returning the same source twice in one frame queues it only once.
        pendingReturn[source] = template;
    }

    /// <summary>
    /// Unity's Update handler.
    /// 
    /// We use this to perform delayed pool returns.
    /// </summary>
    protected void Update()
    {
        if (pendingReturn.Count > 0) {
            foreach (var item in pendingReturn) {
                // Sources whose host is gone or disabled are dropped rather than pooled; they are
                // still removed by the Clear below.
                if (item.Key.Host == null || !item.Key.Host.enabled) {
                    continue;
                }

                var source = item.Key;
                var target = item.Value;

                // Parking under the pool keeps idle instances alive and out of the scene hierarchy
                // of their last user.
                source.SetActive(false);
                source.SetPosition(transform);

                if (!pool.ContainsKey(target)) {
                    pool[target] = new Queue<ISoundSource>();
                }

                pool[target].Enqueue(source);
            }

            // Clearing after the loop, not inside it, avoids modifying the dictionary while
            // enumerating.
            pendingReturn.Clear();
        }
    }
}
