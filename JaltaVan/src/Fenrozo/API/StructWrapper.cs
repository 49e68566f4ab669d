using System;
using System.Runtime.InteropServices;

namespace Fenrozo.API
{
    /// <summary>
    /// Owns unmanaged memory only when it allocated that memory itself; a wrapped external pointer
    /// is never freed here.
    /// </summary>
    public sealed class StructWrapper<T> : IDisposable
    {
        /// <summary>
        /// pointer to the structure
        /// </summary>
        IntPtr _pointer;

        /// <summary>
        /// size of structure
        /// </summary>
        public int Size = Marshal.SizeOf(typeof(T));

        /// <summary>
        /// Flag if a new pointer has been created or if it's the existing one
        /// </summary>
        bool _createdNew;

        /// <summary>
        /// the structure pointer
        /// </summary>
        public IntPtr Pointer
        {
            get { return _pointer; }
        }

        /// <summary>
        /// default constructor - creates a new pointer
        /// </summary>
        public StructWrapper()
        {
            // The block is not zeroed, so read from it only after native code has filled it.
            _pointer = Marshal.AllocHGlobal(Size);
            _createdNew = true;
        }

        /// <summary>
        /// copy constructor, byte wise copy given value into pointer
        /// </summary>
        /// <param name="value">the struct to wrap</param>
        public StructWrapper(T value)
        {
            _pointer = Marshal.AllocHGlobal(Size);
            // false because the block is fresh and holds no old structure whose references need
            // releasing.
            Marshal.StructureToPtr(value, _pointer, false);

            _createdNew = true;
        }

        /// <summary>
        /// uses pointer for this object
        /// </summary>
        /// <param name="pointer">structure pointer</param>
        public StructWrapper(IntPtr pointer)
        {
            // _createdNew stays false, so Dispose leaves this memory to its owner.
            _pointer = pointer;
        }


        //destructor
        ~StructWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // The pointer is set to zero after freeing, so a second Dispose or the finalizer does
            // not free it again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //private helper method for destructor
        private void Dispose(bool disposing)
        {
            if (_createdNew && _pointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_pointer);
                _pointer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// translates the pointer to manager struct and returns it
        /// </summary>
        /// <returns>the structure we are referencing</returns>
        public T ToManagerStruct()
        {
            // Returns a managed copy; later writes to the unmanaged block do not show in it.
            return (T)Marshal.PtrToStructure(_pointer, typeof(T));
        }

        /// <summary>
        /// Returns the bytes of the structure we are referencing
        /// </summary>
        /// <returns>byte representation of the structure</returns>
        public byte[] GetBytes()
        {
            byte[] arr = new byte[Size];
            // Copies exactly Size bytes; if the pointer was wrapped, its block must be at least
            // that large.
            Marshal.Copy(_pointer, arr, 0, arr.Length);
            return arr;
        }

    }
}
