/*
 * Tests the in-memory side of the window list without enumerating real windows. They cover the
 * name ordering used by Sort, the counts returned by Add and RemoveLast, the ValidData flags kept
 * in step with entries, out-of-range indexer behaviour, and ClearData leaving the class filter in
 * place.
 */
using System.Collections.Generic;
using nsCyriVel;
using Xunit;

namespace CyriVel.Tests
{
	public class EnumWindowsDataTests
	{
		[Fact]
		public void CompareOrdersNullBeforeEmptyBeforeNames()
		{
			// Compare is called on an instance, so a default entry serves as the comparer.
			EnumWindowsOneData tyComparer = new EnumWindowsOneData();
			EnumWindowsOneData[] atyData = {
				new EnumWindowsOneData { Name = null },
				new EnumWindowsOneData { Name = "" },
				new EnumWindowsOneData { Name = "A" },
				new EnumWindowsOneData { Name = "B" },
			};

			// Each adjacent pair is checked in both directions and against itself, so null < "" <
			// "A" < "B" must hold strictly.
			for ( int i = 0; i < atyData.Length - 1; i++ )
			{
				Assert.True(tyComparer.Compare(atyData[i], atyData[i + 1]) < 0);
				Assert.True(tyComparer.Compare(atyData[i + 1], atyData[i]) > 0);
				Assert.Equal(0, tyComparer.Compare(atyData[i], atyData[i]));
			}
		}

		[Fact]
		public void SortOrdersAddedEntriesByName()
		{
			EnumWindows tyEnum = new EnumWindows();
			foreach ( string szName in new[] { "Gamma", "Alpha", "Beta" } )
				tyEnum.Add(new EnumWindowsOneData(szName, "", System.IntPtr.Zero, System.IntPtr.Zero));

			// Gamma, added first, is marked invalid. After sorting Gamma is last, so the flags
			// must follow their entries and become true, true, false.
			tyEnum.ValidData[0] = false;

			Assert.True(tyEnum.Sort());
			Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, tyEnum.Data.ConvertAll(x => x.Name));
			Assert.Equal(new List<bool> { true, true, false }, tyEnum.ValidData);
		}

		[Fact]
		public void AddAndRemoveLastReturnTheNewCount()
		{
			EnumWindows tyEnum = new EnumWindows();

			// Removing from an empty list returns 0 and leaves ErrorMessage empty.
			Assert.Equal(0, tyEnum.RemoveLast());
			Assert.Equal(1, tyEnum.Add(new EnumWindowsOneData()));
			Assert.Equal(2, tyEnum.Add(new EnumWindowsOneData()));
			Assert.Equal(new List<bool> { true, true }, tyEnum.ValidData);
			Assert.Equal(1, tyEnum.RemoveLast());
			Assert.Single(tyEnum.ValidData);
			Assert.Equal("", tyEnum.ErrorMessage);
		}

		[Fact]
		public void IndexerOutOfRangeGivesDefaultAndIgnoresWrite()
		{
			EnumWindows tyEnum = new EnumWindows();
			tyEnum.Add(new EnumWindowsOneData { Name = "only" });

			// Writes one past the end and at -1 are dropped without an exception, so the count
			// stays 1.
			tyEnum[1] = new EnumWindowsOneData { Name = "ignored" };
			tyEnum[-1] = new EnumWindowsOneData { Name = "ignored" };

			Assert.Equal(1, tyEnum.DataCount);
			Assert.Equal("only", tyEnum[0].Name);
			// Out-of-range reads return a default entry, whose Name is empty and Width is 100.
			Assert.Equal("", tyEnum[1].Name);
			Assert.Equal(100, tyEnum[-1].Width);
		}

		[Fact]
		public void ClearDataKeepsTheClassFilter()
		{
			EnumWindows tyEnum = new EnumWindows();
			tyEnum.Add(new EnumWindowsOneData());
			tyEnum.ValidClassNameList.Add("SomeClass");

			tyEnum.ClearData();

			Assert.Equal(0, tyEnum.DataCount);
			Assert.Empty(tyEnum.ValidData);
			// ClearData empties the entries and their flags, but the filter list survives for the
			// next run.
			Assert.Equal(new List<string> { "SomeClass" }, tyEnum.ValidClassNameList);
		}
	}
}
