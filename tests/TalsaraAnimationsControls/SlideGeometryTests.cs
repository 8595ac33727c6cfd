using System.Windows;
using Talsara.Animations.Controls;
using Xunit;

namespace Lie.Tests.TalsaraAnimationsControls
{
    // The presenters themselves are WPF controls (no PresentationFramework under Mono); the offsets
    // both of them slide by come from PositionHelper, which needs only WindowsBase.
    public class SlideGeometryTests
    {
        [Fact]
        public void IncomingViewWaitsOneControlSizeAwayOnTheSideOppositeToTheSlide()
        {
            Assert.Equal(new Vector(800, 0), PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection.Left, 800, 600));
            Assert.Equal(new Vector(-800, 0), PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection.Right, 800, 600));
            Assert.Equal(new Vector(0, 600), PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection.Up, 800, 600));
            Assert.Equal(new Vector(0, -600), PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection.Down, 800, 600));
            Assert.Equal(new Vector(0, 0), PositionHelper.GetAbsoluteVectorForOffScreenControl(SlideDirection.None, 800, 600));
        }
    }
}
