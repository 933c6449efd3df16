using System;
using UnityEngine;

namespace Modules_Lobby
{
    public static class NumUtils
    {
        public static string ToBigInt(this long num, int decimalNum = 2)
        {
            return FormatBigInt(num, decimalNum);
        }
        public static string ToBigInt(this ulong num, int decimalNum = 2)
        {
            return FormatBigInt((long)num, decimalNum);
        }

        static string[] _bigIntUnits = new string[] { "K", "M", "B", "T" };
        public static string FormatBigInt(long num, int decimalNum = 2)
        {
            bool signed = false;
            if (num < 0)
            {
                signed = true;
                num = Math.Abs(num);
            }
            if (num < 1000 * 100 || _bigIntUnits.Length == 0)
            {
                return num.FormatThousands();
            }
            int unitIndex = -1;
            double fNum = num;
            while (fNum >= 1000 && unitIndex < _bigIntUnits.Length - 1)
            {
                unitIndex++;
#if UNITY_EDITOR
                checked
                {
                    fNum /= 1000;
                }
#else
                fNum /= 1000;
#endif
            }
            double factor = Math.Pow(10, decimalNum);
#if UNITY_EDITOR
            checked
            {
                return (signed ? "-" : "") + Math.Truncate(fNum * factor) / factor + _bigIntUnits[unitIndex];
            }
#else
            return (signed ? "-" : "") + Math.Truncate(fNum * factor) / factor + _bigIntUnits[unitIndex];
#endif
        }
    }
}
