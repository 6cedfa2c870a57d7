using System;
using System.Collections.Generic;
using System.Linq;

namespace TorvoTro.OFE
{
    /// <summary>Encapsulates a set of methods useful for mathematical calculations.</summary>
    public class Mather
    {
        #region Constants

            /// <summary>
            /// The smallest real number greater than zero, great for inferring floating point zero.
            /// </summary>
            public const float Epsilon = float.Epsilon;

            /// <summary>3.1415927.</summary>
            public const float Pi = 3.1415927f;

            /// <summary>6.2831855.</summary>
            public const float Tau = 6.2831855f;

            /// <summary>1.618034.</summary>
            public const float Phi = 1.618034f;

        #endregion

        #region Fast Methods
            /// <summary>Returns the magnitude, or absolute value, of a given number.</summary>
            /// <param name="value">A number.</param>
            public static int Abs(int value) { return System.Math.Abs(value); }

            /// <summary>Returns the magnitude, or absolute value, of a given number.</summary>
            /// <param name="value">A number.</param>
            public static float Abs(float value) { return System.Math.Abs(value); }

            /// <summary>Rounds a number up past the decimal point; 2.3 becomes 3 and 2.6 becomes 3.</summary>
            /// <param name="value">A number.</param>
            public static int Ceiling(float value) { return (int)System.Math.Ceiling(value); }

            /// <summary>
            /// Calculates Euler's number, 2.7182818285 bajillion, to the specified power.
            /// </summary>
            /// <param name="toThePowerOf">The power to raise Euler's number to.</param>
            public static float Exp(float toThePowerOf) { return (float)System.Math.Exp(toThePowerOf); }

            /// <summary>Rounds a number down past the decimal point; 2.3 becomes 2 and 2.6 becomes 2.</summary>
            /// <param name="value">A number.</param>
            public static int Floor(float value) { return (int)System.Math.Floor(value); }

            /// <summary>Returns the greater of the two provided numbers.</summary>
            /// <param name="value1">One number.</param>
            /// <param name="value2">Another number.</param>
            public static float Max(float value1, float value2) { return System.Math.Max(value1, value2); }

            /// <summary>Returns the lesser of the two provided numbers.</summary>
            /// <param name="value1">One number.</param>
            /// <param name="value2">Another number.</param>
            public static float Min(float value1, float value2) { return System.Math.Min(value1, value2); }

            /// <summary>Returns a number raised to a given power.</summary>
            /// <param name="value">Any number.</param>
            /// <param name="toThePowerOf">The power to raise the number to.</param>
            public static float Pow(float value, float toThePowerOf) { return (float)System.Math.Pow(value, toThePowerOf); }

            /// <summary>Rounds a number to the nearest whole number.</summary>
            /// <param name="value">A number.</param>
            public static int Round(float value) { return (int)System.Math.Round(value); }

            /// <summary>Rounds a number to the specified decimal place.</summary>
            /// <param name="value">The value to round off</param>
            /// <param name="toDecimalPlace">The decimal place to round to</param>
            public static float Round(float value, int toDecimalPlace) { return (float)System.Math.Round(value, toDecimalPlace); }

            /// <summary>
            /// Returns zero if the value is 0, -1 if it was negative, or 1 if it was positive.
            /// </summary>
            public static int Signum(float value) { return System.Math.Sign(value); }

            /// <summary>Returns the square-root of a number.</summary>
            /// <param name="value">Any number greater than or equal to zero.</param>
            public static float Sqrt(float value) { return (float)System.Math.Sqrt(value); }
        #endregion

        #region Trigonometry
            /// <summary>Returns the angle, in revolutions, of an arccosine.</summary>
            /// <param name="value">A number between one and negative one.</param>
            public static float Acos(float value) { return Mather.RadiansToRevolutions((float)System.Math.Acos(value)); }

            /// <summary>Returns the angle, in revolutions, of an arcsine.</summary>
            /// <param name="value">A number between one and negative one.</param>
            public static float Asin(float value) { return Mather.RadiansToRevolutions((float)System.Math.Asin(value)); }

            /// <summary>Returns the angle, in revolutions, of an arctangent.</summary>
            /// <param name="value">Any number.</param>
            public static float Atan(float value) { return Mather.RadiansToRevolutions((float)System.Math.Atan(value)); }

