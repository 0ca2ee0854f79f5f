/* CppLibrary.cs
 * Stand-in for the C++ standard library's helpers that Module1 calls: tree iterator steps, the map-to-
 * vector copy, vector storage, the library's errors, string compare and copy, and the file stream's
 * pointer setup. Written in Module1's offset style from the layouts in ../shared/native-layouts.md.
 */

#region Using Directives
using System;
#endregion

internal partial class Module1
{
    /// <summary>The conversion state a file stream starts from.</summary>
    internal const int DefaultStreamMode = 0;

    /// <summary>
    /// Moves an iterator (+0 container, +4 node) to the next node in key order. isNil is the offset of
    /// the node's isnil byte; links are left +0, parent +4, right +8.
    /// </summary>
    static unsafe void StepTreeIterator(IntPtr iterator, int isNil)
    {
      int node = *(int*)(iterator + 4);
      if (*(int*)(iterator + 0) == 0 || *(sbyte*)(node + isNil) != 0)
      {
        _invalid_parameter_noinfo();
      }
      int right = *(int*)(node + 8);
      if (*(sbyte*)(right + isNil) == 0)
      {
        node = right;
        while (*(sbyte*)(*(int*)(node + 0) + isNil) == 0)
        {
          node = *(int*)(node + 0);
        }
      }
      else
      {
        int parent = *(int*)(node + 4);
        while (*(sbyte*)(parent + isNil) == 0 && node == *(int*)(parent + 8))
        {
          node = parent;
          parent = *(int*)(node + 4);
        }
        node = parent;
      }
      *(int*)(iterator + 4) = node;
    }
    internal static unsafe void StepSortedMapIterator(std.SortedMapTree.const_iterator* iterator)
    {
      StepTreeIterator((IntPtr)iterator, 21);
    }
    internal static unsafe void StepSetTreeIterator(std.SetTree.const_iterator* iterator)
    {
      StepTreeIterator((IntPtr)iterator, 41);
    }
    /// <summary>
    /// Copies the map's values in key order into 8-byte entries: the key byte at +0, the int at +4.
    /// </summary>
    internal static unsafe std.ElementIb* CopyMapValuesToElements(std.SortedMapTree.iterator _First, std.SortedMapTree.iterator _Last, std.ElementIb* _Ptr, std.AllocatorJh* allocator)
    {
      std.SortedMapTree.const_iterator* position = (std.SortedMapTree.const_iterator*)&_First;
      int last = *(int*)(((IntPtr)(&_Last)) + 4);
      while (*(int*)(((IntPtr)position) + 4) != last)
      {
        int node = *(int*)(((IntPtr)position) + 4);
        *(byte*)_Ptr = *(byte*)(node + 12);
        *(int*)(((IntPtr)_Ptr) + 4) = *(int*)(node + 16);
        _Ptr = (std.ElementIb*)(((IntPtr)_Ptr) + 8);
        StepSortedMapIterator(position);
      }
      return _Ptr;
    }
    internal static unsafe std.VectorElement* AllocateVectorElements(std.AllocatorGf* allocator, uint count)
    {
      if (count > uint.MaxValue / 32U)
      {
        throw new OutOfMemoryException();
      }
      return (std.VectorElement*)@new(count * 32U);
    }
    internal static void ThrowVectorTooLong()
    {
      throw new InvalidOperationException("vector too long");
    }
    internal static void ThrowInvalidStringPosition()
    {
      throw new ArgumentOutOfRangeException(null, "invalid string position");
    }
    internal static unsafe int CompareChars(sbyte* _First1, sbyte* _First2, uint _Count)
    {
      for (uint i = 0U; i < _Count; i++)
      {
        int difference = ((byte)_First1[i]) - ((byte)_First2[i]);
        if (difference != 0)
        {
          return difference;
        }
      }
      return 0;
    }
    /// <summary>
    /// Builds the record at dest from min(_Count, size - _Off) characters of _Right starting at _Off.
    /// Up to 15 characters stay inline at +4; more go to a heap block one byte longer than the capacity.
    /// </summary>
    internal static unsafe std.StringRecord* ConstructStringRecord(std.StringRecord* dest, std.StringRecord* _Right, uint _Off, uint _Count)
    {
      uint size = (uint)*(int*)(((IntPtr)_Right) + 20);
      if (size < _Off)
      {
        ThrowInvalidStringPosition();
      }
      uint count = Math.Min(_Count, size - _Off);
      sbyte* source;
      if (16U <= (uint)*(int*)(((IntPtr)_Right) + 24))
      {
        source = (sbyte*)(*(int*)(((IntPtr)_Right) + 4));
      }
      else
      {
        source = (sbyte*)(((IntPtr)_Right) + 4);
      }
      sbyte* data;
      uint capacity = 15U;
      if (count > 15U)
      {
        capacity = count;
        data = (sbyte*)@new(capacity + 1U);
        *(int*)(((IntPtr)dest) + 4) = (int)data;
      }
      else
      {
        data = (sbyte*)(((IntPtr)dest) + 4);
      }
      Buffer.MemoryCopy(source + (int)_Off, data, count, count);
      data[count] = 0;
      *(int*)(((IntPtr)dest) + 20) = (int)count;
      *(int*)(((IntPtr)dest) + 24) = (int)capacity;
      return dest;
    }
    /// <summary>
    /// Points the six buffer-pointer fields (+16, +20, +32, +36, +48, +52) at the stream's own fields
    /// +8, +12, +24, +28, +40, +44 and zeroes those.
    /// </summary>
    internal static unsafe void InitializeStreamBuffers(std.StreamBase* stream)
    {
      for (int field = 8; field <= 40; field += 16)
      {
        *(int*)(((IntPtr)stream) + field) = 0;
        *(int*)(((IntPtr)stream) + field + 4) = 0;
        *(int*)(((IntPtr)stream) + field + 8) = (int)(((IntPtr)stream) + field);
        *(int*)(((IntPtr)stream) + field + 12) = (int)(((IntPtr)stream) + field + 4);
      }
    }
    /// <summary>
    /// Ends pending output before a close: nothing to do without a converter (+60) or when nothing was
    /// written (+65); otherwise the attached file (+76) is flushed.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EndFileStreamWrite(std.FileStream* stream)
    {
      if (*(int*)(((IntPtr)stream) + 60) == 0 || *(sbyte*)(((IntPtr)stream) + 65) == 0)
      {
        return true;
      }
      return fflush((_iobuf*)(*(int*)(((IntPtr)stream) + 76))) == 0;
    }
}
