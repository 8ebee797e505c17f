// Stands in for the native ORPNGObject plug-in: decodes palette PNGs (1/2/4/8-bit, tRNS) into index, ARGB32 palette and ARGB4444 bytes.
using System;
using System.IO;
using System.IO.Compression;

public class ORPNGObject
{
    byte[] m_indices;   // one palette index per pixel, bottom row first (Unity texture order)
    byte[] m_palette;   // 256 entries x A,R,G,B

    public bool isPalette { get; private set; }
    public int width { get; private set; }
    public int height { get; private set; }

    ORPNGObject() { }

    public static string GetVersion()
    {
        return "ORPNG stand-in 1.0";
    }

    // Never returns null: unreadable data gives an object with isPalette false and size 0.
    public static ORPNGObject Open(byte[] data)
    {
        var png = new ORPNGObject();
        try
        {
            png.Decode(data);
        }
        catch (Exception)
        {
            png.isPalette = false;
            png.width = 0;
            png.height = 0;
            png.m_indices = null;
            png.m_palette = null;
        }
        return png;
    }

    public byte[] ReadPalette()
    {
        return m_palette != null ? (byte[])m_palette.Clone() : new byte[256 * 4];
    }

    public byte[] ReadPixels()
    {
        return m_indices != null ? (byte[])m_indices.Clone() : new byte[0];
    }

    // Unity's raw ARGB4444: little-endian 16-bit values, A in bits 12-15, then R, G, B.
    public byte[] ReadPixelsARGB16()
    {
        if (m_indices == null || m_palette == null) return new byte[0];
        var result = new byte[m_indices.Length * 2];
        for (int i = 0; i < m_indices.Length; i++)
        {
            int p = m_indices[i] * 4;
            int a = m_palette[p] >> 4, r = m_palette[p + 1] >> 4, g = m_palette[p + 2] >> 4, b = m_palette[p + 3] >> 4;
            result[i * 2] = (byte)((g << 4) | b);
            result[i * 2 + 1] = (byte)((a << 4) | r);
        }
        return result;
    }

    public void Close()
    {
        m_indices = null;
        m_palette = null;
    }

    static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

    void Decode(byte[] data)
    {
        if (data == null || data.Length < 8) return;
        for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return;

        int w = 0, h = 0, depth = 0, colourType = -1, interlace = 0;
        byte[] plte = null, trns = null;
        var idat = new MemoryStream();
        int pos = 8;
        while (pos + 8 <= data.Length)
        {
            int length = ReadInt(data, pos);
            string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
            if (length < 0 || pos + 12L + length > data.Length) throw new InvalidDataException("chunk overruns data");
            int body = pos + 8;
            if (type == "IHDR")
            {
                w = ReadInt(data, body);
                h = ReadInt(data, body + 4);
                depth = data[body + 8];
                colourType = data[body + 9];
                interlace = data[body + 12];
            }
            else if (type == "PLTE") plte = Slice(data, body, length);
            else if (type == "tRNS") trns = Slice(data, body, length);
            else if (type == "IDAT") idat.Write(data, body, length);
            else if (type == "IEND") break;
            pos = body + length + 4;
        }
        if (colourType < 0 || w <= 0 || h <= 0) throw new InvalidDataException("no image header");

        width = w;
        height = h;
        if (colourType != 3) return;
        if (depth != 1 && depth != 2 && depth != 4 && depth != 8) throw new InvalidDataException("bad bit depth");
        if (plte == null) throw new InvalidDataException("no palette");
        if ((long)w * h > int.MaxValue) throw new InvalidDataException("image too large");

        idat.Position = 0;
        byte[] raw;
        using (var z = new ZLibStream(idat, CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            z.CopyTo(output);
            raw = output.ToArray();
        }

        var pixels = new byte[w * h];
        int offset = 0;
        if (interlace == 0)
        {
            offset = ReadPass(raw, offset, pixels, w, h, depth, 0, 0, 1, 1);
        }
        else
        {
            int[] startX = { 0, 4, 0, 2, 0, 1, 0 }, startY = { 0, 0, 4, 0, 2, 0, 1 };
            int[] stepX = { 8, 8, 4, 4, 2, 2, 1 }, stepY = { 8, 8, 8, 4, 4, 2, 2 };
            for (int p = 0; p < 7; p++)
                offset = ReadPass(raw, offset, pixels, w, h, depth, startX[p], startY[p], stepX[p], stepY[p]);
        }

        var palette = new byte[256 * 4];
        int count = Math.Min(256, plte.Length / 3);
        for (int i = 0; i < count; i++)
        {
            palette[i * 4] = trns != null && i < trns.Length ? trns[i] : (byte)255;
            palette[i * 4 + 1] = plte[i * 3];
            palette[i * 4 + 2] = plte[i * 3 + 1];
            palette[i * 4 + 3] = plte[i * 3 + 2];
        }

        m_indices = pixels;
        m_palette = palette;
        isPalette = true;
    }

    // Unfilters one (sub-)image and writes its indices into pixels, flipped so the PNG's bottom row comes first.
    static int ReadPass(byte[] raw, int offset, byte[] pixels, int w, int h, int depth, int x0, int y0, int dx, int dy)
    {
        int pw = (w - x0 + dx - 1) / dx, ph = (h - y0 + dy - 1) / dy;
        if (pw <= 0 || ph <= 0) return offset;
        int stride = (pw * depth + 7) / 8;
        int bpp = Math.Max(1, depth / 8);
        var prev = new byte[stride];
        var line = new byte[stride];
        for (int row = 0; row < ph; row++)
        {
            if (offset + 1 + stride > raw.Length) throw new InvalidDataException("image data too short");
            int filter = raw[offset];
            Buffer.BlockCopy(raw, offset + 1, line, 0, stride);
            offset += 1 + stride;
            for (int i = 0; i < stride; i++)
            {
                int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 0: add = 0; break;
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) >> 1; break;
                    case 4: add = Paeth(a, b, c); break;
                    default: throw new InvalidDataException("bad filter type");
                }
                line[i] = (byte)(line[i] + add);
            }
            int y = h - 1 - (y0 + row * dy);
            int mask = (1 << depth) - 1;
            for (int col = 0; col < pw; col++)
            {
                int bit = col * depth;
                int value = (line[bit >> 3] >> (8 - depth - (bit & 7))) & mask;
                pixels[y * w + x0 + col * dx] = (byte)value;
            }
            var swap = prev; prev = line; line = swap;
        }
        return offset;
    }

    static int Paeth(int a, int b, int c)
    {
        int p = a + b - c;
        int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
        if (pa <= pb && pa <= pc) return a;
        return pb <= pc ? b : c;
    }

    static int ReadInt(byte[] data, int pos)
    {
        return (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
    }

    static byte[] Slice(byte[] data, int start, int length)
    {
        var result = new byte[length];
        Buffer.BlockCopy(data, start, result, 0, length);
        return result;
    }
}
