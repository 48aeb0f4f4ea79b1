using GAPAPI;
using Xunit;

namespace zenvoLin.Utility.Tests
{
    public class GapFileNameTests
    {
        [Theory]
        [InlineData("Plant.GAP4", true, false)]
        [InlineData("Plant.gap3", true, false)]
        [InlineData("Plant.GAP4$", true, false)]
        [InlineData("Plant.GAP3$", true, false)]
        [InlineData("Pump.template", false, true)]
        [InlineData("Plant.GAP", false, false)]
        public void File_names_are_told_apart_by_extension(string fileName, bool isProject, bool isTemplate)
        {
            Assert.Equal(isProject, API.IsProjectFileName(fileName));
            Assert.Equal(isTemplate, API.IsTemplateFileName(fileName));
        }
    }
}
