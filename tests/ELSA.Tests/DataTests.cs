/*
 * Checks two pieces of data logic with no app running: LicenseService's key generators, by the
 * shape of their output, and Mandant's mapping from a type name and its sort order.
 */
using System.Collections.Generic;
using System.Linq;
using ELSA.Data;
using Xunit;

namespace ELSA.Tests
{
	public class LicenseServiceTests
	{
		[Theory]
		[InlineData(LicenseLength.SN16, 4)]
		[InlineData(LicenseLength.SN32, 8)]
		public void AlphaNumericKeyHasGroupsOfFourHexCharacters(LicenseLength length, int groups)
		{
			// SN16 gives 4 hyphen-joined groups of four, 16 characters in all, and SN32 gives 8
			// groups, 32 characters.
			var key = LicenseService.GetSerialKeyAlphaNumaric(length);

			var parts = key.Split('-');
			Assert.Equal(groups, parts.Length);
			Assert.All(parts, p => Assert.Matches("^[0-9A-F]{4}$", p));
		}

		[Fact]
		public void NumericKeyHasExactlyTheRequestedDigits()
		{
			// Each LicenseNumLength value is also the digit count, so the pattern for each member
			// is built from its number.
			foreach (LicenseNumLength length in System.Enum.GetValues(typeof(LicenseNumLength)))
			{
				var key = LicenseService.GetSerialKeyNumaric(length);
				Assert.Matches("^[0-9]{" + (int)length + "}$", key);
			}
		}
	}

	public class MandantTests
	{
		[Theory]
		[InlineData("Agrar", Mandant.MandantType.Agrar)]
		[InlineData("Oeko", Mandant.MandantType.Oeko)]
		[InlineData("Wein", Mandant.MandantType.Wein)]
		[InlineData("Demo", Mandant.MandantType.Unknown)]
		[InlineData(null, Mandant.MandantType.Unknown)]
		public void StringToTypeMapsTheThreeKindsAndNothingElse(string text, Mandant.MandantType expected)
		{
			// Demo and null both give Unknown.
			Assert.Equal(expected, Mandant.StringToType(text));
		}

		[Fact]
		public void MandantsSortByName()
		{
			var list = new List<Mandant> {
				new Mandant(Mandant.MandantType.Wein, "Weingut", "2"),
				new Mandant(Mandant.MandantType.Agrar, "Ackerhof", "3"),
				new Mandant(Mandant.MandantType.Oeko, "Biohof", "1"),
			};
			// The result follows Name, although the types and third arguments are in a different
			// order.
			list.Sort();
			Assert.Equal(new[] { "Ackerhof", "Biohof", "Weingut" }, list.Select(m => m.Name));
		}
	}
}
