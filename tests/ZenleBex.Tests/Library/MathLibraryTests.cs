/*
 * Pins down the numeric helpers the converters rely on: tolerant comparisons, closed ranges,
 * polynomials in ascending powers, piecewise and table functions, Newton–Raphson, the
 * central-difference derivative and elementwise array addition. Each test builds its own inputs
 * and checks one rule against a worked number, so no state is shared and the tests can run in any
 * order.
 */
using Velsarix.Advanced.MathLibrary;
using Xunit;
using MathRange = Velsarix.Advanced.MathLibrary.Range;

namespace ZenleBex.Tests.Library
{
    /// <summary>
    /// The 002 functions that 003's converters rest on.
    /// </summary>
    public class MathLibraryTests
    {
        /// <summary>
        /// With a tolerance of 1e-7, the second row differs by 0.001, far more than the tolerance,
        /// so the values count as different.
        /// </summary>
        [Theory]
        [InlineData(1000.0, 1000.0001, true)] // relative difference ≈ 5e-8
        [InlineData(1.0, 1.001, false)]
        [InlineData(0.0, 1e-8, true)] // against zero the difference is absolute
        public void IsEqual_ComparesRelativelyExceptAgainstZero(double a, double b, bool expected)
        {
            Assert.Equal(expected, a.IsEqual(b, 1e-7));
        }

        [Fact]
        public void IsLessThan_AndIsLessOrEqualThan_TreatNearlyEqualValuesAsEqual()
        {
            // TCK picks its table below -5.891 mV with IsLessThan.
            Assert.False((-5.89100001).IsLessThan(-5.891));
            // -5.9 lies about 0.009 below -5.891, well outside the tolerance, so it counts as
            // strictly less.
            Assert.True((-5.9).IsLessThan(-5.891));
            // 1.000001 is above 1.0 by only 1e-6, yet the check holds, so a value that nearly
            // equals the bound counts as equal.
            Assert.True((1.000001).IsLessOrEqualThan(1.0));
            Assert.True((1.1).IsGreaterThan(1.0));
        }

        [Fact]
        public void Range_IsOutOfRange_KeepsItsBoundsInside()
        {
            // Both bounds count as inside, and a value 0.1 past either end counts as out.
            var range = new MathRange(0, 760);

            Assert.False(range.IsOutOfRange(0));
            Assert.False(range.IsOutOfRange(760));
            Assert.True(range.IsOutOfRange(760.1));
            Assert.True(range.IsOutOfRange(-0.1));
        }

        [Fact]
        public void SolvePoly_AndDerivePoly_UseAscendingPowers()
        {
            // 1 + 2x + 3x² at 2 is 17; its derivative is 2 + 6x.
            Assert.Equal(17.0, PolynomialFunctions.SolvePoly(new[] { 1.0, 2.0, 3.0 }, 2.0));
            // Coefficient i times i, with the constant dropped: {1, 2, 3} becomes {2·1, 3·2}.
            Assert.Equal(new[] { 2.0, 6.0 }, PolynomialFunctions.DerivePoly(new[] { 1.0, 2.0, 3.0 }));
        }

        [Fact]
        public void PicewisePoly_EvaluatesThePieceOfTheValue_TheFirstAtASharedBound_ZeroOutside()
        {
            // AddRange keys each polynomial by its range, giving x on [0, 1] and the constant 10
            // on [1, 2].
            var pieces = new Dictionary<IRange, double[]>();
            PicewisePoly.AddRange(pieces, 0, 1, new[] { 0.0, 1.0 });
            PicewisePoly.AddRange(pieces, 1, 2, new[] { 10.0, 0.0 });
            var f = new PicewisePoly(pieces);

            Assert.Equal(0.5, f.Evaluate(0.5));
            // 1 lies in both pieces, and the first piece added wins, giving 1 rather than 10.
            Assert.Equal(1.0, f.Evaluate(1.0));
            Assert.Equal(10.0, f.Evaluate(1.5));
            // 3 lies in no piece, so the result is 0.
            Assert.Equal(0.0, f.Evaluate(3.0));
            Assert.Equal(1.0, f.Derive(0.5));
        }

