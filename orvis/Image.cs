/* Image.cs */

namespace orvis
{
    /// <summary>
    /// An 8-bit gray image, row by row. The segmenter allocates it in native memory, the pixels right
    /// after these fields, and frees it.
    /// </summary>
    internal unsafe struct Image
    {
        internal int width;
        internal int height;
        internal byte* pixels;
    }
}
