/*
 * Fixes ScientificFormat's output: the given number of decimals for an ordinary value, exponent
 * notation with no padding for very small and very large ones, and the plain names of NaN and
 * infinity.
 */
using MelleTec.Classes;
using Xunit;

namespace FlowHealth.Tests
{
    public class StringToolTests
    {
        [Fact]
        public void ScientificFormatRoundsOrdinaryNumbersAndWritesTinyAndHugeOnesWithAnExponent()
        {
            Assert.Equal("3.14", StringTool.ScientificFormat(3.14159, 2));
            Assert.Equal("1.23e-5", StringTool.ScientificFormat(0.0000123, 2));
            Assert.Equal("2.5e15", StringTool.ScientificFormat(2.5e15, 2));
            Assert.Equal("NaN", StringTool.ScientificFormat(double.NaN, 2));
            Assert.Equal("Infinity", StringTool.ScientificFormat(1 / 0.0, 2));
        }
    }
}
