/*
 * Checks AssetBundleDictionary.RegisterList, after InitializeDeviceBranch, on a plain
 * comma-separated list and on one headed "Format:1", through what Find then gives. The checks
 * cover a name given under two branches, a malformed line part way through, and an entry under an
 * unknown branch.
 */
using Xunit;

/// <summary>
/// The bundle list in both of its formats, registered through AssetBundleDictionary.
/// </summary>
[Collection("Game")]
public class AssetBundleListTest
{
	static AssetBundleDictionary NewDictionary()
	{
		var dictionary = new AssetBundleDictionary();
		dictionary.InitializeDeviceBranch();
		return dictionary;
	}

	[Fact]
	public void LegacyListPrefersTheDeviceBranchInEitherOrder()
	{
		var dictionary = NewDictionary();
		// The same file is listed under "o/" with version 4 and under "_/" with version 3. The
		// "o/" entry wins here even though it comes first.
		dictionary.RegisterList("o/ModelHead01.bytes,4,0\n_/ModelHead01.bytes,3,0\nSoundCommon.se,2,1\n");

		AssetBundleHandle head = dictionary.Find("ModelHead01.bytes");
		Assert.True(head.Registered);
		Assert.Equal(4, head.Version);
		Assert.EndsWith("o/ModelHead01.bytes", head.Path);
		Assert.Equal(2, dictionary.Find("SoundCommon.se").Version);
	}

	[Fact]
	public void LegacyListStopsAtTheFirstMalformedLineInSortedOrder()
	{
		var dictionary = NewDictionary();
		// In sorted order Alpha.se comes before Broken, and Broken before SoundCommon.se. So
		// Alpha.se is registered, and reading stops before SoundCommon.se.
		dictionary.RegisterList("SoundCommon.se,2,1\nBroken,1\nAlpha.se,1,0\n");

		Assert.NotNull(dictionary.Find("Alpha.se"));
		Assert.Null(dictionary.Find("SoundCommon.se"));
	}

	[Fact]
	public void FormattedListRegistersKnownBranchesOnly()
	{
		var dictionary = NewDictionary();
		dictionary.RegisterList("Format:1\nv3/a/_/ModelBody01.bytes,5\nv3/a/x/Other.bytes,1\n");

		AssetBundleHandle body = dictionary.Find("ModelBody01.bytes");
		Assert.Equal(5, body.Version);
		// In this format the registered path gains a "!" before the file name. The "x" branch is
		// not one the dictionary knows, so Other.bytes is not found.
		Assert.Equal("v3/a/_/!ModelBody01.bytes", body.Path);
		Assert.Null(dictionary.Find("Other.bytes"));
	}
}
