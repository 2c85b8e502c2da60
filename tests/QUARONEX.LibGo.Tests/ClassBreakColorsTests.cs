using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.Tests;

// Class break colours sampled from a colour ramp.
public class ClassBreakColorsTests
{
    // A single class takes the start of the ramp (entries are stored blue, green, red, alpha).
    [Fact]
    public void CreateClassColors_OneClassTakesRampStart()
    {
        var ramp = new ColorRamp([0, 0, 255, 255, 255, 0, 0, 255]);
        var settings = new ClassBreakColorsSettings(0, 10);

        settings.CreateClassColors(1, "RedToBlue", ramp);

        Assert.Equal(new ARGB(255, 255, 0, 0), Assert.Single(settings.Colors).Color);
    }
}
