// Stands in for SharedMemory.SharedArray<T> (SharedMemory package, not served here): an array of T
// in a named MemoryMappedFile that another process created, its elements one after another from
// the start of the mapping.
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace SharedMemory
{
    public class SharedArray<T> : IDisposable where T : struct
    {
        private readonly MemoryMappedFile _file;
        private readonly MemoryMappedViewAccessor _view;

        /// <summary>
        /// Opens the existing array; FileNotFoundException when no process has created it.
        /// </summary>
        public SharedArray(string name)
        {
            _file = MemoryMappedFile.OpenExisting(name, MemoryMappedFileRights.Read);
            _view = _file.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read);
        }

        public T this[int index]
        {
            get
            {
                _view.Read(index * Marshal.SizeOf(typeof(T)), out T value);
                return value;
            }
        }

        public void Dispose()
        {
            _view.Dispose();
            _file.Dispose();
        }
    }
}
