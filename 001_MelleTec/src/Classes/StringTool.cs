using System;

namespace MelleTec.Classes
{
    /** Tools for converting doubles into strings*/
    public class StringTool
    {
     

        /** Cuts of numbers below precision 10^-4 and above precision 10^14, shown in scientific form*/
        public static String ScientificFormat(double value, int digits)
        {
            // Magnitudes strictly between 10^-digits and 10^14 are only rounded. All others, zero
            // included, go through the "e" format: 0 gives "0e0", and 1234567890123456 with digits
            // 2 gives "1.23e15".
            if (double.IsNaN(value))
                return double.NaN.ToString();
            else if (double.IsInfinity(value))
                return value.ToString();
            //If the number is small enough display as a normal double
            else if (Math.Abs(value) > 1 / Math.Pow(10, digits) && Math.Abs(value) < (Math.Pow(10,14)))
                return Convert.ToString(Math.Round(value, digits));
            //Otherwise use scientific representation
            else
            { 
                //Split the scientific format string into two numbers
                String[] split = value.ToString("e").Split('e');
                //Round first of the two numbers
                double d = Math.Round(Convert.ToDouble(split[0]), digits);
                //The last of the two numbers i a integer
                double e = Convert.ToDouble(split[1]);
                //Print the two numbers again
                return d + "e" + e;
            }
         }
    }
}
