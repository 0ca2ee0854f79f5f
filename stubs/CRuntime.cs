/* CRuntime.cs
 * Stand-in for the C runtime that Module1 calls: the heap behind new/delete, memmove_s, the stdio calls
 * (handed on to libc) and the invalid-parameter handler. Module1 keeps addresses in 32-bit fields, so
 * every block comes from the low 2 GB of the address space (../shared/native-layouts.md).
 */

#region Using Directives
using System;
using System.Runtime.InteropServices;
#endregion

/// <summary>The C runtime's FILE; only ever handled through a pointer.</summary>
internal struct _iobuf { }

internal partial class Module1
{
    const int ProtReadWrite = 3;                 // PROT_READ | PROT_WRITE
    const int MapPrivateAnonymous = 0x22;        // MAP_PRIVATE | MAP_ANONYMOUS
    const int MapFixedNoReplace = 0x100000;      // MAP_FIXED_NOREPLACE
    const long HeapFirst = 0x10000000;
    const long HeapEnd = 0x80000000;
    const int BlockHeader = 16;                  // the block's mapped length, kept in front of it

    static readonly object heapLock = new object();
    static long nextBlock = HeapFirst;

    [DllImport("libc", EntryPoint = "mmap")]
    static extern IntPtr libc_mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
    [DllImport("libc", EntryPoint = "munmap")]
    static extern int libc_munmap(IntPtr addr, UIntPtr length);
    [DllImport("libc", EntryPoint = "memmove")]
    static extern unsafe void* libc_memmove(void* dest, void* src, UIntPtr count);
    [DllImport("libc", EntryPoint = "setvbuf")]
    static extern unsafe int libc_setvbuf(_iobuf* file, sbyte* buffer, int mode, UIntPtr size);
    [DllImport("libc", EntryPoint = "fclose")]
    static extern unsafe int libc_fclose(_iobuf* file);
    [DllImport("libc", EntryPoint = "fputc")]
    static extern unsafe int libc_fputc(int character, _iobuf* file);
    [DllImport("libc", EntryPoint = "fflush")]
    static extern unsafe int libc_fflush(_iobuf* file);

    /// <summary>
    /// One mapping per block at a hint address below 2 GB. MAP_FIXED_NOREPLACE refuses a hint that is
    /// taken, and a kernel that ignores the flag may place the block elsewhere: either way the search
    /// steps on, starting over from the bottom once when it reaches 2 GB, so freed ranges are reused.
    /// </summary>
    internal static unsafe void* @new(uint size)
    {
        long length = ((long)size + BlockHeader + 4095) & ~4095L;
        lock (heapLock)
        {
            bool restarted = false;
            while (true)
            {
                if (nextBlock + length > HeapEnd)
                {
                    if (restarted) throw new OutOfMemoryException();
                    nextBlock = HeapFirst;
                    restarted = true;
                }
                IntPtr wanted = (IntPtr)nextBlock;
                nextBlock += length;
                IntPtr block = libc_mmap(wanted, (UIntPtr)(ulong)length, ProtReadWrite, MapPrivateAnonymous | MapFixedNoReplace, -1, IntPtr.Zero);
                if (block == wanted)
                {
                    *(long*)block = length;
                    return (byte*)block + BlockHeader;
                }
                if (block != (IntPtr)(-1)) libc_munmap(block, (UIntPtr)(ulong)length);
            }
        }
    }

    internal static unsafe void delete(void* block)
    {
        if (block == null) return;
        byte* start = (byte*)block - BlockHeader;
        libc_munmap((IntPtr)start, (UIntPtr)(ulong)(*(long*)start));
    }

    internal static unsafe void delete(int block)
    {
        delete((void*)(uint)block);
    }

    internal static unsafe void delete(uint block)
    {
        delete((void*)block);
    }

    /// <summary>Copies count bytes, overlapping or not; more than destSize is an invalid parameter.</summary>
    internal static unsafe int memmove_s(void* dest, uint destSize, void* src, uint count)
    {
        if (count == 0) return 0;
        if (dest == null || src == null || destSize < count) _invalid_parameter_noinfo();
        libc_memmove(dest, src, (UIntPtr)count);
        return 0;
    }

    /// <summary>Takes the x86 runtime's modes (full 0, line 0x40, none 4) and passes glibc's (0, 1, 2).</summary>
    internal static unsafe int setvbuf(_iobuf* file, sbyte* buffer, int mode, uint size)
    {
        int glibcMode = mode == 0x40 ? 1 : mode == 4 ? 2 : 0;
        return libc_setvbuf(file, buffer, glibcMode, (UIntPtr)size);
    }

    internal static unsafe int fclose(_iobuf* file)
    {
        return libc_fclose(file);
    }

    internal static unsafe int fputc(int character, _iobuf* file)
    {
        return libc_fputc(character, file);
    }

    internal static unsafe int fflush(_iobuf* file)
    {
        return libc_fflush(file);
    }

    internal static void _invalid_parameter_noinfo()
    {
        throw new ArgumentException("Invalid parameter passed to a C runtime function.");
    }
}
