/*
 * Checks the text loader and Normalize on the sample part: the ribbons, connections, thickness and
 * evaluated arguments read from the sample, the -1..1 box after normalising, the message each kind
 * of malformed text raises, and the refusal of a last form that is not a BEVELPART.
 */
using System;
using Xunit;

namespace Beveled.Tests
{
    public class LoaderTests
    {
        [Fact]
        public void SampleLoadsRibbonsConnectionsAndThickness()
        {
            BevelPart part = Sample.Load();
            Assert.Equal(10, part.Thickness);
            Assert.Equal(2, part.Ribbons.Count);
            Assert.Equal(8, part.Ribbons[0].Connections.Count);
            Assert.Equal(4, part.Ribbons[1].Connections.Count);
            Assert.Equal(8, part.Ribbons[0].Top.Points.Count);
            Assert.True(part.Ribbons[1].Bottom.Closed);
            // (CONNECTION (/ 40 LT) (/ 40 LB)): arguments are evaluated.
            Assert.Equal(40 / 271.4159, part.Ribbons[0].Connections[0].TopParam, 9);
            // The bottom parameter is the same 40, but divided by the bottom outline's length of
            // 302.8319 instead of the top's 271.4159.
            Assert.Equal(40 / 302.8319, part.Ribbons[0].Connections[0].BottomParam, 9);
        }

        [Fact]
        public void NormalizeCentresAndScalesIntoMinusOneToOne()
        {
            // 100 x 60 plate: scale 2/100, so x spans -1..1, plan y -0.6..0.6 becomes z, and
            // thickness 10 becomes 0.2 around y = 0.
            BevelPart part = Sample.Load().Normalize();
            Assert.Equal(0.2, part.Thickness, 9);
            var min = part.GetMinPoint();
            var max = part.GetMaxPoint();
            Assert.Equal(-1, min.x, 6);
            Assert.Equal(1, max.x, 6);
            // Half of the 0.2 thickness lies on each side of y = 0.
            Assert.Equal(-0.1, min.y, 6);
            Assert.Equal(0.1, max.y, 6);
            Assert.Equal(-0.6, min.z, 6);
            Assert.Equal(0.6, max.z, 6);
        }

        [Theory]
        [InlineData("(BEVELPART 1 (RIBBON (POLY (POINT 0 0)) (POLY)))", "Too few arguments")]
        [InlineData("(BEVELPART 1 (RIBBON (POLY (POINT 0 0 0 0)) (POLY)))", "Too many arguments")]
        [InlineData("(BEVELPART 1 (RIBBON (POLY) (POLY) (CONNECTION 0 \"a\")))", "Bad argument type: \"a\"")]
        [InlineData("(BEVELPART 1 (RIBBON (POLY) (POLY))", "Missing end parenthesis")]
        public void WrongTextGivesLoaderMessage(string text, string message)
        {
            // ThrowsAny accepts any exception type, so only the message's start is checked.
            Exception e = Assert.ThrowsAny<Exception>(() => BevelPartLoader.LoadFromText(text));
            Assert.StartsWith(message, e.Message);
        }

        [Fact]
        public void LastFormNotABevelPartIsRefused()
        {
            // The text parses, but its last form is a POLY, so the cast to a bevel part fails.
            Assert.Throws<InvalidCastException>(() => BevelPartLoader.LoadFromText("(POLY (POINT 0 0 0))"));
        }
    }
}
