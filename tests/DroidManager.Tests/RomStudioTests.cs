/*
 * Checks the size helpers in RepeatedFunctions: 999999 gives 976 KB and 3145728 gives 3 MB, the
 * integer quotients by 1024 and by 1024 squared.
 */
using DroidManager.Custom_Rom_Studio;
using Xunit;

namespace DroidManager.Tests
{
    public class RomStudioTests
    {
        [Fact]
        public void FileTotalSizePicksTheUnitFromTheDigitCount()
        {
            RepeatedFunctions.FileTotalSize(out string unit, out long size, "999999");
            Assert.Equal(" KB", unit);
            Assert.Equal(976, size);
            RepeatedFunctions.FileTotalSaved(out unit, out size, "3145728");
            Assert.Equal(" MB From", unit);
            Assert.Equal(3, size);
        }
    }
}
