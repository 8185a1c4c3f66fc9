using Xunit;
using ZALRELIN.Device.Symbian;
using SymbianUtilities = ZALRELIN.Device.Symbian.Utilities;

namespace Tests.Part029
{
    public class SymbianPathTests
    {
        [Fact]
        public void APhoneFilePathSplitsIntoTheFolderAndNameTheFileSystemCallsTake()
        {
            SymbianPath file = new SymbianPath(@"E:\Images\Camera\photo1.jpg");
            Assert.Equal("photo1.jpg", file.File);
            Assert.Equal(@"E:\Images\Camera\", file.Folder);
            Assert.Equal(@"E:\Images\Camera\photo1.jpg", file.FullPath);
            Assert.False(file.IsFolder);

            // A trailing backslash names a folder: its own name and the path it sits in.
            SymbianPath folder = new SymbianPath(@"E:\Images\Camera\");
            Assert.True(folder.IsFolder);
            Assert.Equal("Camera", folder.Foldername);
            Assert.Equal(@"E:\Images\", folder.FolderPath);
            Assert.Equal(@"E:\Images\photo1.jpg", SymbianUtilities.PathCombile(@"E:\Images", "photo1.jpg"));
        }

        [Fact]
        public void AMessageNumberMatchesTheContactNumberWithoutItsCountryCode()
        {
            Assert.True(SymbianUtilities.MobileNumberEquals("+8613812345678", "13812345678"));
            Assert.False(SymbianUtilities.MobileNumberEquals("+8613812345678", "13812345679"));
        }
    }
}
