using Xunit;

public class GZipHelperTests
{
	[Fact]
	public void CompressedTextComesBackWithItsLengthPrefix()
	{
		var text = "Profile «Ann» — 1200 gold";
		var packed = GZipHelper.Compress(text);
		Assert.Equal(System.Text.Encoding.UTF8.GetByteCount(text), System.BitConverter.ToInt32(System.Convert.FromBase64String(packed), 0));
		Assert.Equal(text, GZipHelper.Decompress(packed));
	}
}
