// BigInteger: the Java-style big integer RuleEvaluationManager.Segment uses, as a small adapter over System.Numerics.BigInteger (non-negative values, big-endian bytes).
using System;

namespace TeldaLio
{
    public class BigInteger
    {
        private readonly System.Numerics.BigInteger value;

        private BigInteger(System.Numerics.BigInteger value)
        {
            this.value = value;
        }

        public BigInteger(int value)
        {
            this.value = value;
        }

        // Digits in the given radix (2..36), e.g. a hex user id with radix 16.
        public BigInteger(string digits, int radix)
        {
            if (digits == null || digits.Length == 0 || radix < 2 || radix > 36)
            {
                throw new FormatException("Cannot read '" + digits + "' in radix " + radix);
            }
            System.Numerics.BigInteger result = System.Numerics.BigInteger.Zero;
            foreach (char c in digits)
            {
                int digit = Digit(c);
                if (digit < 0 || digit >= radix)
                {
                    throw new FormatException("Cannot read '" + digits + "' in radix " + radix);
                }
                result = result * radix + digit;
            }
            value = result;
        }

        // The unsigned big-endian magnitude of count bytes from start (count -1: up to the end).
        public BigInteger(byte[] data, int count, int start)
        {
            int length = count < 0 ? data.Length - start : count;
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            value = new System.Numerics.BigInteger(part, true, true);
        }

        public static BigInteger operator +(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value + b.value);
        }

        public static BigInteger operator %(BigInteger a, int m)
        {
            return new BigInteger(a.value % m);
        }

        // The big-endian bytes of the magnitude, without leading zeros.
        public byte[] getBytes()
        {
            return System.Numerics.BigInteger.Abs(value).ToByteArray(true, true);
        }

        // The low 32 bits.
        public int IntValue()
        {
            return unchecked((int)(uint)(value & uint.MaxValue));
        }

        public override string ToString()
        {
            return value.ToString();
        }

        private static int Digit(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'z')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'Z')
            {
                return c - 'A' + 10;
            }
            return -1;
        }
    }
}
