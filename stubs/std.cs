/* std.cs
 * Stand-in for the C++ standard library's types that Module1 names: layout shells only. Module1 reads
 * and writes them by byte offset (see ../shared/native-layouts.md); a size is given where a value is
 * passed or stepped.
 */

using System.Runtime.InteropServices;

namespace std
{
    internal struct AllocatorGf { }
    internal struct AllocatorJb { }
    internal struct AllocatorJd { }
    internal struct AllocatorJf { }
    internal struct AllocatorJh { }
    internal struct AllocatorJl { }
    internal struct AllocatorJm { }
    internal struct AllocatorLe { }
    internal struct AllocatorLn { }
    internal struct AllocatorLo { }
    internal struct ByteAllocator { }
    internal struct ByteComparer { }
    internal struct ByteSlot { }
    internal struct FixedVector { }
    internal struct MeasureHolder { }
    internal struct PairResult { }
    internal struct PointerBlockGg { }
    internal struct PointerBlockIz { }
    internal struct PointerBlockJa { }
    internal struct PointerBlockJc { }
    internal struct PointerBlockJe { }
    internal struct PointerBlockJg { }
    internal struct PointerBlockJi { }
    internal struct PointerBlockLh { }
    internal struct PointerBlockLi { }
    internal struct PointerBlockLm { }
    internal struct RangeAllocator { }
    internal struct StreamBase { }
    internal struct StringKy { }
    internal struct StringKz { }
    internal struct StringRecordAllocator { }
    internal struct StringRecordComparer { }
    internal struct UintAllocator { }
    internal struct ValueSlot { }

    /// <summary>A byte at offset 0 and an int key at offset 4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ElementIb { }

    /// <summary>Four doubles.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct VectorElement { }

    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct StringRecord { }

    internal struct FileStream
    {
        internal enum _Initfl { _Newfl, _Openfl, _Closefl }
    }

    internal struct SortedMapTree
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct const_iterator { }

        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct iterator { }
    }

    internal struct SetTree
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct const_iterator { }
    }

    internal struct MapKv
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct const_iterator { }
    }

    internal struct MapKc
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct const_iterator { }
    }

    internal struct RedBlackTreeA
    {
        internal struct _Node { }
    }

    internal struct RedBlackTreeB
    {
        internal struct _Node { }
    }

    internal struct TreeLj
    {
        internal struct _Node { }
    }

    internal struct TreeLl
    {
        internal struct _Node { }
    }
}
