/*
 * Builds a two-level lookup table for canonical Huffman codes from per-symbol code lengths, and
 * decodes symbols with it. CountCodeLengths derives each length's first code and the table size.
 * BuildTable then fills a 512-slot first level, indexed by 9 reversed bits, plus subtables for
 * longer codes. The static constructor prepares the fixed DEFLATE literal and distance trees.
 */
using System;
namespace System {
    internal class DecompressorHuffmanTree
    {
        /// <summary>
        /// Code lengths must lie in 0..maxBitLength, since they index arrays of maxBitLength + 1
        /// entries.
        /// </summary>
        private static int maxBitLength;
        /// <summary>
        /// A non-negative entry holds (symbol &lt;&lt; 4) | length. A negative entry holds the
        /// negated subtable start above the low 4 bits, and those bits give the longest length
        /// under that 9-bit prefix.
        /// </summary>
        private short[] tree;
        private static DecompressorHuffmanTree defaultLiteralTree;
        private static DecompressorHuffmanTree defaultDistanceTree;
        static DecompressorHuffmanTree()
        {
            maxBitLength = 15;
            try {
                // The lengths are 144 of 8 bits, 112 of 9, 24 of 7 and 8 of 8. All are 9 bits or
                // fewer, so treeSize stays 512 with no subtables.
                byte[] codeLengths = new byte[288];
                int i = 0;
                while (i < 144) {
                    codeLengths[i++] = 8;
                }
                while (i < 256) {
                    codeLengths[i++] = 9;
                }
                while (i < 280) {
                    codeLengths[i++] = 7;
                }
                while (i < 288) {
                    codeLengths[i++] = 8;
                }
                defaultLiteralTree = new DecompressorHuffmanTree(codeLengths);
                codeLengths = new byte[32];
                i = 0;
                while (i < 32) {
                    codeLengths[i++] = 5;
                }
                defaultDistanceTree = new DecompressorHuffmanTree(codeLengths);
            }
            catch (System.Exception e) {
                throw new System.Exception("DecompressorHuffmanTree: fixed trees generation failed", e);
            }
        }

        public DecompressorHuffmanTree(byte[] codeLengths)
        {
            BuildTree(codeLengths);
        }

        /// <summary>
        /// Codes are kept left-aligned in 16 bits, each length-c code adding 1 &lt;&lt; (16 - c),
        /// so a complete set ends at 65536. For lengths of 10 and up, each newly reached 9-bit
        /// prefix adds 2^(c-9) entries. For example, one 10-bit code starting at 0xFFC0 masks to
        /// 0xFF80..0x10000, adding 128 &gt;&gt; 6 = 2.
        /// </summary>
        private int CountCodeLengths(int[] blCount, int[] nextCode, byte[] codeLengths, out int treeSize)
        {
            int code = 0;
            treeSize = 512;
            for (int i = 0; i < codeLengths.Length; i++) {
                int c = codeLengths[i];
                if (c > 0) {
                    blCount[c]++;
                }
            }
            for (int c = 1; c <= maxBitLength; c++) {
                nextCode[c] = code;
                code += blCount[c] << (16 - c);
                if (c >= 10) {
                    int low = nextCode[c] & 130944;
                    int high = code & 130944;
                    treeSize += (high - low) >> (16 - c);
                }
            }
            return code;
        }

        /// <summary>
        /// Walks back from the end code, longest lengths first, stepping one 9-bit prefix (128) at
        /// a time. Each range stops below a prefix already claimed, so a shared prefix keeps the
        /// longest length.
        /// </summary>
        private short[] BuildTable(int[] blCount, int[] nextCode, byte[] codeLengths, int code, int treeSize)
        {
            short[] table = new short[treeSize];
            int pointer = 512;
            int step = 128;

            for (int c = maxBitLength; c >= 10; c--) {
                int low = code & 130944;
                code -= blCount[c] << (16 - c);
                int high = code & 130944;
                for (int i = high; i < low; i += step) {
                    table[BitReverser.BitReverse(i)] = (short) ((-pointer<<4) | c);
                    pointer += 1 << (c - 9);
                }
            }

            for (int i = 0; i < codeLengths.Length; i++) {
                int c = codeLengths[i];
                if (c == 0) {
                    continue;
                }
                code = nextCode[c];
                // Codes are matched least-significant bit first, so the reversed code sits in the
                // low c bits.
                int revCode = BitReverser.BitReverse(code);
                if (c <= 9) {
                    // A short code fills every first-level slot whose low c bits match; a 7-bit
                    // code fills 4 slots, 128 apart.
                    do {
                        table[revCode] = (short) ((i<<4)|c);
                        revCode += 1 << c;
                    } while (revCode < 512);
                }
                else {
                    // The pointer entry at the low 9 bits gives the subtable start and size; the
                    // bits above 9 select slots within it.
                    int li = table[revCode & 511];
                    int limit = 1 << (li & 15);
                    li = -(li >> 4);
                    do {
                        table[li | (revCode >> 9)] = (short) ((i<<4)|c);
                        revCode += 1 << c;
                    } while (revCode < limit);
                }
                nextCode[c] = code + (1 << (16 - c));
            }
            return table;
        }

        private void BuildTree(byte[] codeLengths)
        {
            int[] blCount = new int[maxBitLength + 1];
            int[] nextCode = new int[maxBitLength + 1];
            int treeSize;
            int code = CountCodeLengths(blCount, nextCode, codeLengths, out treeSize);
            tree = BuildTable(blCount, nextCode, codeLengths, code, treeSize);
        }

        /// <summary>
        /// Each symbol takes one 9-bit lookup, or a second one for pointer entries. When c_FJM
        /// returns a negative value, the c_ZHM count is used instead, and -1 comes back if the
        /// entry is a pointer or needs more bits than that count.
        /// </summary>
        public int DecodeSymbol(c_W3 input)
        {
            int c;
            int li;
            int subtree;
            int bits;
            int available;
            if ((c = input.c_FJM(9)) >= 0) {
                short se = tree[c];
                li = se;
                if (se >= 0) {
                    input.c_HJM(li&15);
                    return li>>4;
                }
                subtree = -(li>>4);
                bits = li&15;
                if ((c = input.c_FJM(bits)) < 0) {
                    available = input.c_ZHM;
                    c = input.c_FJM(available);
                    li = tree[subtree|(c>>9)];
                    if ((li&15) <= available) {
                        input.c_HJM(li & 15);
                        return li >> 4;
                    }
                    else {
                        return -1;
                    }
                }
                li = tree[subtree|(c>>9)];
                input.c_HJM(li&15);
                return li>>4;
            }
            int availableBits = input.c_ZHM;
            c = input.c_FJM(availableBits);
            li = tree[c];
            if (li >= 0 && (li&15) <= availableBits) {
                input.c_HJM(li&15);
                return li>>4;
            }
            return -1;
        }

        public static DecompressorHuffmanTree DefaultLiteralTree
        {
            get
            {
                return defaultLiteralTree;
            }
        }

        public static DecompressorHuffmanTree DefaultDistanceTree
        {
            get
            {
                return defaultDistanceTree;
            }
        }
    }
}
