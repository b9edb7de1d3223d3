/*
 * Pins a managed object in place with a pinned GCHandle so its address can be passed to native
 * code, either as an IntPtr or as a raw pointer, directly or through implicit conversions. The
 * constructor allocates the handle, and Dispose frees it once, whether it is called directly or by
 * the finalizer. After that, IsDisposed is true and both pointer forms yield zero.
 */
using System;
using System.Runtime.InteropServices;

namespace SyneDor.Engine
{
    public class MemoryPin : IDisposable
    {
        /// <summary>
        /// The pinned handle, valid from construction until Dispose frees it.
        /// </summary>
        internal GCHandle GC;

        /// <summary>
        /// Gets the pointer to the pinned data, or IntPtr.Zero if this instance
        /// has been disposed.
        /// </summary>
        /// <value>The pointer to the pinned data.</value>
        public IntPtr ManagedPointer
        {
            get
            {
                if (!IsDisposed)
                    return GC.AddrOfPinnedObject();
                // After disposal the handle is freed, so zero is returned instead of reading its
                // address.
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets the address of this pin's data in unsafe code, or a NULL pointer
        /// if this instance has been disposed.
        /// </summary>
        /// <value>A pointer to the pinned data, or a NULL pointer if this instance was disposed.</value>
        public unsafe void* UnsafePointer
        {
            get
            {
                // Because this goes through ManagedPointer, a disposed pin yields a null pointer.
                return ManagedPointer.ToPointer();
            }
        }

        /// <summary>
        /// Allocates GCHandle to pin until this instance is disposed or collected.
        /// </summary>
        /// <param name="obj">Object to pin</param>
        public MemoryPin(object obj)
        {
            // GCHandle.Alloc with Pinned throws ArgumentException for objects holding
            // non-blittable data.
            GC = GCHandle.Alloc(obj, GCHandleType.Pinned);
        }

        /// <summary>
        /// Implicit cast operator for automatic obtaining of ManagedPointer.
        /// </summary>
        /// <param name="p">Pinning object whose address to get</param>
        /// <returns>Pointer to the object this MemoryPin pins</returns>
        public static implicit operator IntPtr(MemoryPin p)
        {
            return p.ManagedPointer;
        }

        /// <summary>
        /// Implicit cast operator for automatic obtaining of UnsafePointer
        /// </summary>
        /// <param name="p">Pinning object whose address to get</param>
        /// <returns>Pointer to the object this MemoryPin pins</returns>
        public static unsafe implicit operator void* (MemoryPin p)
        {
            return p.UnsafePointer;
        }

        ~MemoryPin()
        {
            // The IsDisposed check inside Dispose keeps the handle from being freed twice.
            Dispose();
        }

        /// <summary>
        /// Gets whether this instance has been disposed.
        /// When a pin is disposed, its ManagedPointer/UnsafePointer properties
        /// no longer returns pointer to the pinned data.
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }

        /// <summary>
        /// Stops pinning the data - calls GCHandle.Free()
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                // The flag is set before freeing, so later calls and pointer reads see the
                // disposed state.
                IsDisposed = true;
                GC.Free();
            }
        }
    }
}