            /// <summary>Returns the angle, in revolutions, of an arctangent of the specified coordinate.</summary>
            /// <param name="value1">Y-coordinate.</param>
            /// <param name="value2">X-coordinate</param>
            public static float Atan2(float value1, float value2) { return Mather.RadiansToRevolutions((float)System.Math.Atan2(value1, value2)); }

            /// <summary>Returns the cosine of an angle, measured in revolutions.</summary>
            /// <param name="angle">An angle, measured in revolutions.</param>
            public static float Cos(float angle) { return (float)System.Math.Cos(Mather.RevolutionsToRadians(angle)); }

            /// <summary>Returns the sine of an angle, measured in revolutions.</summary>
            /// <param name="angle">An angle, measured in revolutions.</param>
            public static float Sin(float angle) { return (float)System.Math.Sin(Mather.RevolutionsToRadians(angle)); }

            /// <summary>Returns the tangent of an angle, measured in revolutions.</summary>
            /// <param name="angle">An angle, measured in revolutions.</param>
            public static float Tan(float angle) { return (float)System.Math.Tan(Mather.RevolutionsToRadians(angle)); }
        #endregion

        #region Other Methods

            /// <summary>Returns true if the two floats are within a value of 0.0001f of one another.</summary>
            public static bool Approx(float f1, float f2) { if (Distance(f1, f2) < 0.0001f) return true; else return false; }

            /// <summary>Restricts a number between a min and max value.</summary>
            /// <param name="value">The number to clamp.</param>
            /// <param name="min">The minimum value.</param>
            /// <param name="max">The maximum value.</param>
            public static float Clamp(float value, float min, float max)
            {
                // A reversed range returns the value untouched, e.g. Clamp(5, 10, 0) gives 5.
                if (max < min) return value;
                else if (value < min) return min;
                else if (value > max) return max;
                else return value;
            }

            /// <summary>Restricts a number between a min and max value.</summary>
            /// <param name="value">The number to clamp.</param>
            /// <param name="min">The minimum value.</param>
            /// <param name="max">The maximum value.</param>
            public static int Clamp(int value, int min, int max)
            {
                // A reversed range returns the value untouched rather than swapping the bounds.
                if (max < min) return value;
                else if (value < min) return min;
                else if (value > max) return max;
                else return value;
            }

