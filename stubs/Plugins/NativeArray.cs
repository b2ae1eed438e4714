// Stand-in for Unity's Unity.Collections (engine; not rebuilt here): NativeArray<T>, a buffer that
// jobs can share. Copies of the struct share the buffer; Dispose releases it for this copy, after
// which IsCreated is false and reading it throws, as in Unity. A Temp buffer may not go to a job.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
        TempJob = 3
    }

    /// <summary>What scheduling a job reads of the buffers it holds.</summary>
    internal interface INativeContainer
    {
        Allocator Allocator { get; }
    }

    public struct NativeArray<T> : IDisposable, INativeContainer where T : struct
    {
        private T[] buffer;
        private Allocator allocator;

        public NativeArray(int length, Allocator allocator)
        {
            buffer = new T[length];
            this.allocator = allocator;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            buffer = (T[])array.Clone();
            this.allocator = allocator;
        }

        public bool IsCreated
        {
            get { return buffer != null; }
        }

        Allocator INativeContainer.Allocator
        {
            get { return allocator; }
        }

        public int Length
        {
            get { return Buffer.Length; }
        }

        private T[] Buffer
        {
            get
            {
                if (buffer == null)
                {
                    throw new ObjectDisposedException("The NativeArray has been deallocated or was never allocated.");
                }
                return buffer;
            }
        }

        /// <summary>Copies all of array in; the lengths must match.</summary>
        public void CopyFrom(T[] array)
        {
            if (array.Length != Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            Array.Copy(array, Buffer, array.Length);
        }

        public T[] ToArray()
        {
            return (T[])Buffer.Clone();
        }

        public void Dispose()
        {
            if (buffer == null)
            {
                throw new InvalidOperationException("The NativeArray can not be Disposed because it was not allocated.");
            }
            buffer = null;
        }
    }
}
