/*
 * Checks that BitVol keeps the bits at neighbouring x values apart where they fall in different
 * 32-bit words. getBit is expected to return the bit in its place in the word rather than 0 or 1,
 * and clearing one bit must leave the other set.
 */
using Xunit;
using MathUtil;

namespace MathUtil.Tests
{
   public class BitVolTests
   {
      [Fact]
      public void BitsAcrossAWordBoundarySetAndClear()
      {
         // 40 bits along x are more than one 32-bit word holds.
         BitVol vol = new BitVol(40, 2, 2);

         vol.setBit(31, 1, 1, 1);
         // A nonzero value such as 7 is expected to set the bit.
         vol.setBit(32, 1, 1, 7);

         // x = 31 is the lowest bit of word 0, x = 32 the highest bit of word 1
         Assert.Equal(1u, vol.getBit(31, 1, 1));
         Assert.Equal(0x80000000u, vol.getBit(32, 1, 1));
         Assert.Equal(0u, vol.getBit(30, 1, 1));
         // The same x in the neighbouring y and z must stay clear.
         Assert.Equal(0u, vol.getBit(31, 0, 1));
         Assert.Equal(0u, vol.getBit(31, 1, 0));
         vol.setBit(31, 1, 1, 0);
         Assert.Equal(0u, vol.getBit(31, 1, 1));
         Assert.Equal(0x80000000u, vol.getBit(32, 1, 1));
      }
   }
}
