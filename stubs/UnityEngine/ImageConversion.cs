// Stand-in for Unity's UnityEngine.ImageConversion: JPEG encoding of a texture's pixels (baseline, 4:4:4,
// flat quantisation, fixed-length Huffman codes) and reading an image's size back.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) { return tex.LoadImage(data, markNonReadable); }
        public static bool LoadImage(this Texture2D tex, byte[] data) { return tex.LoadImage(data, false); }

        public static byte[] EncodeToJPG(this Texture2D tex) { return EncodeToJPG(tex, 75); }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            int w = tex.width, h = tex.height;
            Color[] pixels = tex.GetPixels();
            var o = new MemoryStream();
            o.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }, 0, 20);
            // Quality only sets one flat quantiser for all 64 coefficients, unlike the weighted
            // tables Unity's encoder scales. For example, quality 75 gives q = (100 - 75) / 5 + 1
            // = 6, and quality 100 gives q = 1. The Huffman codes below are also fixed-length
            // rather than fitted to the data. So the bytes and file size differ from what Unity
            // writes, though the result is still a baseline JPEG.
            int q = Mathf.Clamp((100 - Mathf.Clamp(quality, 1, 100)) / 5 + 1, 1, 255);
            // One quantisation table for every component.
            o.Write(new byte[] { 0xFF, 0xDB, 0, 67, 0 }, 0, 5);
            for (int i = 0; i < 64; i++)
                o.WriteByte((byte)q);
            o.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 }, 0, 19);
            // DC: the 12 categories with 4-bit codes; AC: EOB, ZRL and the 160 run/size symbols with 8-bit codes.
            var acSymbols = new List<byte> { 0x00, 0xF0 };
            for (int run = 0; run < 16; run++)
                for (int size = 1; size <= 10; size++)
                    acSymbols.Add((byte)((run << 4) | size));
            WriteTable(o, 0x00, 4, 12, i => (byte)i);
            WriteTable(o, 0x10, 8, acSymbols.Count, i => acSymbols[i]);
            o.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 }, 0, 14);

            var bits = new BitWriter(o);
            int[] zigzag = ZigZag();
            var prevDc = new int[3];
            var block = new float[64];
            for (int by = 0; by < h; by += 8)
            {
                for (int bx = 0; bx < w; bx += 8)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        for (int y = 0; y < 8; y++)
                        {
                            for (int x = 0; x < 8; x++)
                            {
                                // JPEG rows run top down; texture rows bottom up.
                                int px = Math.Min(bx + x, w - 1), py = h - 1 - Math.Min(by + y, h - 1);
                                Color p = pixels.Length > 0 ? pixels[py * w + px] : Color.clear;
                                float r = p.r * 255f, g = p.g * 255f, b = p.b * 255f;
                                float v = c == 0 ? 0.299f * r + 0.587f * g + 0.114f * b
                                        : c == 1 ? -0.168736f * r - 0.331264f * g + 0.5f * b + 128f
                                        : 0.5f * r - 0.418688f * g - 0.081312f * b + 128f;
                                block[y * 8 + x] = v - 128f;
                            }
                        }
                        var coef = new int[64];
                        for (int v = 0; v < 8; v++)
                        {
                            for (int u = 0; u < 8; u++)
                            {
                                double sum = 0;
                                for (int y = 0; y < 8; y++)
                                    for (int x = 0; x < 8; x++)
                                        sum += block[y * 8 + x] * Math.Cos((2 * x + 1) * u * Math.PI / 16) * Math.Cos((2 * y + 1) * v * Math.PI / 16);
                                double cu = u == 0 ? 1 / Math.Sqrt(2) : 1, cv = v == 0 ? 1 / Math.Sqrt(2) : 1;
                                coef[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / q);
                            }
                        }
                        int dc = coef[0];
                        EncodeValue(bits, dc - prevDc[c], 4, s => s);
                        prevDc[c] = dc;
                        int zeros = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int a = coef[zigzag[k]];
                            if (a == 0)
                            {
                                zeros++;
                                continue;
                            }
                            while (zeros > 15)
                            {
                                bits.Write(acSymbols.IndexOf(0xF0), 8);
                                zeros -= 16;
                            }
                            EncodeValue(bits, Mathf.Clamp(a, -1023, 1023), 8, s => acSymbols.IndexOf((byte)((zeros << 4) | s)));
                            zeros = 0;
                        }
                        if (zeros > 0)
                            bits.Write(acSymbols.IndexOf(0x00), 8);
                    }
                }
            }
            bits.Flush();
            o.WriteByte(0xFF);
            o.WriteByte(0xD9);
            return o.ToArray();
        }

        // The symbol (size category) code, then the value's bits.
        static void EncodeValue(BitWriter bits, int value, int codeLength, Func<int, int> code)
        {
            int a = Math.Abs(value), size = 0;
            while (a > 0)
            {
                size++;
                a >>= 1;
            }
            size = Math.Min(size, 11);
            bits.Write(code(size), codeLength);
            if (size > 0)
                bits.Write(value > 0 ? value : value + (1 << size) - 1, size);
        }

        // A Huffman table whose codes are all one length, given in symbol order (canonical codes 0, 1, ...).
        static void WriteTable(Stream o, int classAndId, int length, int count, Func<int, byte> symbol)
        {
            int size = 2 + 1 + 16 + count;
            o.WriteByte(0xFF);
            o.WriteByte(0xC4);
            o.WriteByte((byte)(size >> 8));
            o.WriteByte((byte)size);
            o.WriteByte((byte)classAndId);
            for (int i = 1; i <= 16; i++)
                o.WriteByte((byte)(i == length ? count : 0));
            for (int i = 0; i < count; i++)
                o.WriteByte(symbol(i));
        }

        static int[] ZigZag()
        {
            var order = new int[64];
            int n = 0;
            for (int s = 0; s < 15; s++)
            {
                for (int i = 0; i <= s; i++)
                {
                    int row = s % 2 == 0 ? s - i : i, col = s - row;
                    if (row < 8 && col < 8)
                        order[n++] = row * 8 + col;
                }
            }
            return order;
        }

        sealed class BitWriter
        {
            readonly Stream m_Out;
            int m_Buffer;
            int m_Count;

            public BitWriter(Stream o) { m_Out = o; }

            public void Write(int value, int length)
            {
                for (int i = length - 1; i >= 0; i--)
                {
                    m_Buffer = (m_Buffer << 1) | ((value >> i) & 1);
                    if (++m_Count == 8)
                        Emit();
                }
            }

            void Emit()
            {
                m_Out.WriteByte((byte)m_Buffer);
                if (m_Buffer == 0xFF)
                    m_Out.WriteByte(0);
                m_Buffer = 0;
                m_Count = 0;
            }

            // The last byte is padded with ones.
            public void Flush()
            {
                while (m_Count != 0)
                    Write(1, 1);
            }
        }

        // A JPEG's size, read from its frame header.
        internal static bool JpegSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return false;
            int i = 2;
            while (i + 9 < data.Length)
            {
                if (data[i] != 0xFF)
                    return false;
                byte marker = data[i + 1];
                int length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }
}
