/*
 * Exercises Module1's native helpers on memory laid out by hand: tree iterators and node freeing,
 * a fixed vector, string records, pair partitioning, a vector-element search and backward copies.
 * Each test writes a block byte by byte at the offsets a helper reads, passes it in through a
 * pointer cast to the matching std type, and then reads the block back.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace SegParamTester.Tests
{
    /// <summary>
    /// Module1's own rules on native memory. Blocks come from Module1.@new, since Module1 keeps
    /// addresses in 32-bit fields.
    /// </summary>
    public unsafe class Module1Tests
    {
        static byte* Block(int bytes)
        {
            // Every layout here stores addresses as 4-byte ints, so each block address must fit in
            // an int.
            return (byte*)Module1.@new((uint)bytes);
        }

        /// <summary>A tree node: left +0, parent +4, right +8; the isnil byte at the layout's offset.</summary>
        static byte* Node(int isNil, byte* left, byte* parent, byte* right)
        {
            // 48 bytes reach both isnil offsets used below, 21 and 41. Clearing the byte at isNil
            // marks this block as a real node rather than a head.
            byte* node = Block(48);
            *(int*)node = (int)left;
            *(int*)(node + 4) = (int)parent;
            *(int*)(node + 8) = (int)right;
            *(node + isNil) = 0;
            return node;
        }

        [Fact]
        public void IteratorsCompareByNodeStepInKeyOrderAndRaiseWithoutTheirContainer()
        {
            // An iterator is two ints: a container word, then a node address. Both iterators start
            // with the same nonzero container word and the same node.
            IntPtr left = (IntPtr)Block(8), right = (IntPtr)Block(8);
            int* l = (int*)left, r = (int*)right;
            l[0] = r[0] = 1000;
            l[1] = r[1] = 5;
            Assert.False(Module1.IteratorsDiffer((std.SortedMapTree.const_iterator*)l, (std.SortedMapTree.const_iterator*)r));
            Assert.True(Module1.IsSameSetTreeIterator((std.SetTree.const_iterator*)l, (std.SetTree.const_iterator*)r));
            r[1] = 6;
            Assert.True(Module1.IteratorsDiffer((std.SortedMapTree.const_iterator*)l, (std.SortedMapTree.const_iterator*)r));
            Assert.False(Module1.IsSameMapKcIterator((std.MapKc.const_iterator*)l, (std.MapKc.const_iterator*)r));
            r[0] = 2000;
            // Once the container words differ, the checked comparison throws instead of answering.
            Assert.Throws<ArgumentException>(() => Module1.IsSameSortedMapIterator((std.SortedMapTree.const_iterator*)left, (std.SortedMapTree.const_iterator*)right));
            l[0] = r[0] = 0;
            // A zero container word also throws, even though both sides match.
            Assert.Throws<ArgumentException>(() => Module1.IsSameMapKvIterator((std.MapKv.const_iterator*)left, (std.MapKv.const_iterator*)right));

            // A byte-to-int map {1: 10, 2: 20, 3: 30}: B at the root, A left of it, C right of it.
            byte* head = Block(24);
            *(head + 21) = 1;
            // Every link of a new node points at the head. b's left and right links are then set
            // to a and c, so an in-order walk gives a, b, c and then the head.
            byte* b = Node(21, head, head, head), a = Node(21, head, b, head), c = Node(21, head, b, head);
            *(int*)b = (int)a;
            *(int*)(b + 8) = (int)c;
            byte*[] nodes = { a, b, c };
            // The key byte sits at +12 and the int value at +16, so a holds 1 and 10, b holds 2
            // and 20, and c holds 3 and 30.
            for (int i = 0; i < 3; i++)
            {
                *(nodes[i] + 12) = (byte)(i + 1);
                *(int*)(nodes[i] + 16) = 10 * (i + 1);
            }
            std.SortedMapTree.iterator first, last;
            int* from = (int*)&first, to = (int*)&last;
            from[0] = to[0] = 1000;
            from[1] = (int)a;
            to[1] = (int)head;
            byte* entries = Block(24);
            // Copying from a up to the head writes three 8-byte elements, each with the key byte
            // at +0 and the int at +4. The call returns the end of what it wrote, entries + 24.
            Assert.Equal((IntPtr)(entries + 24), (IntPtr)Module1.CopyRangeToElements(null, first, last, (std.ElementIb*)entries));
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(i + 1, entries[8 * i]);
                Assert.Equal(10 * (i + 1), *(int*)(entries + 8 * i + 4));
            }
            int* position = (int*)Block(8);
            position[0] = 1000;
            position[1] = (int)a;
            foreach (IntPtr expected in new[] { (IntPtr)b, (IntPtr)c, (IntPtr)head })
            {
                // Each step moves to the in-order successor. From a it goes up to its parent b,
                // and from b down to c. From c, which is a right child with no right child of its
                // own, it climbs past b to the head.
                Module1.AdvanceSortedMapIteratorB((std.SortedMapTree.const_iterator*)position);
                Assert.Equal((int)expected, position[1]);
            }
            IntPtr atHead = (IntPtr)position;
            // The checked variant throws when the iterator already stands on the head.
            Assert.Throws<ArgumentException>(() => Module1.AdvanceSortedMapIterator((std.SortedMapTree.const_iterator*)atHead));

            // The set's layout keeps isnil at +41: its only node steps to the head.
            byte* setHead = Block(48);
            *(setHead + 41) = 1;
            // This node's parent is the head and it has no right child, so its successor is the
            // head.
            byte* only = Node(41, setHead, setHead, setHead);
            position[1] = (int)only;
            Module1.AdvanceSetTreeIteratorB((std.SetTree.const_iterator*)position);
            Assert.Equal((int)setHead, position[1]);

            // Freeing the nodes follows the same 4-byte links and stops at the heads.
            byte* kcHead = Block(24);
            *(kcHead + 21) = 1;
            // b's subtree also holds a and c. After the three frees, the check below needs every
            // head's isnil byte still to read 1.
            Module1.FreeSortedMapNodes(null, (std.RedBlackTreeB._Node*)b);
            Module1.FreeSetTreeNodes(null, (std.RedBlackTreeA._Node*)only);
            Module1.FreeMapKcNodes(null, (std.TreeLj._Node*)Node(21, kcHead, kcHead, kcHead));
            Assert.Equal(new[] { 1, 1, 1 }, new int[] { *(head + 21), *(setHead + 41), *(kcHead + 21) });
        }

        [Fact]
        public void FixedVectorEndIsFirstPlusCapacityAndItsBoundIsTheSize()
        {
            IntPtr block = (IntPtr)Block(24);
            std.FixedVector* vector = (std.FixedVector*)block;
            int* fields = (int*)(block + 12);
            Assert.False(Module1.AllocateFixedVector(vector, 0U));
            // 134217728 elements of 32 bytes would need 2^32 bytes, more than a 32-bit size can
            // hold, so the request throws.
            Assert.Throws<InvalidOperationException>(() => Module1.AllocateFixedVector((std.FixedVector*)block, 134217728U));

            // After allocating three elements, last equals first, so the size is 0. end is first +
            // 96, which gives 32 bytes per element.
            Assert.True(Module1.AllocateFixedVector(vector, 3U));
            int first = fields[0];
            Assert.NotEqual(0, first);
            Assert.Equal(first, fields[1]);
            Assert.Equal(first + 96, fields[2]);
            // Element access is bounded by the size, not the capacity, so index 0 throws while the
            // vector is empty.
            Assert.Throws<ArgumentException>(() => Module1.GetFixedVectorElement((std.FixedVector*)block, 0U));
            // With last set to the end, the size becomes 3: index 2 is at first + 2 × 32 = first +
            // 64, and index 3 throws.
            fields[1] = first + 96;
            Assert.Equal(first + 64, (int)Module1.GetFixedVectorElement(vector, 2U));
            Assert.Throws<ArgumentException>(() => Module1.GetFixedVectorElement((std.FixedVector*)block, 3U));

            Module1.ReleaseFixedVector(vector);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { fields[0], fields[1], fields[2] });
        }

        /// <summary>A string record: text inline at +4 below capacity 16, else in a heap block whose address is at +4.</summary>
        static std.StringRecord* Record(string text, byte* at = null)
        {
            // The length sits at +20 and the capacity at +24. Text of up to 15 bytes stays inline
            // next to its terminator. Longer text goes to a heap block, and its capacity is set to
            // its length.
            byte* record = at != null ? at : Block(28);
            // This single-byte encoding turns each character into one byte, so é becomes one byte
            // above 127.
            byte[] bytes = Encoding.GetEncoding(28591).GetBytes(text);
            byte* data = record + 4;
            int capacity = 15;
            if (bytes.Length > 15)
            {
                capacity = bytes.Length;
                data = Block(capacity + 1);
                *(int*)(record + 4) = (int)data;
            }
            for (int i = 0; i < bytes.Length; i++)
                data[i] = bytes[i];
            data[bytes.Length] = 0;
            *(int*)(record + 20) = bytes.Length;
            *(int*)(record + 24) = capacity;
            return (std.StringRecord*)record;
        }

        static string Text(std.StringRecord* record)
        {
            byte* bytes = (byte*)record;
            byte* data = *(int*)(bytes + 24) >= 16 ? (byte*)*(int*)(bytes + 4) : bytes + 4;
            return new string((sbyte*)data, 0, *(int*)(bytes + 20));
        }

        static int Compare(std.StringRecord* record, uint offset, string other)
        {
            // The text gets a trailing zero. The count uint.MaxValue takes the rest of the record
            // from the given offset, and only the sign of the result is kept.
            fixed (byte* text = Encoding.GetEncoding(28591).GetBytes(other + "\0"))
                return Math.Sign(Module1.CompareStringRecord(record, offset, uint.MaxValue, (sbyte*)text, (uint)other.Length));
        }

        [Fact]
        public void StringRecordsCompareAsUnsignedBytesShorterFirstAndMoveAsCopies()
        {
            std.StringRecord* abc = Record("abc");
            // "abc" is longer than its prefix "ab", so it is greater. From offset 1, "bc" is a
            // prefix of "bcd" and is less. From offset 3, both sides are empty and equal.
            Assert.Equal(1, Compare(abc, 0U, "ab"));
            Assert.Equal(-1, Compare(abc, 1U, "bcd"));
            Assert.Equal(0, Compare(abc, 3U, ""));
            // 'c' sorts below the byte for é, which holds only when bytes compare as unsigned.
            Assert.Equal(-1, Compare(abc, 0U, "ab\u00e9"));
            IntPtr record = (IntPtr)abc;
            // Offset 4 is past the length of 3, so the call throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => Module1.CompareStringRecord((std.StringRecord*)record, 4U, 0U, null, 0U));

            std.StringRecord* longer = Record("a text held on the heap, two");
            Assert.Equal(-1, Compare(longer, 0U, "a text held on the heap, twp"));
            Assert.True(Module1.IsStringRecordLess(null, longer, Record("b")));
            Assert.False(Module1.IsStringRecordLess(null, Record("b"), longer));

            byte* source = Block(56), dest = Block(56);
            Record("short", source);
            Record("a text held on the heap, two", source + 28);
            Assert.Equal((IntPtr)(dest + 56), (IntPtr)Module1.MoveStringRecordRange((std.StringRecord*)source, (std.StringRecord*)(source + 56), (std.StringRecord*)dest));
            Assert.Equal("short", Text((std.StringRecord*)dest));
            Assert.Equal(15, *(int*)(dest + 24));
            Assert.Equal("a text held on the heap, two", Text((std.StringRecord*)(dest + 28)));
            // The long record's heap address at +32 differs from the source's, so the destination
            // holds its own copy of the text.
            Assert.NotEqual(*(int*)(source + 32), *(int*)(dest + 32));
        }

        [Fact]
        public void PairsPartitionWithLargerKeysLeftAndReturnTheEqualRun()
        {
            // The keys run from -5 to 5 with many repeats: i = 0 gives -5, and i = 1 gives 37 % 11
            // - 5 = -1.
            int[] keys = Enumerable.Range(0, 50).Select(i => (i * 37) % 11 - 5).ToArray();
            byte* entries = Block(8 * keys.Length);
            for (int i = 0; i < keys.Length; i++)
            {
                // Each element also holds the byte key + 100, which shows that the partition moves
                // both fields together.
                entries[8 * i] = (byte)(keys[i] + 100);
                *(int*)(entries + 8 * i + 4) = keys[i];
            }
            byte* result = Block(8);
            Module1.PartitionPairs((std.PairResult*)result, (std.ElementIb*)entries, (std.ElementIb*)(entries + 8 * keys.Length), default(orvis.Pair_greater));

            // The result's two addresses become element indexes: subtract the base, then divide by
            // 8.
            int low = (*(int*)result - (int)entries) / 8, high = (*(int*)(result + 4) - (int)entries) / 8;
            int[] after = Enumerable.Range(0, keys.Length).Select(i => *(int*)(entries + 8 * i + 4)).ToArray();
            Assert.True(low < high);
            Assert.All(after.Take(low), key => Assert.True(key > after[low]));
            Assert.All(after.Skip(low).Take(high - low), key => Assert.Equal(after[low], key));
            Assert.All(after.Skip(high), key => Assert.True(key < after[low]));
            Assert.Equal(keys.OrderBy(k => k), after.OrderBy(k => k));
            for (int i = 0; i < keys.Length; i++)
                Assert.Equal(after[i] + 100, entries[8 * i]);

            byte* three = Block(24);
            int[] median = { 1, 9, 5 };
            for (int i = 0; i < 3; i++)
                *(int*)(three + 8 * i + 4) = median[i];
            // Under the greater-than order, the three end up in descending order: 9, 5, 1.
            Module1.MedianOfThreePairs((std.ElementIb*)three, (std.ElementIb*)(three + 8), (std.ElementIb*)(three + 16), default(orvis.Pair_greater));
            Assert.Equal(new[] { 9, 5, 1 }, Enumerable.Range(0, 3).Select(i => *(int*)(three + 8 * i + 4)).ToArray());
        }

        [Fact]
        public void MatchingVectorElementNeverMatchesNaNAndTakesMinusZeroForZero()
        {
            // Each vector element is four doubles, 32 bytes long. The twelve values therefore form
            // three elements: (NaN, 0, 0, 0), (1, 2, 3, 4) and (-0, 5, 6, 7).
            double* elements = (double*)Block(96);
            double[] values = { double.NaN, 0, 0, 0, 1, 2, 3, 4, -0.0, 5, 6, 7 };
            for (int i = 0; i < values.Length; i++)
                elements[i] = values[i];
            double* wanted = (double*)Block(32);
            std.VectorElement* first = (std.VectorElement*)elements, last = (std.VectorElement*)(elements + 12);

            wanted[0] = double.NaN;
            // NaN equals nothing, so no element matches and the search returns last.
            Assert.Equal((IntPtr)last, (IntPtr)Module1.FindMatchingVectorElement(first, last, (std.VectorElement*)wanted));
            wanted[0] = 0.0; wanted[1] = 5; wanted[2] = 6; wanted[3] = 7;
            // 0.0 equals -0.0, so the third element, at elements + 8, matches.
            Assert.Equal((IntPtr)(elements + 8), (IntPtr)Module1.FindMatchingVectorElement(first, last, (std.VectorElement*)wanted));
            Assert.Equal((IntPtr)first, (IntPtr)Module1.FindMatchingVectorElement(first, first, (std.VectorElement*)wanted));
        }

        [Fact]
        public void BackwardCopiesEndAtTheirDestinationAndMayOverlap()
        {
            byte* bytes = Block(10);
            for (int i = 0; i < 10; i++)
                bytes[i] = (byte)('0' + i);
            // "012345" is copied so that it ends at offset 8, landing on offsets 2 to 7 over its
            // own source. The result "0101234589" shows that each byte was read before it was
            // overwritten. The return value is the start of the copy.
            Assert.Equal((IntPtr)(bytes + 2), (IntPtr)Module1.CopyBytesRangeBackward(bytes, bytes + 6, bytes + 8));
            Assert.Equal("0101234589", new string((sbyte*)bytes, 0, 10));

            uint* values = (uint*)Block(24);
            for (uint i = 0; i < 6; i++)
                values[i] = i + 1;
            // Values 1, 2 and 3 are copied to end at values + 6, and the call returns the start of
            // the copy, values + 3.
            Assert.Equal((IntPtr)(values + 3), (IntPtr)Module1.CopyUintsRangeBackward(values, values + 3, values + 6));
            Assert.Equal(new uint[] { 1, 2, 3, 1, 2, 3 }, Enumerable.Range(0, 6).Select(i => values[i]).ToArray());
        }
    }
}
