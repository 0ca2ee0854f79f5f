/* Module1.cs */

#region Using Directives
using System;
using System.Windows.Forms;
using orvis;
#endregion

internal partial class Module1
{
    /// <summary>
    /// Each const_iterator holds its container at offset 0 and its node at offset 4. Both iterators
    /// must name the same non-null container, or _invalid_parameter_noinfo is called before the
    /// node pointers are compared. The result is true when the two iterators refer to different
    /// nodes.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorsDiffer(std.SortedMapTree.const_iterator* iterator, std.SortedMapTree.const_iterator* _Right)
    {
      int container = *(int*)(((IntPtr)iterator) + 0);
      if (container == 0 || container != *(int*)(((IntPtr)_Right) + 0))
      {
        _invalid_parameter_noinfo();
      }
      return *(int*)(((IntPtr)iterator) + 4) != *(int*)(((IntPtr)_Right) + 4);
    }
    /// <summary>
    /// Releases only the buffer whose address is stored in the block's first 4-byte field. The
    /// block itself is not freed, and the field keeps its old value.
    /// </summary>
    internal static unsafe void FreePointerBlockIz(std.PointerBlockIz* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    /// <summary>
    /// Same pattern as FreePointerBlockIz: the buffer addressed by the first field is released.
    /// </summary>
    internal static unsafe void FreePointerBlockJa(std.PointerBlockJa* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    internal static unsafe void FreePointerBlockJc(std.PointerBlockJc* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    internal static unsafe void FreePointerBlockGg(std.PointerBlockGg* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    internal static unsafe void FreePointerBlockJe(std.PointerBlockJe* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    internal static unsafe void FreePointerBlockJg(std.PointerBlockJg* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    internal static unsafe void FreePointerBlockJi(std.PointerBlockJi* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    /// <summary>
    /// RedBlackTreeA nodes keep the left link at 0, parent at 4, right at 8, value at 16, colour
    /// byte at 40 and this flag byte at 41. FreeSetTreeNodes stops at any node whose flag is
    /// nonzero, so a nonzero flag marks the head node, not a real element.
    /// </summary>
    internal static unsafe sbyte* GetNodeIsNilFlagPointer(std.RedBlackTreeA._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 41);
    }
    internal static unsafe Byte* GetNodeValuePointer(std.RedBlackTreeA._Node* _Pnode)
    {
      return (byte*)(((IntPtr)_Pnode) + 16);
    }
    /// <summary>
    /// The left link sits at offset 0, so the node address itself is the address of that link.
    /// </summary>
    internal static unsafe std.RedBlackTreeA._Node** GetNodeLeftLink(std.RedBlackTreeA._Node* _Pnode)
    {
      return (std.RedBlackTreeA._Node**)(_Pnode);
    }
    internal static unsafe std.RedBlackTreeA._Node** GetNodeRightLink(std.RedBlackTreeA._Node* _Pnode)
    {
      return (std.RedBlackTreeA._Node**)(((IntPtr)_Pnode) + 8);
    }
    /// <summary>
    /// The tree keeps its head node's address at offset 24. The head's parent slot (offset 4) holds
    /// the root, which is why 4 is added to the loaded head address.
    /// </summary>
    internal static unsafe std.RedBlackTreeA._Node** GetSetTreeRootLink(std.SetTree* tree)
    {
      return (std.RedBlackTreeA._Node**)(*(int*)(((IntPtr)tree) + 24) + 4);
    }
    internal static unsafe Byte* GetValueSlotBytes(std.ValueSlot* _Val)
    {
      return (byte*)(_Val);
    }
    /// <summary>
    /// The comparer argument is not read. Bytes compare as unsigned, so 200 &lt; 10 is false.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsByteLessThan(std.ByteComparer* comparer, Byte* _Left, Byte* _Right)
    {
      return *_Left < *_Right;
    }
    /// <summary>
    /// RedBlackTreeB nodes are smaller: left at 0, parent at 4, right at 8, value at 12, colour at
    /// 20 and the head flag at 21.
    /// </summary>
    internal static unsafe sbyte* GetNodeIsNilFlagPointerB(std.RedBlackTreeB._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 21);
    }
    internal static unsafe Byte* GetNodeValuePointerB(std.RedBlackTreeB._Node* _Pnode)
    {
      return (byte*)(((IntPtr)_Pnode) + 12);
    }
    internal static unsafe std.RedBlackTreeB._Node** GetNodeLeftLinkB(std.RedBlackTreeB._Node* _Pnode)
    {
      return (std.RedBlackTreeB._Node**)(_Pnode);
    }
    internal static unsafe std.RedBlackTreeB._Node** GetNodeRightLinkB(std.RedBlackTreeB._Node* _Pnode)
    {
      return (std.RedBlackTreeB._Node**)(((IntPtr)_Pnode) + 8);
    }
    internal static unsafe std.RedBlackTreeB._Node** GetSortedMapRootLink(std.SortedMapTree* tree)
    {
      return (std.RedBlackTreeB._Node**)(*(int*)(((IntPtr)tree) + 24) + 4);
    }
    internal static unsafe Byte* GetByteSlotBytes(std.ByteSlot* _Val)
    {
      return (byte*)(_Val);
    }
    /// <summary>
    /// Offsets 12, 16 and 20 hold first, last and end of storage, and the allocator lives at offset
    /// 8. The three fields are cleared first, so a zero capacity returns false with an empty vector
    /// and nothing allocated.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocateFixedVector(std.FixedVector* vector, uint _Capacity)
    {
      *(int*)(((IntPtr)vector) + 12) = 0;
      *(int*)(((IntPtr)vector) + 16) = 0;
      *(int*)(((IntPtr)vector) + 20) = 0;
      if (_Capacity == 0U)
      {
        return false;
      }
      // 134217727 * 32 = 4294967264 still fits in 32 bits; one more element would wrap the byte
      // count, so ThrowVectorTooLong() handles larger requests.
      if (134217727U < _Capacity)
      {
        ThrowVectorTooLong();
      }
      // Elements are 32 bytes. last starts equal to first (no elements yet) and end sits capacity
      // * 32 bytes on; for capacity 3, end = first + 96.
      std.VectorElement* first = AllocateVectorElements((std.AllocatorGf*)(((IntPtr)vector) + 8), _Capacity);
      *(int*)(((IntPtr)vector) + 12) = (int)first;
      *(int*)(((IntPtr)vector) + 16) = (int)first;
      *(int*)(((IntPtr)vector) + 20) = (int)_Capacity * 32 + (int)first;
      return true;
    }
    /// <summary>
    /// Storage is released only when first is non-null. The three fields are then zeroed, so a
    /// second call sees first = 0 and only rewrites zeros.
    /// </summary>
    internal static unsafe void ReleaseFixedVector(std.FixedVector* vector)
    {
      uint first = (uint)*(int*)(((IntPtr)vector) + 12);
      if (first != 0U)
      {
        delete(first);
      }
      *(int*)(((IntPtr)vector) + 12) = 0;
      *(int*)(((IntPtr)vector) + 16) = 0;
      *(int*)(((IntPtr)vector) + 20) = 0;
      return;
    }
    /// <summary>
    /// Steps the iterator in place and returns the same pointer, so a call can be chained like a
    /// prefix increment.
    /// </summary>
    internal static unsafe std.SortedMapTree.const_iterator* AdvanceSortedMapIterator(std.SortedMapTree.const_iterator* iterator)
    {
      StepSortedMapIterator(iterator);
      return iterator;
    }
    /// <summary>
    /// The same container check as IteratorsDiffer, with the opposite result: true when both
    /// iterators hold the same node.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSameSortedMapIterator(std.SortedMapTree.const_iterator* iterator, std.SortedMapTree.const_iterator* _Right)
    {
      int container = *(int*)(((IntPtr)iterator) + 0);
      if (container == 0 || container != *(int*)(((IntPtr)_Right) + 0))
      {
        _invalid_parameter_noinfo();
      }
      return *(int*)(((IntPtr)iterator) + 4) == *(int*)(((IntPtr)_Right) + 4);
    }
    /// <summary>
    /// Reads the node pointer stored at offset 4 of the iterator without checking the container.
    /// </summary>
    internal static unsafe std.RedBlackTreeB._Node* GetSortedMapIteratorNode(std.SortedMapTree.const_iterator* iterator)
    {
      return (std.RedBlackTreeB._Node*)(*(int*)(((IntPtr)iterator) + 4));
    }
    /// <summary>
    /// SetTree counterpart of AdvanceSortedMapIterator. It moves the iterator in place through
    /// StepSetTreeIterator.
    /// </summary>
    internal static unsafe std.SetTree.const_iterator* AdvanceSetTreeIterator(std.SetTree.const_iterator* iterator)
    {
      StepSetTreeIterator(iterator);
      return iterator;
    }
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSameSetTreeIterator(std.SetTree.const_iterator* iterator, std.SetTree.const_iterator* _Right)
    {
      int container = *(int*)(((IntPtr)iterator) + 0);
      if (container == 0 || container != *(int*)(((IntPtr)_Right) + 0))
      {
        _invalid_parameter_noinfo();
      }
      return *(int*)(((IntPtr)iterator) + 4) == *(int*)(((IntPtr)_Right) + 4);
    }
    internal static unsafe std.RedBlackTreeA._Node* GetSetTreeIteratorNode(std.SetTree.const_iterator* iterator)
    {
      return (std.RedBlackTreeA._Node*)(*(int*)(((IntPtr)iterator) + 4));
    }
    /// <summary>
    /// The colour byte sits just before the head flag at offset 41.
    /// </summary>
    internal static unsafe sbyte* GetNodeColorPointer(std.RedBlackTreeA._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 40);
    }
    internal static unsafe std.RedBlackTreeA._Node** GetNodeParentLink(std.RedBlackTreeA._Node* _Pnode)
    {
      return (std.RedBlackTreeA._Node**)(((IntPtr)_Pnode) + 4);
    }
    /// <summary>
    /// Same head node, but the link at offset 8, the head's right slot, which refers to the largest
    /// node.
    /// </summary>
    internal static unsafe std.RedBlackTreeA._Node** GetSetTreeRightmostLink(std.SetTree* tree)
    {
      return (std.RedBlackTreeA._Node**)(*(int*)(((IntPtr)tree) + 24) + 8);
    }
    /// <summary>
    /// The allocator and count are not read. The whole block goes back with one delete, whatever
    /// count says.
    /// </summary>
    internal static unsafe void FreeAllocatorNodeJl(std.AllocatorJl* allocator, std.RedBlackTreeA._Node* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    /// <summary>
    /// Same as FreeAllocatorNodeJl for byte buffers: count is ignored.
    /// </summary>
    internal static unsafe void FreeAllocatorBytesJb(std.AllocatorJb* allocator, Byte* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    /// <summary>
    /// RedBlackTreeB keeps its colour byte at 20, one byte before the head flag at 21.
    /// </summary>
    internal static unsafe sbyte* GetNodeColorPointerB(std.RedBlackTreeB._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 20);
    }
    internal static unsafe std.RedBlackTreeB._Node** GetNodeParentLinkB(std.RedBlackTreeB._Node* _Pnode)
    {
      return (std.RedBlackTreeB._Node**)(((IntPtr)_Pnode) + 4);
    }
    /// <summary>
    /// Same head node as GetSortedMapRootLink, but through the head's right slot at offset 8.
    /// </summary>
    internal static unsafe std.RedBlackTreeB._Node** GetSortedMapRightmostLink(std.SortedMapTree* tree)
    {
      return (std.RedBlackTreeB._Node**)(*(int*)(((IntPtr)tree) + 24) + 8);
    }
    internal static unsafe void FreeAllocatorNodeJm(std.AllocatorJm* allocator, std.RedBlackTreeB._Node* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    internal static unsafe std.SortedMapTree.const_iterator* AdvanceSortedMapIteratorB(std.SortedMapTree.const_iterator* iterator)
    {
      StepSortedMapIterator(iterator);
      return iterator;
    }
    internal static unsafe void FreeAllocatorUintsJd(std.AllocatorJd* allocator, uint* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    internal static unsafe void FreeAllocatorDoublesJf(std.AllocatorJf* allocator, DoublePair* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    internal static unsafe std.SetTree.const_iterator* AdvanceSetTreeIteratorB(std.SetTree.const_iterator* iterator)
    {
      StepSetTreeIterator(iterator);
      return iterator;
    }
    internal static unsafe void FreeAllocatorElementsJh(std.AllocatorJh* allocator, std.ElementIb* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    /// <summary>
    /// *_Val is read again on every pass, and the allocator is not used. The return value is one
    /// past the last byte written. A count of 0 writes nothing and returns _Ptr; a count of 3 fills
    /// _Ptr[0..2] and returns _Ptr + 3.
    /// </summary>
    internal static unsafe Byte* FillBytesWithCount(std.ByteAllocator* allocator, Byte* _Ptr, uint _Count, Byte* _Val)
    {
      byte* dest;
      uint remaining = _Count;
      dest = _Ptr;
      if (0U < _Count)
      {
        do 
        {
          *dest = *_Val;
          remaining = remaining - 1U;
          dest = (byte*)(((IntPtr)dest) + 1);
        }
        while (remaining > 0U);
      }
      return (byte*)(((IntPtr)_Ptr) + (int)_Count);
    }
    /// <summary>
    /// Same as FillBytesWithCount for 4-byte values. The returned end is _Ptr + _Count * 4; for
    /// example, 5 values advance 20 bytes.
    /// </summary>
    internal static unsafe uint* FillUintsWithCount(std.UintAllocator* allocator, uint* _Ptr, uint _Count, uint* _Val)
    {
      uint* dest;
      uint remaining = _Count;
      dest = _Ptr;
      if (0U < _Count)
      {
        do 
        {
          *dest = *_Val;
          remaining = remaining - 1U;
          dest = (uint*)(((IntPtr)dest) + 4);
        }
        while (remaining > 0U);
      }
      // The end is computed from _Count, not from dest, so it matches the loop even when _Count is
      // 0.
      return (uint*)(((IntPtr)_Ptr) + (int)(_Count * 4U));
    }
    /// <summary>
    /// Frees a subtree with recursion only on right children. Each pass frees the right subtree,
    /// reads the left link, then deletes the current node and moves left. The loop and the whole
    /// call stop at a node whose head flag (offset 41) is nonzero, so the head node is never freed.
    /// An empty tree passes the head in and nothing happens.
    /// </summary>
    internal static unsafe void FreeSetTreeNodes(std.SetTree* tree, std.RedBlackTreeA._Node* _Rootnode)
    {
      std.RedBlackTreeA._Node* node = _Rootnode;
      if (((*(sbyte*)(((IntPtr)_Rootnode) + 41)) == ((sbyte)0)))
      {
        do 
        {
          FreeSetTreeNodes(tree, (std.RedBlackTreeA._Node*)(*(int*)(((IntPtr)node) + 8)));
          // The left link must be read before the delete on the next line, because the node's
          // memory is gone after it.
          node = (std.RedBlackTreeA._Node*)(*(int*)(((IntPtr)node) + 0));
          delete((void*)_Rootnode);
          _Rootnode = node;
        }
        while (((*(sbyte*)(((IntPtr)node) + 41)) == ((sbyte)0)));
      }
      return;
    }
    /// <summary>
    /// Same walk as FreeSetTreeNodes for RedBlackTreeB nodes, whose head flag is at offset 21.
    /// </summary>
    internal static unsafe void FreeSortedMapNodes(std.SortedMapTree* tree, std.RedBlackTreeB._Node* _Rootnode)
    {
      std.RedBlackTreeB._Node* node = _Rootnode;
      if (((*(sbyte*)(((IntPtr)_Rootnode) + 21)) == ((sbyte)0)))
      {
        do 
        {
          FreeSortedMapNodes(tree, (std.RedBlackTreeB._Node*)(*(int*)(((IntPtr)node) + 8)));
          node = (std.RedBlackTreeB._Node*)(*(int*)(((IntPtr)node) + 0));
          delete((void*)_Rootnode);
          _Rootnode = node;
        }
        while (((*(sbyte*)(((IntPtr)node) + 21)) == ((sbyte)0)));
      }
      return;
    }
    /// <summary>
    /// Scales both doubles of rhs by *lhs and writes them to result. rhs[8] is read only after
    /// result[0] is written, so result may be the same pair as rhs. For example, lhs 2 with rhs (3,
    /// 4) gives (6, 8).
    /// </summary>
    internal static unsafe DoublePair* MultiplyDoublePair(DoublePair* result, double* lhs, DoublePair* rhs)
    {
      *(double*)(((IntPtr)result) + 0) = ((*lhs) * (*(double*)(((IntPtr)rhs) + 0)));
      *(double*)(((IntPtr)result) + 8) = ((*(double*)(((IntPtr)rhs) + 8)) * (*lhs));
      return result;
    }
    /// <summary>
    /// The count is the byte distance divided by 8, and memmove_s copies correctly even when the
    /// ranges overlap. The return is one past the copied doubles: 5 doubles from _Dest return _Dest
    /// + 40. An empty range copies nothing and returns _Dest.
    /// </summary>
    internal static unsafe double* CopyDoublesForward(double* _First, double* _Last, double* _Dest)
    {
      int byteCount;
      int count = (int)((ulong)_Last - (ulong)_First) / 8;
      byteCount = (count) * 8;
      ulong end = (((ulong)byteCount) + ((ulong)_Dest));
      if (0 < count)
      {
        memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
      }
      return (double*)(end);
    }
    /// <summary>
    /// Byte version of CopyDoublesForward, with no scaling: the distance in bytes is the count. The
    /// allocator is not read.
    /// </summary>
    internal static unsafe Byte* CopyBytesRangeForward(std.ByteAllocator* allocator, Byte* _First, Byte* _Last, Byte* _Ptr)
    {
      uint count = (uint)((ulong)_Last - (ulong)_First);
      ulong end = (((ulong)((int)count)) + ((ulong)_Ptr));
      if (0U < count)
      {
        memmove_s((void*)_Ptr, count, (void*)_First, count);
      }
      return (byte*)(end);
    }
    /// <summary>
    /// Copies the range so that it ends at _Dest and returns where it starts. For example, 4 bytes
    /// with _Dest at address 1000 are written to 996..999, and 996 is returned.
    /// </summary>
    internal static unsafe Byte* CopyBytesRangeBackward(Byte* _First, Byte* _Last, Byte* _Dest)
    {
      int count = (int)((ulong)_Last - (ulong)_First);
      byte* start = (byte*)(((IntPtr)_Dest) - count);
      if (0 < count)
      {
        memmove_s((void*)start, (uint)count, (void*)_First, (uint)count);
      }
      return start;
    }
    /// <summary>
    /// Shifting the byte distance right by 2 counts 4-byte values. For example, 12 bytes give 3
    /// values, and the return is _Ptr + 12.
    /// </summary>
    internal static unsafe uint* CopyUintsRangeForward(std.UintAllocator* allocator, uint* _First, uint* _Last, uint* _Ptr)
    {
      int byteCount;
      uint count = (uint)((int)((((ulong)_Last) - ((ulong)_First)) >> 2));
      byteCount = ((int)count) * 4;
      ulong end = (((ulong)byteCount) + ((ulong)_Ptr));
      if (0U < count)
      {
        memmove_s((void*)_Ptr, (uint)byteCount, (void*)_First, (uint)byteCount);
      }
      return (uint*)(end);
    }
    /// <summary>
    /// Same backward placement as CopyBytesRangeBackward, in 4-byte units. 3 values end at _Dest
    /// and start at _Dest - 12.
    /// </summary>
    internal static unsafe uint* CopyUintsRangeBackward(uint* _First, uint* _Last, uint* _Dest)
    {
      int byteCount;
      uint* start;
      int count = (int)((ulong)_Last - (ulong)_First) >> 2;
      byteCount = count * 4;
      start = (uint*)(((IntPtr)_Dest) - byteCount);
      if (0 < count)
      {
        memmove_s((void*)start, (uint)byteCount, (void*)_First, (uint)byteCount);
      }
      return start;
    }
    /// <summary>
    /// When both pointers name the same byte, the swap is skipped.
    /// </summary>
    internal static unsafe void SwapSignedBytes(sbyte* _Left, sbyte* _Right)
    {
      if (_Left != _Right)
      {
        sbyte saved = *_Left;
        *_Left = *_Right;
        *_Right = saved;
      }
      return;
    }
    /// <summary>
    /// A linear search for the first 32-byte element whose four doubles all equal _Val's. It
    /// returns _Last when nothing matches, or when the range is empty. Under IEEE comparison a NaN
    /// in _Val never matches, and -0.0 equals 0.0.
    /// </summary>
    internal static unsafe std.VectorElement* FindMatchingVectorElement(std.VectorElement* _First, std.VectorElement* _Last, std.VectorElement* _Val)
    {
      if (_First != _Last)
      {
        do 
        {
          if ((*(double*)(((IntPtr)_Val) + 0)) == (*(double*)(((IntPtr)_First) + 0))
            && (*(double*)(((IntPtr)_Val) + 8)) == (*(double*)(((IntPtr)_First) + 8))
            && (*(double*)(((IntPtr)_Val) + 16)) == (*(double*)(((IntPtr)_First) + 16))
            && (*(double*)(((IntPtr)_Val) + 24)) == (*(double*)(((IntPtr)_First) + 24)))
          {
            break;
          }
          _First = (std.VectorElement*)(((IntPtr)_First) + 32);
        }
        while (_First != _Last);
      }
      return _First;
    }
    /// <summary>
    /// Passes the allocator stored at offset 8 of the range allocator on to
    /// CopyMapValuesToElements.
    /// </summary>
    internal static unsafe std.ElementIb* CopyRangeToElements(std.RangeAllocator* allocator, std.SortedMapTree.iterator _First, std.SortedMapTree.iterator _Last, std.ElementIb* _Ptr)
    {
      return CopyMapValuesToElements(_First, _Last, _Ptr, (std.AllocatorJh*)(((IntPtr)allocator) + 8));
    }
    /// <summary>
    /// Three-way partition of 8-byte entries (a byte at 0, an int key at 4) around a median-chosen
    /// pivot. _Pred is not read; keys are compared directly with &gt;. When done, larger keys lie
    /// before the pivot run, keys equal to the pivot lie in [pivotFirst, pivotLast), and smaller
    /// keys lie after it, so the order is descending. The two run bounds go into result at offsets
    /// 0 and 4.
    /// </summary>
    internal static unsafe std.PairResult* PartitionPairs(std.PairResult* result, std.ElementIb* _First, std.ElementIb* _Last, orvis.Pair_greater _Pred)
    {
      std.ElementIb* pivotFirst, greaterFirst, pivotLast, lessLast, greaterKey, left, right, previousPivotLast;
      // Middle entry by index: with 10 entries the distance is 80 bytes, and 80 / 8 / 2 * 8 = 40,
      // which is entry 5. _Last - 8 passes the last real entry to the median step.
      std.ElementIb* mid = (std.ElementIb*)(((IntPtr)_First) + (int)((ulong)_Last - (ulong)_First) / 8 / 2 * 8);
      MedianOfThreePairs(_First, mid, (std.ElementIb*)(((IntPtr)_Last) - 8), _Pred);
      pivotFirst = mid;
      pivotLast = (std.ElementIb*)(((IntPtr)mid) + 8);
      uint* leftKey, rightKey, movedKey;
      int lessKey, pivotKeyValue, pivotCompare, scanKey, nextKey, pivotKey;
      // Grows the pivot run leftward over neighbours whose key equals the pivot key. The test uses
      // two > comparisons, so it stops at the first unequal key.
      if (_First < mid)
      {
        do 
        {
          int currentKey;
          int previousKey = *(int*)(((IntPtr)pivotFirst) + -4);
          currentKey = *(int*)(((IntPtr)pivotFirst) + 4);
          if (previousKey > currentKey || currentKey > previousKey)
          {
            break;
          }
          pivotFirst = (std.ElementIb*)(((IntPtr)pivotFirst) - 8);
        }
        while (_First < pivotFirst);
      }
      // Grows the run rightward in the same way, so the run starts with every equal key touching
      // the median.
      if (pivotLast < _Last)
      {
        pivotKey = *(int*)(((IntPtr)pivotFirst) + 4);
        do 
        {
          nextKey = *(int*)(((IntPtr)pivotLast) + 4);
          if (nextKey > pivotKey || pivotKey > nextKey)
          {
            break;
          }
          pivotLast = (std.ElementIb*)(((IntPtr)pivotLast) + 8);
        }
        while (pivotLast < _Last);
      }
      greaterFirst = pivotLast;
      lessLast = pivotFirst;
      while (true)
      {
        uint swappedKey;
        byte swappedByte;
        // Scans the right side. A key smaller than the pivot stays put. An equal key is swapped
        // onto the end of the pivot run. A larger key stops the scan, because it belongs on the
        // left.
        if (greaterFirst < _Last)
        {
          uint movedValue;
          byte movedByte;
          std.ElementIb* pivotKeyAddress = (std.ElementIb*)(((IntPtr)pivotFirst) + 4);
          greaterKey = (std.ElementIb*)(((IntPtr)greaterFirst) + 4);
          do 
          {
            scanKey = *(int*)greaterKey;
            pivotCompare = *(int*)pivotKeyAddress;
            if (pivotCompare <= scanKey)
            {
              if (scanKey > pivotCompare)
              {
                break;
              }
              previousPivotLast = pivotLast;
              pivotLast = (std.ElementIb*)(((IntPtr)pivotLast) + 8);
              if (previousPivotLast != greaterFirst)
              {
                movedByte = *(byte*)previousPivotLast;
                *(byte*)previousPivotLast = *(byte*)greaterFirst;
                *(byte*)greaterFirst = movedByte;
                movedKey = (uint*)(((IntPtr)previousPivotLast) + 4);
                if (movedKey != greaterKey)
                {
                  movedValue = (uint)*(int*)movedKey;
                  *(int*)movedKey = *(int*)greaterKey;
                  *(int*)greaterKey = (int)movedValue;
                }
              }
            }
            greaterFirst = (std.ElementIb*)(((IntPtr)greaterFirst) + 8);
            greaterKey = (std.ElementIb*)(((IntPtr)greaterKey) + 8);
          }
          while (greaterFirst < _Last);
        }
        // Scans the left side from the pivot run backward. A larger key stays, an equal key joins
        // the front of the pivot run, and a smaller key stops the scan.
        if (_First < lessLast)
        {
          do 
          {
            lessKey = *(int*)(((IntPtr)lessLast) + -4);
            pivotKeyValue = *(int*)(((IntPtr)pivotFirst) + 4);
            if (lessKey <= pivotKeyValue)
            {
              if (pivotKeyValue > lessKey)
              {
                break;
              }
              pivotFirst = (std.ElementIb*)(((IntPtr)pivotFirst) - 8);
              SwapPairEntries(pivotFirst, (std.ElementIb*)(((IntPtr)lessLast) - 8));
            }
            lessLast = (std.ElementIb*)(((IntPtr)lessLast) - 8);
          }
          while (_First < lessLast);
        }
        // Both scans have reached the ends, so every entry is placed and the loop ends.
        if (lessLast == _First)
        {
          if (greaterFirst == _Last)
          {
            break;
          }
          // Only the left side is used up, but greaterFirst holds a larger key. The run is shifted
          // right by one (its first entry goes to pivotLast), and the larger key is swapped into
          // the freed slot before the run.
          if (pivotLast != greaterFirst)
          {
            SwapPairEntries(pivotFirst, pivotLast);
          }
          pivotLast = (std.ElementIb*)(((IntPtr)pivotLast) + 8);
          right = greaterFirst;
          left = pivotFirst;
          pivotFirst = (std.ElementIb*)(((IntPtr)pivotFirst) + 8);
          greaterFirst = (std.ElementIb*)(((IntPtr)greaterFirst) + 8);
          if (left != right)
          {
            swappedByte = *(byte*)left;
            *(byte*)left = *(byte*)right;
            *(byte*)right = swappedByte;
            rightKey = (uint*)(((IntPtr)right) + 4);
            leftKey = (uint*)(((IntPtr)left) + 4);
            if (leftKey != rightKey)
            {
              swappedKey = (uint)*(int*)leftKey;
              *(int*)leftKey = *(int*)rightKey;
              *(int*)rightKey = (int)swappedKey;
            }
          }
        }
        else
        {
          // Only the right side is used up. This mirrors the case above: the smaller key at
          // lessLast - 1 moves to the old run end, and the run shifts left by one.
          if (greaterFirst == _Last)
          {
            lessLast = (std.ElementIb*)(((IntPtr)lessLast) - 8);
            pivotFirst = (std.ElementIb*)(((IntPtr)pivotFirst) - 8);
            if (lessLast != pivotFirst)
            {
              SwapPairEntries(lessLast, pivotFirst);
            }
            pivotLast = (std.ElementIb*)(((IntPtr)pivotLast) - 8);
            SwapPairEntries(pivotFirst, pivotLast);
          }
          else
          {
            // Each side holds an entry that belongs on the other, so the two are swapped directly
            // and both scans go on.
            lessLast = (std.ElementIb*)(((IntPtr)lessLast) - 8);
            SwapPairEntries(greaterFirst, lessLast);
            greaterFirst = (std.ElementIb*)(((IntPtr)greaterFirst) + 8);
          }
        }
      }
      *(int*)(((IntPtr)result) + 0) = (int)pivotFirst;
      *(int*)(((IntPtr)result) + 4) = (int)pivotLast;
      return result;
    }
    /// <summary>
    /// Puts a median key at _Mid. _Last is the last entry, so count is the number of entries minus
    /// one. Above 40, the median is taken of three medians-of-three. For 81 entries, count = 80 and
    /// step = 81 / 8 = 10, giving triples (0, 10, 20), (mid - 10, mid, mid + 10) and (60, 70, 80),
    /// then (10, mid, 70).
    /// </summary>
    internal static unsafe void MedianOfThreePairs(std.ElementIb* _First, std.ElementIb* _Mid, std.ElementIb* _Last, orvis.Pair_greater _Pred)
    {
      uint step;
      std.ElementIb* lastMid, firstMid;
      int doubleStep;
      int count = (int)((ulong)_Last - (ulong)_First) / 8;
      if (40 < count)
      {
        step = (uint)((count + 1) / 8);
        doubleStep = ((int)step) * 16;
        firstMid = (std.ElementIb*)(((IntPtr)_First) + (int)(step * 8U));
        SortThreePairs(_First, firstMid, (std.ElementIb*)(((IntPtr)_First) + doubleStep), _Pred);
        SortThreePairs((std.ElementIb*)(((IntPtr)_Mid) - (int)(step * 8U)), _Mid, (std.ElementIb*)(((IntPtr)_Mid) + (int)(step * 8U)), _Pred);
        lastMid = (std.ElementIb*)(((IntPtr)_Last) - (int)(step * 8U));
        SortThreePairs((std.ElementIb*)(((IntPtr)_Last) - doubleStep), lastMid, _Last, _Pred);
        SortThreePairs(firstMid, _Mid, lastMid, _Pred);
      }
      else
      {
        SortThreePairs(_First, _Mid, _Last, _Pred);
      }
      return;
    }
    /// <summary>
    /// Exchanges only the byte at offset 0 and the int key at offset 4 of the two entries. When
    /// both pointers name the same entry, nothing happens.
    /// </summary>
    internal static unsafe void SwapPairEntries(std.ElementIb* _Left, std.ElementIb* _Right)
    {
      if (_Left != _Right)
      {
        uint* leftKey, rightKey;
        uint savedKey;
        byte savedByte = *(byte*)_Left;
        *(byte*)_Left = *(byte*)_Right;
        *(byte*)_Right = savedByte;
        rightKey = (uint*)(((IntPtr)_Right) + 4);
        leftKey = (uint*)(((IntPtr)_Left) + 4);
        if (leftKey != rightKey)
        {
          savedKey = (uint)*(int*)leftKey;
          *(int*)leftKey = *(int*)rightKey;
          *(int*)rightKey = (int)savedKey;
        }
      }
      return;
    }
    /// <summary>
    /// Orders three entries by descending key, so that _First &gt;= _Mid &gt;= _Last. For keys (1,
    /// 3, 2): the first test swaps to (3, 1, 2), the second to (3, 2, 1), and the third finds
    /// nothing to change.
    /// </summary>
    internal static unsafe void SortThreePairs(std.ElementIb* _First, std.ElementIb* _Mid, std.ElementIb* _Last, orvis.Pair_greater _Pred)
    {
      uint* midKeyThird, firstKeyThird, lastKeySecond, midKeySecond, midKeyFirst, firstKeyFirst;
      std.ElementIb* lastKeyAddress;
      uint savedKeyThird;
      byte savedByteThird;
      uint savedKeySecond;
      byte savedByteSecond;
      if (*(int*)(((IntPtr)_Mid) + 4) > *(int*)(((IntPtr)_First) + 4) && _Mid != _First)
      {
        uint savedKeyFirst;
        byte savedByteFirst = *(byte*)_Mid;
        *(byte*)_Mid = *(byte*)_First;
        *(byte*)_First = savedByteFirst;
        firstKeyFirst = (uint*)(((IntPtr)_First) + 4);
        midKeyFirst = (uint*)(((IntPtr)_Mid) + 4);
        if (midKeyFirst != firstKeyFirst)
        {
          savedKeyFirst = (uint)*(int*)midKeyFirst;
          *(int*)midKeyFirst = *(int*)firstKeyFirst;
          *(int*)firstKeyFirst = (int)savedKeyFirst;
        }
      }
      lastKeyAddress = (std.ElementIb*)(((IntPtr)_Last) + 4);
      if (*(int*)lastKeyAddress > *(int*)(((IntPtr)_Mid) + 4) && _Last != _Mid)
      {
        savedByteSecond = *(byte*)_Last;
        *(byte*)_Last = *(byte*)_Mid;
        *(byte*)_Mid = savedByteSecond;
        midKeySecond = (uint*)(((IntPtr)_Mid) + 4);
        lastKeySecond = (uint*)lastKeyAddress;
        if (lastKeySecond != midKeySecond)
        {
          savedKeySecond = (uint)*(int*)lastKeySecond;
          *(int*)lastKeySecond = *(int*)midKeySecond;
          *(int*)midKeySecond = (int)savedKeySecond;
        }
      }
      if (*(int*)(((IntPtr)_Mid) + 4) > *(int*)(((IntPtr)_First) + 4) && _Mid != _First)
      {
        savedByteThird = *(byte*)_Mid;
        *(byte*)_Mid = *(byte*)_First;
        *(byte*)_First = savedByteThird;
        firstKeyThird = (uint*)(((IntPtr)_First) + 4);
        midKeyThird = (uint*)(((IntPtr)_Mid) + 4);
        if (midKeyThird != firstKeyThird)
        {
          savedKeyThird = (uint)*(int*)midKeyThird;
          *(int*)midKeyThird = *(int*)firstKeyThird;
          *(int*)firstKeyThird = (int)savedKeyThird;
        }
      }
      return;
    }
    /// <summary>
    /// Sets the shared static DefaultRightPadding to 32.
    /// </summary>
    internal static void ResetPaddingRight()
    {
      DefaultRightPadding = 32;
      return;
   }
    /// <summary>
    /// The Measure pointer is at offset 4. DestroyMeasure runs on it before the memory is released;
    /// a null pointer skips both.
    /// </summary>
    internal static unsafe void ReleaseMeasureHolder(std.MeasureHolder* holder)
    {
      // The Measure pointer is read from offset 4 of the holder.
      orvis.Measure* measure = (orvis.Measure*)(*(int*)(((IntPtr)holder) + 4));
      if (measure != null)
      {
        DestroyMeasure(measure);
        delete((void*)measure);
      }
      return;
    }
    /// <summary>
    /// Sets the shared static DefaultLeftPadding to 32.
    /// </summary>
    internal static void ResetPaddingLeft()
    {
      DefaultLeftPadding = 32;
      return;
   }
    /// <summary>
    /// fputc returns -1 on failure, so true means the byte was written.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool WriteFileByte(sbyte _Byte, _iobuf* _File)
    {
      return fputc(_Byte, _File) != -1;
    }
    /// <summary>
    /// The string keeps its capacity at 24 and its size at 20. Offset 4 holds either the text
    /// itself or, from capacity 16 up, a pointer to the text on the heap. The heap text is freed
    /// before the zero byte is written at offset 4, because that byte overlaps the pointer. The
    /// result is an empty string in the inline area with capacity 15.
    /// </summary>
    internal static unsafe void ResetStringKy(std.StringKy* text)
    {
      std.StringKy* capacity = (std.StringKy*)(((IntPtr)text) + 24);
      if (16U <= (uint)*(int*)capacity)
      {
        delete(*(int*)(((IntPtr)text) + 4));
      }
      *(int*)capacity = 15;
      *(int*)(((IntPtr)text) + 20) = 0;
      *(sbyte*)(((IntPtr)text) + 4) = 0;
      return;
    }
    /// <summary>
    /// Same reset as ResetStringKy, on a StringKz with the same layout.
    /// </summary>
    internal static unsafe void ResetStringKz(std.StringKz* text)
    {
      std.StringKz* capacity = (std.StringKz*)(((IntPtr)text) + 24);
      if (16U <= (uint)*(int*)capacity)
      {
        delete(*(int*)(((IntPtr)text) + 4));
      }
      *(int*)capacity = 15;
      *(int*)(((IntPtr)text) + 20) = 0;
      *(sbyte*)(((IntPtr)text) + 4) = 0;
      return;
    }
    /// <summary>
    /// Windows Forms needs STAThread on the entry point. Visual styles and text rendering must be
    /// set before the first window is created. Run blocks until Form1 closes, and the return value
    /// is always 0.
    /// </summary>
    [global::System.STAThread()]
    internal static int Main(string[] args)
    {
      System.Windows.Forms.Application.EnableVisualStyles();
      System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
      System.Windows.Forms.Application.Run(new global::SegParamTester.Form1());
      return 0;
    }
    /// <summary>
    /// The element count is (last - first) &gt;&gt; 5, because elements are 32 bytes. For 96 bytes,
    /// positions 0 to 2 are valid, and any _Pos from 3 up reaches _invalid_parameter_noinfo. The
    /// bound uses last (offset 16), not the end of storage.
    /// </summary>
    internal static unsafe std.VectorElement* GetFixedVectorElement(std.FixedVector* vector, uint _Pos)
    {
      if (_Pos >= (uint)((*(int*)(((IntPtr)vector) + 16) - *(int*)(((IntPtr)vector) + 12)) >> 5))
      {
        _invalid_parameter_noinfo();
      }
      return (std.VectorElement*)((int)(_Pos * 32U) + *(int*)(((IntPtr)vector) + 12));
    }
    /// <summary>
    /// The attached file is at offset 76. With no file, or when setvbuf fails, the result is null.
    /// A null buffer with zero count asks setvbuf for mode 4; anything else asks for mode 0.
    /// </summary>
    internal static unsafe std.StreamBase* SetFileBuffer(std.FileStream* stream, sbyte* _Buffer, int _Count)
    {
      int mode;
      uint file = (uint)(*(int*)(((IntPtr)stream) + 76));
      if (0U != file)
      {
        if (((_Buffer == null) && (_Count == 0)))
        {
          mode = 4;
        }
        else
        {
          mode = 0;
        }
        if (setvbuf((_iobuf*)file, _Buffer, mode, (uint)_Count) == 0)
        {
          // After the buffer changes, the stream fields are rebuilt from the same file, so the
          // stream reads the file's new buffer state.
          InitializeFileStream(stream, (_iobuf*)(*(int*)(((IntPtr)stream) + 76)), std.FileStream._Initfl._Openfl);
          return (std.StreamBase*)stream;
        }
      }
      return null;
    }
    /// <summary>
    /// Same container check and node comparison as IsSameSortedMapIterator, for MapKv iterators.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSameMapKvIterator(std.MapKv.const_iterator* iterator, std.MapKv.const_iterator* _Right)
    {
      int container = *(int*)(((IntPtr)iterator) + 0);
      if (container == 0 || container != *(int*)(((IntPtr)_Right) + 0))
      {
        _invalid_parameter_noinfo();
      }
      return *(int*)(((IntPtr)iterator) + 4) == *(int*)(((IntPtr)_Right) + 4);
    }
    /// <summary>
    /// Same check again, for MapKc iterators.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSameMapKcIterator(std.MapKc.const_iterator* iterator, std.MapKc.const_iterator* _Right)
    {
      int container = *(int*)(((IntPtr)iterator) + 0);
      if (container == 0 || container != *(int*)(((IntPtr)_Right) + 0))
      {
        _invalid_parameter_noinfo();
      }
      return *(int*)(((IntPtr)iterator) + 4) == *(int*)(((IntPtr)_Right) + 4);
    }
    /// <summary>
    /// Same pattern as FreePointerBlockIz.
    /// </summary>
    internal static unsafe void FreePointerBlockLh(std.PointerBlockLh* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    internal static unsafe void FreePointerBlockLi(std.PointerBlockLi* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    /// <summary>
    /// Compares up to _N0 characters of the record, starting at _Off, with _Count characters at
    /// _Ptr. An offset past the record's size goes to ThrowInvalidStringPosition(). _N0 is clamped
    /// to the characters left after _Off.
    /// </summary>
    internal static unsafe int CompareStringRecord(std.StringRecord* record, uint _Off, uint _N0, sbyte* _Ptr, uint _Count)
    {
      int compared, result;
      uint compareCount, available;
      // Size is at offset 20. An _Off equal to size is allowed and leaves zero characters to
      // compare.
      uint size = (uint)*(int*)(((IntPtr)record) + 20);
      if (size < _Off)
      {
        ThrowInvalidStringPosition();
      }
      available = size - _Off;
      if (available < _N0)
      {
        _N0 = available;
      }
      if (_N0 < _Count)
      {
        compareCount = _N0;
      }
      else
      {
        compareCount = _Count;
      }
      sbyte* data;
      // From capacity 16 up, the text lives on the heap and offset 4 holds its pointer; below
      // that, the text is stored inline at offset 4.
      if (16U <= (uint)*(int*)(((IntPtr)record) + 24))
      {
        data = (sbyte*)(*(int*)(((IntPtr)record) + 4));
      }
      else
      {
        data = (sbyte*)(((IntPtr)record) + 4);
      }
      compared = CompareChars(data + (int)_Off, _Ptr, compareCount);
      if (compared != 0)
      {
        result = compared;
      }
      else
      {
        // With equal leading characters, the shorter text sorts first. Comparing "abc" (_N0 3)
        // with "abcd" (_Count 4) matches 3 characters, then returns -1 because 3 < 4.
        if (_N0 < _Count)
        {
          result = -1;
        }
        else if (_N0 != _Count)
        {
          result = 1;
        }
        else
        {
          result = 0;
        }
      }
      return result;
    }
    internal static unsafe std.TreeLl._Node** GetTreeLlNodeLeftLink(std.TreeLl._Node* _Pnode)
    {
      return (std.TreeLl._Node**)(_Pnode);
    }
    internal static unsafe std.TreeLl._Node** GetMapKvRootLink(std.MapKv* map)
    {
      return (std.TreeLl._Node**)(*(int*)(((IntPtr)map) + 24) + 4);
    }
    /// <summary>
    /// The comparer argument is not read. The whole left text is compared with the whole right
    /// text, so true means left sorts strictly before right.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsStringRecordLess(std.StringRecordComparer* comparer, std.StringRecord* _Left, std.StringRecord* _Right)
    {
      sbyte* rightData;
      uint rightSize = (uint)*(int*)(((IntPtr)_Right) + 20);
      if (16U <= (uint)*(int*)(((IntPtr)_Right) + 24))
      {
        rightData = (sbyte*)(*(int*)(((IntPtr)_Right) + 4));
      }
      else
      {
        rightData = (sbyte*)(((IntPtr)_Right) + 4);
      }
      return CompareStringRecord(_Left, 0U, (uint)*(int*)(((IntPtr)_Left) + 20), rightData, rightSize) < 0;
    }
    internal static unsafe sbyte* GetTreeLjNodeIsNilFlag(std.TreeLj._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 21);
    }
    internal static unsafe std.TreeLj._Node** GetTreeLjNodeLeftLink(std.TreeLj._Node* _Pnode)
    {
      return (std.TreeLj._Node**)(_Pnode);
    }
    internal static unsafe std.TreeLj._Node** GetTreeLjNodeRightLink(std.TreeLj._Node* _Pnode)
    {
      return (std.TreeLj._Node**)(((IntPtr)_Pnode) + 8);
    }
    /// <summary>
    /// Same right-recursive, left-iterative release as FreeSetTreeNodes, for TreeLj nodes with the
    /// head flag at offset 21.
    /// </summary>
    internal static unsafe void FreeMapKcNodes(std.MapKc* map, std.TreeLj._Node* _Rootnode)
    {
      std.TreeLj._Node* node = _Rootnode;
      if (((*(sbyte*)(((IntPtr)_Rootnode) + 21)) == ((sbyte)0)))
      {
        do 
        {
          FreeMapKcNodes(map, (std.TreeLj._Node*)(*(int*)(((IntPtr)node) + 8)));
          node = (std.TreeLj._Node*)(*(int*)(((IntPtr)node) + 0));
          delete((void*)_Rootnode);
          _Rootnode = node;
        }
        while (((*(sbyte*)(((IntPtr)node) + 21)) == ((sbyte)0)));
      }
      return;
    }
    /// <summary>
    /// Same head-at-offset-24 layout as the other trees; the root is the head's parent slot at
    /// offset 4.
    /// </summary>
    internal static unsafe std.TreeLj._Node** GetMapKcRootLink(std.MapKc* map)
    {
      return (std.TreeLj._Node**)(*(int*)(((IntPtr)map) + 24) + 4);
    }
    /// <summary>
    /// Returns null if no file was attached, if EndFileStreamWrite fails or if fclose fails. fclose
    /// is still attempted after an EndFileStreamWrite failure, and the fields are reset in every
    /// case so the stream always reads as closed.
    /// </summary>
    internal static unsafe std.FileStream* CloseFileStream(std.FileStream* stream)
    {
      std.FileStream* result = stream;
      if (*(int*)(((IntPtr)stream) + 76) == 0)
      {
        result = null;
      }
      else
      {
        // The write is finished before fclose, so buffered output reaches the file first. A
        // failure here only marks the result as null.
        if (!EndFileStreamWrite(stream))
        {
          result = null;
        }
        if (fclose((_iobuf*)(*(int*)(((IntPtr)stream) + 76))) != 0)
        {
          result = null;
        }
      }
      *(sbyte*)(((IntPtr)stream) + 72) = 0;
      *(sbyte*)(((IntPtr)stream) + 65) = 0;
      InitializeStreamBuffers((std.StreamBase*)stream);
      *(int*)(((IntPtr)stream) + 76) = 0;
      *(int*)(((IntPtr)stream) + 68) = DefaultStreamMode;
      *(int*)(((IntPtr)stream) + 60) = 0;
      return result;
    }
    /// <summary>
    /// Offset 72 records whether the file was attached through _Openfl, offset 76 holds the file,
    /// and the mode at 68 goes back to DefaultStreamMode.
    /// </summary>
    internal static unsafe void InitializeFileStream(std.FileStream* stream, _iobuf* _File, std.FileStream._Initfl _Which)
    {
      _iobuf* countAddress;
      sbyte** bufferAddress;
      int isOpen = ((_Which == std.FileStream._Initfl._Openfl)?1:0);
      *(sbyte*)(((IntPtr)stream) + 72) = (sbyte)isOpen;
      *(sbyte*)(((IntPtr)stream) + 65) = 0;
      InitializeStreamBuffers((std.StreamBase*)stream);
      if (_File != null)
      {
        // The stream's pointer pairs at 16/20, 32/36 and 48/52 are set to the file's own fields at
        // offsets 8, 0 and 4. The stream therefore works on the file's buffer state directly, and
        // no copy is made.
        bufferAddress = (sbyte**)(((IntPtr)_File) + 8);
        *(int*)(((IntPtr)stream) + 16) = (int)((ulong)bufferAddress);
        *(int*)(((IntPtr)stream) + 20) = (int)((ulong)bufferAddress);
        *(int*)(((IntPtr)stream) + 32) = (int)((ulong)_File);
        *(int*)(((IntPtr)stream) + 36) = (int)((ulong)_File);
        countAddress = (_iobuf*)(((IntPtr)_File) + 4);
        *(int*)(((IntPtr)stream) + 48) = (int)((ulong)countAddress);
        *(int*)(((IntPtr)stream) + 52) = (int)((ulong)countAddress);
      }
      *(int*)(((IntPtr)stream) + 76) = (int)((ulong)_File);
      *(int*)(((IntPtr)stream) + 68) = DefaultStreamMode;
      *(int*)(((IntPtr)stream) + 60) = 0;
      return;
    }
    internal static unsafe void FreePointerBlockLm(std.PointerBlockLm* block)
    {
      delete(*(int*)(((IntPtr)block) + 0));
      return;
    }
    /// <summary>
    /// Passes the allocator stored at offset 8 on to DestroyStringRecords.
    /// </summary>
    internal static unsafe void DestroyStringRecordRange(std.StringRecordAllocator* allocator, std.StringRecord* _First, std.StringRecord* _Last)
    {
      DestroyStringRecords(_First, _Last, (std.AllocatorLe*)(((IntPtr)allocator) + 8));
      return;
    }
    /// <summary>
    /// Same as FreeAllocatorNodeJl for string records: count is ignored.
    /// </summary>
    internal static unsafe void FreeAllocatorStringLe(std.AllocatorLe* allocator, std.StringRecord* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    /// <summary>
    /// TreeLl nodes keep their value at offset 96, and the left link at 0 and the parent at 4.
    /// </summary>
    internal static unsafe sbyte* GetTreeLlNodeValueAddress(std.TreeLl._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 96);
    }
    internal static unsafe std.TreeLl._Node** GetTreeLlNodeParentLink(std.TreeLl._Node* _Pnode)
    {
      return (std.TreeLl._Node**)(((IntPtr)_Pnode) + 4);
    }
    /// <summary>
    /// TreeLj nodes keep their value at offset 20, just before the head flag at 21.
    /// </summary>
    internal static unsafe sbyte* GetTreeLjNodeValueAddress(std.TreeLj._Node* _Pnode)
    {
      return (sbyte*)(((IntPtr)_Pnode) + 20);
    }
    internal static unsafe std.TreeLj._Node** GetTreeLjNodeParentLink(std.TreeLj._Node* _Pnode)
    {
      return (std.TreeLj._Node**)(((IntPtr)_Pnode) + 4);
    }
    internal static unsafe void FreeAllocatorNodeLn(std.AllocatorLn* allocator, std.TreeLj._Node* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    internal static unsafe void FreeAllocatorNodeLo(std.AllocatorLo* allocator, std.TreeLl._Node* _Ptr, uint count)
    {
      delete((void*)_Ptr);
      return;
    }
    /// <summary>
    /// Records are 28 bytes. Adding offset (_Dest - _First) to each source pointer gives the record
    /// at the same index in the destination. For example, 3 records end 84 bytes past _Dest. The
    /// arguments 0 and uint.MaxValue ask ConstructStringRecord for the whole source text.
    /// </summary>
    internal static unsafe std.StringRecord* MoveStringRecordRange(std.StringRecord* _First, std.StringRecord* _Last, std.StringRecord* _Dest)
    {
      std.StringRecord* source, offset;
      // The end is computed before any record is built. For an empty range it equals _Dest.
      std.StringRecord* end = (std.StringRecord*)(((IntPtr)_Dest) + (((int)((((ulong)_Last) - ((ulong)_First)))) / 28) * 28);
      source = _First;
      if (_First != _Last)
      {
        // offset is a raw byte difference held in a pointer type. Adding it to a source address
        // gives the matching destination record.
        offset = (std.StringRecord*)(((((ulong)_Dest) - ((ulong)_First))));
        do 
        {
          ConstructStringRecord((std.StringRecord*)(((ulong)offset) + ((ulong)source)), source, 0U, uint.MaxValue);
          source = (std.StringRecord*)(((IntPtr)source) + 28);
        }
        while (source != _Last);
      }
      return end;
    }
    /// <summary>
    /// Resets each 28-byte record in place, but the records' own memory is not released. The walk
    /// uses a cursor at each record's capacity field (offset 24), so the text pointer is at cursor
    /// - 20 and the size at cursor - 4. Each record ends up as an empty inline string with capacity
    /// 15.
    /// </summary>
    internal static unsafe void DestroyStringRecords(std.StringRecord* _First, std.StringRecord* _Last, std.AllocatorLe* _Al)
    {
      if (_First != _Last)
      {
        std.StringRecord* capacity = (std.StringRecord*)(((IntPtr)_First) + 24);
        do 
        {
          if (16U <= (uint)*(int*)capacity)
          {
            delete(*(int*)(((IntPtr)capacity) + -20));
          }
          *(int*)capacity = 15;
          *(int*)(((IntPtr)capacity) + -4) = 0;
          *(sbyte*)(((IntPtr)capacity) + -20) = 0;
          capacity = (std.StringRecord*)(((IntPtr)capacity) + 28);
        }
        while ((std.StringRecord*)(((IntPtr)capacity) - 24) != _Last);
      }
      return;
    }
}