        [Fact]
        public void PicewisePolyWithEspecialSearchOfRange_FindsThePieceByValue_EvaluatesAndDerivesAtTheArgument()
        {
            var pieces = new Dictionary<IRange, double[]>();
            PicewisePoly.AddRange(pieces, 0, 10, new[] { 0.0, 0.0, 1.0 });
            // The lambda turns the argument into the polynomial's input: 5 becomes 0.5, and 0.5² =
            // 0.25.
            var f = new PicewisePolyWithEspecialSearchOfRange(pieces, x => x / 10);

            Assert.Equal(0.25, f.Evaluate(5));
            // 20 lies outside the only piece's 0..10 range and yields 0.
            Assert.Equal(0.0, f.Evaluate(20));
            // (x/10)² derives to 2 × (x/10) × 1/10.
            Assert.Equal(0.1, f.Derive(5), 1e-9);
        }

        [Fact]
        public void TableFunctionInverse_InterpolatesTheArgument_AlsoOnTwoEntriesBelowTheFirst()
        {
            // 15 lies halfway between entries 1 and 2: 5 + 2 × 1.5.
            var f = new TableFunctionInverse(new[] { 0.0, 10.0, 20.0 }, 5, 2);
            // -5 lies half an interval below entry 0: 5 + 2 × -0.5.
            var run = Task.Run(() => new TableFunctionInverse(new[] { 0.0, 10.0 }, 5, 2).Evaluate(-5));

            Assert.Equal(8.0, f.Evaluate(15), 1e-9);
            Assert.True(run.Wait(5000), "a two-entry table never ends");
            // -5 extrapolates below entry 0 to index -0.5, and 5 + 2 × -0.5 = 4.
            Assert.Equal(4.0, run.Result, 1e-9);
        }

        [Fact]
        public void TableFunctionDirect_InterpolatesTheValue_OnTheIntervalBelow_UpToTheLastEntry()
        {
            // Entry i holds the value at (i - 1) × 2.
            var f = new TableFunctionDirect(new[] { 0.0, 10.0, 30.0 }, -2, 2, 1);

            Assert.Equal(20.0, f.Evaluate(1), 1e-9);
            Assert.Equal(10.0, f.Derive(1), 1e-9);
            Assert.Equal(5.0, f.Evaluate(-1), 1e-9);
            Assert.Equal(5.0, f.Derive(-1), 1e-9);
            // At the last entry, 2, the slope comes from the interval below it, [0, 2].
            Assert.Equal(30.0, f.Evaluate(2), 1e-9);
            // Outside the table the slope is the end interval's.
            Assert.Equal(10.0, f.Derive(2), 1e-9);
            Assert.Equal(5.0, f.Derive(-5), 1e-9);
        }

        [Fact]
        public void SolveNewtonRaphson_FindsTheArgumentOfAValue()
        {
            // Seeks where x² equals 2, using the derivative 2x, so the root is √2.
            var root = GenericFunctions.SolveNewtonRaphson(2, 1, x => x * x, x => 2 * x, 6, 1e-5);

            Assert.Equal(Math.Sqrt(2), root, 1e-9);
        }

        [Fact]
        public void DeriveFunction_TakesTheCentralDifference()
        {
            // (2.1³ - 1.9³) / 0.2 = 12.01
            Assert.Equal(12.01, GenericFunctions.DeriveFunction(x => x * x * x, 2, 0.1), 1e-9);
        }

        [Fact]
        public void ArrayFunctions_Add_AddsElementwiseOverTheLongerArray()
        {
            // The shorter array acts as if it were padded with zeros: {10} + {1, 2, 3} = {11, 2,
            // 3}.
            Assert.Equal(new[] { 11.0, 2.0, 3.0 }, new[] { 10.0 }.Add(new[] { 1.0, 2.0, 3.0 }));
        }
    }
}