            /// <summary>
            /// Takes a string like 'A15' and converts it to a long integer from hexidecimal. Designed for interpretting hex values.
            /// Please note, this automatically chops off a leading '#' or '0x', in order to
            /// handle color data.
            /// </summary>
            public static long ConvertHexStringToInt(string hex)
            {
                hex = hex.Trim().ToLowerInvariant();

                // Empty or all-whitespace input gives 0. A null string throws before this point,
                // from Trim.
                if (hex.Length < 1)
                    return 0;

                // Only one leading '#' is removed.
                if (hex[0] == '#')
                    hex = hex.Remove(0, 1);
                else if (hex.Length >= 2 && hex[0] == '0' && hex[1] == 'x')
                    hex = hex.Remove(0, 2);

                int num = 0;
                try
                {
                    // Int32 hex parsing reads eight digits as two's complement, so "ffffffff"
                    // gives -1 here but 4294967295 from ConvertHexStringToLong. More than eight
                    // significant digits overflow and come back as the FormatException below.
                    num = Int32.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                catch
                {
                    // Overflow is also caught and reported as a FormatException.
                    throw new FormatException("The given string did not contain a valid hexidecimal number.");
                }

                return num;
            }

            /// <summary>
            /// Takes a string like 'A15' and converts it to a long integer from hexidecimal. Designed for interpretting hex values.
            /// Please note, this automatically chops off a leading '#' or '0x', in order to
            /// handle color data.
            /// </summary>
            public static long ConvertHexStringToLong(string hex)
            {
                hex = hex.Trim().ToLowerInvariant();

                // Empty or all-whitespace input gives 0; null throws from Trim.
                if (hex.Length < 1)
                    return 0;

                if (hex[0] == '#')
                    hex = hex.Remove(0, 1);
                else if (hex.Length >= 2 && hex[0] == '0' && hex[1] == 'x')
                    hex = hex.Remove(0, 2);

                long num = 0;
                try
                {
                    // Sixteen digits parse as two's complement, so "ffffffffffffffff" gives -1.
                    num = Int64.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                catch
                {
                    throw new FormatException("The given string did not contain a valid hexidecimal number.");
                }

                return num;
            }

            /// <summary>
            /// Calculates the absolute value distance between the two numbers.
            /// </summary>
            public static int Distance(int value1, int value2) { return Mather.Abs(value2 - value1); }

            /// <summary>
            /// Calculates the absolute value distance between the two numbers.
            /// </summary>
            public static float Distance(float value1, float value2) { return Mather.Abs(value2 - value1); }

            /// <summary>Returns the largest number for a given sequence of numbers.</summary>
            /// <param name="numbers">The set of numbers to analyze.</param>
            public static int LargestOf(params int[] numbers)
            {
                if (numbers.Length < 1)
                    return 0;

                // Starting at MinValue means any element replaces it; the empty case is handled
                // above so it is never returned from there.
                int num = Int32.MinValue;

                foreach (int n in numbers)
                {
                    if (n > num)
                        num = n;
                }

                return num;
            }

            /// <summary>Returns the largest number for a given sequence of numbers.</summary>
            /// <param name="numbers">The set of numbers to analyze.</param>
            public static float LargestOf(params float[] numbers)
            {
                if (numbers.Length < 1)
                    return 0;

                // NaN is never greater than anything, so NaN elements are skipped. An all-NaN
                // array returns Single.MinValue.
                float num = Single.MinValue;

                foreach (float n in numbers)
                {
                    if (n > num)
                        num = n;
                }

                return num;
            }

            /// <summary>
            /// Interpolates linearly between two values.
            /// </summary>
            /// <param name="time">A number between 0 and 1. 0 gives the FROM value, 1 gives the TO value.</param>
            public static float Lerp(float from, float to, float time)
            {
                // Time is clamped, so there is no extrapolation: Lerp(10, 20, 1.5) gives 20 and
                // Lerp(10, 20, 0.25) gives 12.5.
                time = Mather.Clamp(time, 0, 1);

                return from + (to - from) * time;
            }

            /// <summary>
            /// This gets the modulo (remainder) of this divided by the specified divisor, and returns the result.
            /// </summary>
            public static int Modulo(int dividend, int divisor) { return (dividend % divisor + divisor) % divisor; }

            /// <summary>
            /// This gets the modulo (remainder) of this divided by the specified divisor, and returns the result.
            /// </summary>
            public static float Modulo(float dividend, float divisor) { return (dividend % divisor + divisor) % divisor; }

            /// <summary>
            /// Calculates whether a number is positive, negative, or zero.
            /// </summary>
            /// <param name="value">The number to analyze.</param>
            public static Sign Signage(float value)
            {
                // Math.Sign throws ArithmeticException for NaN, so NaN never reaches the Zero
                // case.
                switch (Mather.Signum(value))
                {
                    case 1: return Sign.Positive;
                    case -1: return Sign.Negative;
                    case 0: default: return Sign.Zero;
                }
            }

            /// <summary>Returns the smallest number for a given sequence of numbers.</summary>
            /// <param name="numbers">The set of numbers to analyze.</param>
            public static int SmallestOf(params int[] numbers)
            {
                if (numbers.Length < 1)
                    return 0;

                // The empty case returns 0 above, so MaxValue only comes back when it is the real
                // minimum.
                int num = Int32.MaxValue;

                foreach (int n in numbers)
                {
                    if (n < num)
                        num = n;
                }

                return num;
            }

            /// <summary>Returns the smallest number for a given sequence of numbers.</summary>
            /// <param name="numbers">The set of numbers to analyze.</param>
            public static float SmallestOf(params float[] numbers)
            {
                if (numbers.Length < 1)
                    return 0;

                // NaN elements are skipped because n < num is false for them. An all-NaN array
                // returns Single.MaxValue.
                float num = Single.MaxValue;

                foreach (float n in numbers)
                {
                    if (n < num)
                        num = n;
                }

                return num;
            }

            /// <summary>
            /// Swaps two numbers:  value1 gets value2's number and value2 gets value1's number.
            /// </summary>
            /// <param name="value1">A number to swap with value 2.</param>
            /// <param name="value2">A number to swap with value 1.</param>
            public static void Swap(ref int value1, ref int value2)
            {
                int temp = value1;

                value1 = value2;
                value2 = temp;
            }

            /// <summary>
            /// Swaps two numbers:  value1 gets value2's number and value2 gets value1's number.
            /// </summary>
            /// <param name="value1">A number to swap with value 2.</param>
            /// <param name="value2">A number to swap with value 1.</param>
            public static void Swap(ref float value1, ref float value2)
            {
                float temp = value1;

                value1 = value2;
                value2 = temp;
            }

            /// <summary>Returns the radian equivalent of a given number of degrees.</summary>
            /// <param name="degrees">Any number greater than or equal to zero.</param>
            public static float DegreesToRadians(float degrees) { return (float)(degrees * System.Math.PI / 180); }

            /// <summary>Returns the revolution equivalent of a given number of degrees.</summary>
            /// <param name="degrees">Any number greater than or equal to zero.</param>
            public static float DegreesToRevolutions(float degrees) { return degrees / 360; }

            /// <summary>Returns the degree equivalent of a given number of radians.</summary>
            /// <param name="radians">Any number greater than or equal to zero.</param>
            public static float RadiansToDegrees(float radians) { return (float)(radians * (180 / System.Math.PI)); }

            /// <summary>Returns the revolution equivalent of a given number of radians.</summary>
            /// <param name="radians">Any number greater than or equal to zero.</param>
            public static float RadiansToRevolutions(float radians) { return (float)(radians / (System.Math.PI * 2)); }

            /// <summary>Returns the degree equivalent of a given number of revolutions.</summary>
            /// <param name="revolutions">Any number greater than or equal to zero.</param>
            public static float RevolutionsToDegrees(float revolutions) { return revolutions * 360; }

            /// <summary>Returns the radian equivalent of a given number of revolutions.</summary>
            /// <param name="revolutions">Any number greater than or equal to zero.</param>
            public static float RevolutionsToRadians(float revolutions) { return (float)(revolutions * System.Math.PI * 2); }

            /// <summary>
            /// Wraps the specified value along a range from the specified minimum 
            /// up to but not including the specified maximum.
            /// </summary>
            /// <param name="value">The value to wrap.</param>
            /// <param name="min">The low (inclusive) end of the range to wrap within.</param>
            /// <param name="wrapAt">The high (exclusive) end of the range to wrap within.</param>
            public static float Wrap(float value, float min, float wrapAt)
            {
                // A range of near-zero width would make the modulo below meaningless, so min is
                // returned instead.
                if (Mather.Approx(min, wrapAt))
                    return min;

                // Reversed bounds are swapped, so Wrap(5, 10, 0) behaves like Wrap(5, 0, 10).
                if (wrapAt < min)
                {
                    Mather.Swap(ref min, ref wrapAt);
                }

                float distance = Mather.Distance(min, wrapAt);

                // Modulo keeps the offset in [0, distance), e.g. Wrap(370, 0, 360) gives 10 and
                // Wrap(-30, 0, 360) gives 330.
                value = min + Mather.Modulo(value - min, distance);

                return value;
            }

            /// <summary>
            /// Wraps the specified value along a range from the specified minimum 
            /// up to but not including the specified maximum.
            /// </summary>
            /// <param name="value">The value to wrap.</param>
            /// <param name="min">The low (inclusive) end of the range to wrap within.</param>
            /// <param name="wrapAt">The high (exclusive) end of the range to wrap within.</param>
            public static int Wrap(int value, int min, int wrapAt)
            {
                // An empty range would divide by zero in Modulo.
                if (min == wrapAt)
                    return min;

                if (wrapAt < min)
                {
                    Mather.Swap(ref min, ref wrapAt);
                }

                int distance = Mather.Distance(min, wrapAt);

                // For example, Wrap(-1, 0, 4) gives 3 and Wrap(9, 2, 5) gives 3.
                value = min + Mather.Modulo(value - min, distance);

                return value;
            }

            /// <summary>
            /// Wraps the specified value between 0 degrees (inclusive) and 360 degrees (exclusive).
            /// </summary>
            public static float WrapDegrees(float value) { return Mather.Wrap(value, 0, 360); }

            /// <summary>
            /// Wraps the specified value between 0 radians (inclusive) and 2 * Pi radians (exclusive).
            /// </summary>
            public static float WrapRadians(float value) { return Mather.Wrap(value, 0, Mather.Tau); }

            /// <summary>
            /// Wraps the specified value between 0 revolutions (inclusive) and 1 revolution (exclusive).
            /// </summary>
            public static float WrapRevolutions(float value) { return Mather.Wrap(value, 0, 1); }

            /// <summary>
            /// These values do not match Signum's -1, 0 and 1, so a Signum result must not be cast
            /// to Sign.
            /// </summary>
            public enum Sign
            {
                Positive = 0,
                Negative = 1,
                Zero = 2,
            }
        #endregion
    }
}
