/*
 * Fixed-size circular queue that copies arrays in and out, with one slot more than the capacity so
 * equal read and write indices mean empty rather than full.
 */
using System;

public class RingBuffer<T> {
    protected T[] buffer;
    protected int writeIndex;
    protected int readIndex;

    public RingBuffer(int capacity) {
        buffer = new T[capacity + 1];
    }

    public int Capacity {
        get {
            return buffer.Length - 1;
        }
    }

    /// <summary>
    /// When writing has wrapped behind reading, the count crosses the end: 5 slots, read 3, write 1
    /// give 5 - 3 + 1 = 3.
    /// </summary>
    public int Used {
        get {
            if (readIndex <= writeIndex) {
                return writeIndex - readIndex;
            }
            return buffer.Length - readIndex + writeIndex;
        }
    }

    public int Free {
        get {
            return Capacity - Used;
        }
    }

    public void Write(T[] data) {
        Write(data, 0, data.Length);
    }
    /// <summary>
    /// An oversized write throws before copying; one crossing the end is split: 5 slots, write
    /// index 3, length 4 fill slots 3–4 then 0–1, leaving the write index at 2.
    /// </summary>
    public void Write(T[] data, int start, int length) {
        if (Used + length > Capacity) {
            throw new Exception("Ring buffer over capacity.");
        }
        if (writeIndex + length <= buffer.Length) {
            Array.Copy(data, start, buffer, writeIndex, length);
        } else {
            var err = writeIndex + length - buffer.Length;
            Array.Copy(data, start, buffer, writeIndex, length - err);
            Array.Copy(data, start + length - err, buffer, 0, err);
        }
        writeIndex = (writeIndex + length) % buffer.Length;
    }

    /// <summary>
    /// Copies at most data.Length items, wrapping like Write, and returns the count, 0 when empty.
    /// </summary>
    public int Read(T[] data) {
        var length = Math.Min(data.Length, Used);
        if (length == 0) {
            return 0;
        }
        if (readIndex + length <= buffer.Length) {
            Array.Copy(buffer, readIndex, data, 0, length);
        } else {
            var err = readIndex + length - buffer.Length;
            Array.Copy(buffer, readIndex, data, 0, length - err);
            Array.Copy(buffer, 0, data, length - err, err);
        }
        readIndex = (readIndex + length) % buffer.Length;
        return length;
    }
}
