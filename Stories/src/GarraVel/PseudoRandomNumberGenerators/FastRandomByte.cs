/*
 * Produces a byte sequence from two byte seeds by shift-and-xor mixing of s, folding in counter a,
 * which increments on every call.
 */
namespace GarraVel.PseudoRandomNumberGenerators
{
	public class FastRandomByte
	{
		byte s;
		byte a;
		
		public FastRandomByte()
		{
			
		}
		
		public FastRandomByte(byte seedA, byte seedB)
		{
			SetSeed(seedA, seedB);
		}
		
		public void SetSeed(byte seedA, byte seedB)
		{
			this.s = seedA;
			this.a = seedB;
		}
		
		public byte GetNext()
		{
			this.s ^= (byte)(this.s << 3);
			this.s ^= (byte)(this.s >> 5);
			this.s = (byte)(this.s ^ (this.a ++ >> 2));
			return s;
		}
	}
}
