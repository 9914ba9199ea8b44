using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A 1D spatial index using simple linear buckets
/// (because quadtree are silly in 1D, when they're just binary searches).
/// </summary>
public class LinearBucketIndex<TObj> where TObj : ILinearIndexObject {
    /// <summary>
    /// A generic wrapper encapsulating an object with information
    /// about the buckets it belongs to.
    /// </summary>
    private class BucketObject {
        /// <summary>
        /// The encapsulated object.
        /// </summary>
        public TObj target;
        /// <summary>
        /// The position of this object in the last update.
        /// </summary>
        public float lastPosition;
        /// <summary>
        /// The index of the lowest-order bucket this object belongs to.
        /// </summary>
        public int startBucket;
        /// <summary>
        /// The index of the highest-order bucket this object belongs to.
        /// </summary>
        public int endBucket;
    }

    /// <summary>
    /// Positions are divided by this to pick a bucket, so it must be non-zero; with 25, position 60
    /// falls in bucket 2.
    /// </summary>
    private float bucketWidth;

    private Dictionary<TObj, BucketObject> objects = new Dictionary<TObj, BucketObject>();
    /// <summary>
    /// Bucket lists are created on demand and never removed when emptied, so only occupied or
    /// once-occupied indices appear here.
    /// </summary>
    private Dictionary<int, List<BucketObject>> buckets = new Dictionary<int, List<BucketObject>>();

    /// <summary>
    /// Creates a new index.
    /// </summary>
    /// <param name="bucketWidth">
    /// The width of a bucket. In general, the expected extent of most of the
    /// objects in the index should average a little over one bucket width.
    /// All objects smaller than two bucket widths will only ever belong to
    /// at most two buckets, making insert, removal and update O(1),
    /// and queries O(dW + percent of pool in range), where d is the size of the query
    /// range.
    /// </param>
    public LinearBucketIndex(float bucketWidth = 25.0f) {
        this.bucketWidth = bucketWidth;
    }

    /// <summary>
    /// Adds an object to the index.
    /// </summary>
    /// <param name="obj">The object to insert.</param>
    public void Add(TObj obj) {
        var bucketObj = new BucketObject()
        {
            target = obj,
            lastPosition = obj.Position
        };

        // Adding an object already present replaces its dictionary entry but leaves the old
        // wrapper in its buckets, so Query can then yield it twice.
        objects[obj] = bucketObj;
        AddToBuckets(bucketObj);
    }

    /// <summary>
    /// Removes an object from the index.
    /// </summary>
    /// <param name="obj">The object to remove.</param>
    public void Remove(TObj obj) {
        if (!objects.ContainsKey(obj)) {
            return;
        }

        var bucketObj = objects[obj];
        objects.Remove(obj);
        RemoveFromBuckets(bucketObj);
    }

    /// <summary>
    /// Updates the contents of the buckets, by changing
    /// the bucket membership of objects that moved.
    /// </summary>
    public void Update() {
        // Bucket lists are changed during this loop but the objects dictionary is not, so the
        // enumeration stays valid.
        foreach (var o in objects) {
            var oldPosition = o.Value.lastPosition;
            o.Value.lastPosition = o.Value.target.Position;
            // Exact float comparison: any change in position, however small, recomputes bucket
            // membership.
            if (oldPosition == o.Value.lastPosition) {
                continue;
            }

            UpdateBuckets(o.Value);
        }
    }

    /// <summary>
    /// Enumerates the objects contained in the given space range.
    /// </summary>
    /// <param name="min">The space range start.</param>
    /// <param name="max">The space range end.</param>
    public IEnumerable<TObj> Query(float min, float max) {
        // Query may return an object more than once when it spans several buckets in the range,
        // and may include objects lying only partly inside it.
        var start = GetBucket(min);
        var end = GetBucket(max);

        for (var i = start; i <= end; i++) {
            List<BucketObject> bucket;
            if (!buckets.TryGetValue(i, out bucket)) {
                continue;
            }

            foreach (var obj in bucket) {
                yield return obj.target;
            }
        }
    }

    /// <summary>
    /// Enumerates all objects in the index.
    /// This basically iterates over the objects dictionary and nothing else.
    /// </summary>
    public IEnumerable<TObj> QueryAll() {
        foreach (var o in objects.Keys) {
            yield return o;
        }
    }

    private int GetBucket(float position) {
        // The cast truncates toward zero, so -10 and 10 both map to bucket 0 with width 25; bucket
        // 0 is twice as wide as the others.
        return (int) (position / bucketWidth);
    }

    private void AddToBuckets(BucketObject obj) {
        var extent = obj.target.Extent;
        // An object covers position plus or minus Extent; at 60 with extent 20 and width 25 that
        // is 40..80, buckets 1 to 3.
        var start = GetBucket(obj.lastPosition - extent);
        var end = GetBucket(obj.lastPosition + extent);
        AddToBuckets(obj, start, end);
    }
    /// <summary>
    /// The stored range must match the lists the object was added to, because RemoveFromBuckets
    /// walks exactly that range.
    /// </summary>
    private void AddToBuckets(BucketObject obj, int start, int end) {
        obj.startBucket = start;
        obj.endBucket = end;
        for (var i = start; i <= end; i++) {
            if (!buckets.ContainsKey(i)) {
                buckets[i] = new List<BucketObject>();
            }
            buckets[i].Add(obj);
        }
    }
    private void RemoveFromBuckets(BucketObject obj) {
        for (var i = obj.startBucket; i <= obj.endBucket; i++) {
            if (!buckets.ContainsKey(i)) {
                continue;
            }
            buckets[i].Remove(obj);
        }
    }

    /// <summary>
    /// Extent is read again here, so a change in extent alone is only picked up when the position
    /// also moves.
    /// </summary>
    private void UpdateBuckets(BucketObject obj) {
        var extent = obj.target.Extent;
        var start = GetBucket(obj.lastPosition - extent);
        var end = GetBucket(obj.lastPosition + extent);
        // Moving within the same buckets leaves the lists untouched, keeping most updates cheap.
        if (start == obj.startBucket && end == obj.endBucket) {
            return;
        }
        RemoveFromBuckets(obj);
        AddToBuckets(obj, start, end);
    }
}
