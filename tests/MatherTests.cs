using System;
using TorvoTro.OFE;
using Xunit;

namespace OFE.Tests
{
	public class MatherTests
	{
		[Fact]
		public void TrigonometryWorksInRevolutions()
		{
			// Angles are in revolutions: 0.25 is a quarter turn.
			Assert.Equal(1f, Mather.Sin(0.25f), 4);
			Assert.Equal(-1f, Mather.Cos(0.5f), 4);
			Assert.Equal(1f, Mather.Tan(0.125f), 4);
			Assert.Equal(0.25f, Mather.Asin(1f), 4);
			Assert.Equal(0.5f, Mather.Acos(-1f), 4);
			Assert.Equal(0.125f, Mather.Atan(1f), 4);
			// Y comes first: Atan2(1, 0) points straight up, a quarter turn.
			Assert.Equal(0.25f, Mather.Atan2(1f, 0f), 4);
		}

		[Fact]
		public void WrapClampAndModuloKeepTheirRanges()
		{
			Assert.Equal(10f, Mather.Wrap(370f, 0f, 360f), 3);
			Assert.Equal(330f, Mather.Wrap(-30f, 0f, 360f), 3);
			Assert.Equal(3, Mather.Wrap(-1, 0, 4));
			// The bounds may come in either order. 9 wraps into 2..5 (upper bound excluded) to
			// give 3, and an empty range gives its bound.
			Assert.Equal(3, Mather.Wrap(9, 5, 2));
			Assert.Equal(5, Mather.Wrap(7, 5, 5));
			Assert.Equal(0f, Mather.Clamp(-3f, 0f, 1f));
			Assert.Equal(5f, Mather.Clamp(5f, 10f, 0f));
			Assert.Equal(5, Mather.Clamp(5, 10, 0));
			// The result takes the divisor's sign: -8 gives 2, where C#'s % gives -3.
			Assert.Equal(2, Mather.Modulo(-8, 5));
			Assert.Equal(1.5f, Mather.Modulo(-0.5f, 2f), 4);
			// t is clamped to 0..1, so there is no extrapolation.
			Assert.Equal(20f, Mather.Lerp(10f, 20f, 1.5f));
			Assert.Equal(10f, Mather.Lerp(10f, 20f, -1f));
			Assert.Equal(12.5f, Mather.Lerp(10f, 20f, 0.25f));
		}

		[Fact]
		public void HexConversionsReadPrefixesAndRefuseTheRest()
		{
			Assert.Equal(255L, Mather.ConvertHexStringToInt("#FF"));
			Assert.Equal(31L, Mather.ConvertHexStringToInt("0x1f"));
			Assert.Equal(511L, Mather.ConvertHexStringToLong("01ff"));
			// The Int version is 32-bit, so ffffffff becomes -1. The Long version reads the same
			// digits as 4294967295.
			Assert.Equal(-1L, Mather.ConvertHexStringToInt("ffffffff"));
			Assert.Equal(4294967295L, Mather.ConvertHexStringToLong(" ffffffff "));
			Assert.Equal(0L, Mather.ConvertHexStringToInt("   "));
			Assert.Throws<FormatException>(() => Mather.ConvertHexStringToInt("xyz"));
			// Nine digits overflow 32 bits, which counts as a format error.
			Assert.Throws<FormatException>(() => Mather.ConvertHexStringToInt("123456789"));
			Assert.Throws<FormatException>(() => Mather.ConvertHexStringToLong("#g1"));
		}
	}
}
