// Stand-in for the Visual Basic runtime (Microsoft.VisualBasic.dll), which Debian's Mono doesn't ship.
// It holds only the members that the discharge-bill page calls, each doing what the VB runtime does for those calls.
using System;
using System.Globalization;
using System.Text;

namespace Microsoft.VisualBasic
{
  public enum TriState
  {
    False = 0,
    UseDefault = -2
  }

  public enum VbStrConv
  {
    Uppercase = 1,
    ProperCase = 3
  }

  public sealed class Interaction
  {
    public static object IIf(bool Expression, object TruePart, object FalsePart)
    {
      return Expression ? TruePart : FalsePart;
    }
  }

  public sealed class Information
  {
    public static bool IsDBNull(object Expression)
    {
      return Expression is DBNull;
    }
  }

  public sealed class Conversion
  {
    // Val reads the number at the start of a string, skipping white space; numbers are taken as they are.
    public static double Val(object Expression)
    {
      if (Expression == null)
      {
        return 0d;
      }

      if (Expression is string || Expression is char)
      {
        StringBuilder Digits = new StringBuilder();
        bool Point = false;

        foreach (char Letter in Expression.ToString())
        {
          if (char.IsWhiteSpace(Letter))
          {
            continue;
          }

          // Unlike the VB runtime's Val, which also reads an exponent and the &H and &O prefixes,
          // this stub stops at any other character, so "1E3" gives 1 here and 1000 there.
          if (char.IsDigit(Letter) || (Letter == '-' || Letter == '+') && Digits.Length == 0 || Letter == '.' && !Point)
          {
            Point |= Letter == '.';
            Digits.Append(Letter);
          }
          else
          {
            break;
          }
        }

        double Value;
        return double.TryParse(Digits.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out Value) ? Value : 0d;
      }

      if (Expression is IConvertible && ((IConvertible)Expression).GetTypeCode() != TypeCode.DBNull)
      {
        return Convert.ToDouble(Expression, CultureInfo.InvariantCulture);
      }

      throw new ArgumentException("Argument 'Expression' is not a number.");
    }
  }

  public sealed class Strings
  {
    // FormatNumber rounds to the digits asked for (-1: the culture's default) and groups thousands unless told not to.
    public static string FormatNumber(object Expression, int NumDigitsAfterDecimal = -1, TriState IncludeLeadingDigit = TriState.UseDefault, TriState UseParensForNegativeNumbers = TriState.UseDefault, TriState GroupDigits = TriState.UseDefault)
    {
      // This stub ignores IncludeLeadingDigit and UseParensForNegativeNumbers, while the VB
      // runtime applies both.
      NumberFormatInfo Format = NumberFormatInfo.CurrentInfo;
      object Value = Expression is string ? CompilerServices.Conversions.ToDouble(Expression) : Expression;
      int Digits = NumDigitsAfterDecimal == -1 ? Format.NumberDecimalDigits : NumDigitsAfterDecimal;
      return ((IFormattable)Value).ToString((GroupDigits == TriState.False ? "F" : "N") + Digits, Format);
    }

    public static string StrConv(string str, VbStrConv Conversion, int LocaleID = 0)
    {
      if (str == null)
      {
        return null;
      }

      if (Conversion == VbStrConv.Uppercase)
      {
        return str.ToUpper();
      }

      if (Conversion == VbStrConv.ProperCase)
      {
        char[] Letters = str.ToLower().ToCharArray();

        for (int Index = 0; Index < Letters.Length; Index++)
        {
          if (Index == 0 || char.IsWhiteSpace(Letters[Index - 1]))
          {
            Letters[Index] = char.ToUpper(Letters[Index]);
          }
        }

        return new string(Letters);
      }

      return str;
    }
  }
}

namespace Microsoft.VisualBasic.CompilerServices
{
  public sealed class Conversions
  {
    public static string ToString(object Value)
    {
      if (Value == null)
      {
        return null;
      }

      if (Value is DBNull)
      {
        throw new InvalidCastException("Conversion from type 'DBNull' to type 'String' is not valid.");
      }

      return Convert.ToString(Value, CultureInfo.CurrentCulture);
    }

    // Strings are read as the culture writes numbers, thousands separators included ("1,234.50").
    public static double ToDouble(object Value)
    {
      if (Value is string)
      {
        return double.Parse((string)Value, NumberStyles.Any, CultureInfo.CurrentCulture);
      }

      return Value == null ? 0d : Convert.ToDouble(Value, CultureInfo.CurrentCulture);
    }

    public static decimal ToDecimal(object Value)
    {
      if (Value is string)
      {
        return decimal.Parse((string)Value, NumberStyles.Any, CultureInfo.CurrentCulture);
      }

      return Value == null ? 0m : Convert.ToDecimal(Value, CultureInfo.CurrentCulture);
    }

    public static DateTime ToDate(object Value)
    {
      if (Value is string)
      {
        return DateTime.Parse((string)Value, CultureInfo.CurrentCulture);
      }

      return Value == null ? default(DateTime) : Convert.ToDateTime(Value, CultureInfo.CurrentCulture);
    }
  }

  public sealed class Operators
  {
    // Binary comparison (the page never asks for a text comparison), with null taken as "".
    public static int CompareString(string Left, string Right, bool TextCompare)
    {
      return Math.Sign(string.CompareOrdinal(Left ?? "", Right ?? ""));
    }

    // Concatenation, with null and DBNull taken as "".
    public static object ConcatenateObject(object Left, object Right)
    {
      return (Left is DBNull ? "" : Conversions.ToString(Left)) + (Right is DBNull ? "" : Conversions.ToString(Right));
    }

    public static object SubtractObject(object Left, object Right)
    {
      if (Left is decimal && Right is decimal)
      {
        return (decimal)Left - (decimal)Right;
      }

      // Apart from two decimals, this stub always returns a Double, while the VB runtime keeps the
      // operands' type where it can, so two Integers give an Integer there.
      return Conversions.ToDouble(Left) - Conversions.ToDouble(Right);
    }
  }
}
