namespace MathUtil
{
    /// <summary>
    /// Stores a one-bit-per-voxel mask in one 2D word array per z slice. Along x, 32 voxels are
    /// packed into each uint.
    /// </summary>
    public class BitVol
    {
        // bit vol is stored dependent on its dimensions. the array consist of composites of bits over the dimension X

        // the bit vol can contain any information as a characteristic function presence or absence has to be encoded for certain iso values (segmentatio results)

        // other data like distance maps have to be stored in extra images


        private uint[][,] vol;

        public int xDim;

        public int yDim;

        public int zDim;

        public int[] Dims { get { return new int[] { xDim, yDim, zDim }; } }

        /// <summary>
        /// The row width is rounded up to whole words, plus one spare word. For example, xDim 40
        /// gives 2+1=3 words.
        /// </summary>
        public int wordsPerRow;

        public BitVol(int xDim, int yDim, int zDim)
        {
            this.xDim = xDim;
            this.yDim = yDim;
            this.zDim = zDim;
            allocByteData();
        }

        private void allocByteData()
        {
            this.wordsPerRow = (this.xDim + 31) / 32 + 1;

            this.vol = new uint[this.zDim][,];

            for (int z = 0; z < this.zDim; z++)
            {
                this.vol[z] = new uint[this.yDim, this.wordsPerRow];
            }
        }

        /// <summary>
        /// Returns the bit still in its own position within the word, not 0 or 1. Callers should
        /// test the result for nonzero. Only x is range-checked against the row width, and an x
        /// past that width reads as 0.
        /// </summary>
        public uint getBit(int x, int y, int z)
        {
            int iword = x / 32; // division by 32
            if (iword < this.wordsPerRow)
            {
                uint word = this.vol[z][y, iword];
                int ibit = x % 32;
                // Bits are stored from the most significant end, so x%32 == 0 maps to bit 31 of
                // the word.
                return 2147483648u >> ibit & word;
            }
            return 0;
        }


        /// <summary>
        /// Any nonzero val sets the bit and only 0 clears it. An x past the row width is ignored
        /// without any error.
        /// </summary>
        public void setBit(int x, int y, int z, uint val)
        {
            int iword = x / 32; // division by 32
            
            if (iword < this.wordsPerRow)
            {
                uint word = this.vol[z][y, iword];
                int ibit = x % 32;     // x mod 32

                // This mask matches the bit that getBit reads. Shifting 1 left by 31-ibit selects
                // the same bit as shifting 2^31 right by ibit.
                uint wordMask = ((uint)1 << (32 - ibit - 1));

                if (val == 0)
                {
                    this.vol[z][y, iword] = (word & (~wordMask));
                }
                else
                {
                    this.vol[z][y, iword] = (word | wordMask);
                }
            }
        }
    }
}
