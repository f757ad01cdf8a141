// Stand-in for Il2CppInterop, which wraps the game's native objects for .NET: here every object is
// a plain .NET one, with a pointer of its own, and the game's list is .NET's.
using System;
using System.Threading;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        private static long _lastPointer;

        public IntPtr Pointer { get; private set; } = NextPointer();

        public T? TryCast<T>() where T : Il2CppObjectBase => this as T;

        /// <summary>A copy of the object's fields, as a new object with a pointer of its own.</summary>
        internal Il2CppObjectBase Copy()
        {
            var copy = (Il2CppObjectBase)MemberwiseClone();
            copy.Pointer = NextPointer();
            return copy;
        }

        private static IntPtr NextPointer() => new(Interlocked.Increment(ref _lastPointer));
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T>
    {
    }
}
