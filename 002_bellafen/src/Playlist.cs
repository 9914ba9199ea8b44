using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements different stradegies for selecting a next item from a playlist.
/// 
/// The use of generics makes sure we don't accidentially call something different.
/// All playlist items have the have the IPlaylistItem interface, which allows using
/// a probability setting on any type of object.
/// 
/// Classes can become a source of playlist items simply by implementing an interface,
/// there doesn't need to be a common parent class.
/// </summary>
public abstract class Playlist<TItem> where TItem:IPlaylistItem
{
    /// <summary>
    /// Maximal number of attempts to select an item.
    /// 
    /// If all attempts failed, the last obtained item will be returned.
    /// </summary>
    public static int MaxSelectionAttempts = 50;
    
    /// <summary>
    /// List of items in the playlist.
    /// 
    /// If null, no items are available.
    /// </summary>
    public List<TItem> Items { get; protected set; }
    
    /// <summary>
    /// The currently selected item.
    /// </summary>
    public TItem Current { get; protected set; }

    /// <summary>
    /// Stradegy specific retreival of the next item from the list.
    /// </summary>
    protected abstract TItem Next();

    /// <summary>
    /// Items is stored by reference, so later edits to the list change what Next can pick; an empty
    /// list is not guarded and Next would throw.
    /// </summary>
    public Playlist(List<TItem> items)
    {
        Items = items;
    }
    
    /// <summary>
    /// Fetch the next item from the list.
    /// </summary>
    /// <remarks>
    /// If an item has a probability of 0, it is skipped completly. If the probability
    /// is smaller than 1, it is only selected if a random roll passes.
    /// 
    /// It will only run MaxSelectionAttempts attempts to select an item. If no item could
    /// be selected within that time, the last fetched item will be returned. To disable
    /// attempting when skipping items, set MaxSelectionAttempts to 1.
    /// </remarks>
    public bool Advance()
    {
        // A null list means no items, so Current stays unset and callers get false.
        if(Items == null) {
            return false;
        }
        
        // Skip fancy stuff if there's only one item
        if(Items.Count == 1) {
            // With one item the probability roll is skipped, so even a disabled item or one with
            // probability 0 is selected.
            Current = Items[0];
            return true;
        }
        
        // Run until we hit a maximum number of attempts
        for(int i = 0; i < MaxSelectionAttempts; i++) {
            // Get next item
            Current = Next();
            
            // Check for probability
            // This simple algorithm doesn't guarantee to yield all items from the set
            if(Current.Probability == 0f || (Current.Probability < 1f && UnityEngine.Random.value > Current.Probability)) {
                // A rejected item still stays in Current, so when every attempt fails the last
                // rejected item is what the final return reports.
                continue;
            }
        
            // Probability test passed, return the item
            return Current != null;
        }
        
        // Nothing was selected, return last one
        return Current != null;
    }
    
    // ------------------------------------------------------------ //
    
    /// <summary>
    /// Fetch the next item sequentially.
    /// </summary>
    public class Sequential : Playlist<TItem>
    {
        /// <summary>
        /// Starts at 0 and wraps lazily in Next, so a list that shrank between calls restarts from
        /// the first item instead of indexing past the end.
        /// </summary>
        protected int nextIndex;
        
        public Sequential(List<TItem> items)
        : base(items)
        { }
        
        protected override TItem Next()
        {
            if(nextIndex >= Items.Count) {
                nextIndex = 0;
            }
            
            return Items[nextIndex++];
        }
    }
    
    /// <summary>
    /// Choose one item by random.
    /// </summary>
    public class Random : Playlist<TItem>
    {
        public Random(List<TItem> items)
        : base(items)
        { }
        
        protected override TItem Next()
        {
            // The integer overload of Random.Range excludes the upper bound, so every index from 0
            // to Count - 1 can be picked.
            return Items[UnityEngine.Random.Range(0, Items.Count)];
        }
    }
    
    /// <summary>
    /// Choose an item by random but don't repeat the last one.
    /// </summary>
    public class PartialRandom : Playlist<TItem>
    {
        /// <summary>
        /// The last item in the list.
        /// </summary>
        protected TItem lastItem;
        
        public PartialRandom(List<TItem> items)
        : base(items)
        { }
        
        protected override TItem Next()
        {
            TItem current = default(TItem);
            // Gives up after MaxSelectionAttempts draws, so a list whose every entry equals
            // lastItem (for example duplicates of one item) repeats it instead of looping forever.
            int attempts = 0;
            do {
                current = Items[UnityEngine.Random.Range(0, Items.Count)];
            } while(EqualityComparer<TItem>.Default.Equals(current, lastItem) && ++attempts < MaxSelectionAttempts);
            
            // Remembered across calls, so the no-repeat rule also holds between separate Advance
            // calls on a shared playlist.
            lastItem = current;
            return current;
        }
    }
    
    /// <summary>
    /// Always returns the first item.
    /// </summary>
    public class FirstOnly : Playlist<TItem>
    {
        public FirstOnly(List<TItem> items)
        : base(items)
        { }
        
        protected override TItem Next()
        {
            return Items[0];
        }
    }
}
